using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The user's preferences, kept in Preferences.xml in the user's folder; a new user starts from
    /// Telbeno.Lmo.DefaultPreferences.xml beside the add-in.
    /// </summary>
    public class Preferences
    {
        public const string FileName = "Preferences.xml";

        private static readonly Lazy<Preferences> _current = new Lazy<Preferences>(() => new Preferences());

        private Preferences()
        {
            string path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + FileName;
            if (!File.Exists(path))
            {
                string folder = TelbenoConfiguration.TelbenoConfigurationInstance.AddInFolderPath;
                File.Copy(Path.Combine(folder, "Telbeno.Lmo.DefaultPreferences.xml"), path);
            }
            UserPreferencesElement = XDocument.Load(path).Root;
            ConfigDocument = JurisdictionCollection.LoadConfiguration();
            DefaultJurisdiction = new DefaultJurisdictionPreference(UserPreferencesElement.Element("defaultjurisdiction"));
            DefaultContentType = new DefaultContentTypePreference(ConfigDocument, (string)UserPreferencesElement.Element("defaultcontenttype").Attribute("id"));
            DefaultGetCitedDocs = new ValuePreference(Value("getciteddocs", "value"));
            SearchTab = new SearchTabPreference
            {
                ContentType = Value("searchtab", "contenttype"),
                HighLevelContentType = Value("searchtab", "highlevelcontenttype")
            };
            TelbenoUserEntitlement = new UserEntitlement();
            LSAState state;
            LocalLsaState = Enum.TryParse(Value("localsearch", "state"), out state) ? state : LSAState.Disable;
        }

        public static Preferences Current
        {
            get { return _current.Value; }
        }

        /// <summary>
        /// The preferences as saved: the root element of Preferences.xml
        /// </summary>
        public XElement UserPreferencesElement { get; private set; }

        /// <summary>
        /// What can be chosen: the content types and jurisdictions
        /// </summary>
        public XDocument ConfigDocument { get; private set; }

        public DefaultJurisdictionPreference DefaultJurisdiction { get; private set; }

        public DefaultContentTypePreference DefaultContentType { get; private set; }

        public ValuePreference DefaultGetCitedDocs { get; private set; }

        public SearchTabPreference SearchTab { get; private set; }

        public UserEntitlement TelbenoUserEntitlement { get; private set; }

        public LSAState LocalLsaState { get; set; }

        /// <summary>
        /// The jurisdictions chosen by default: each group whole, in part, or not at all (null)
        /// </summary>
        public JurisdictionList DefaultJurisdictionList
        {
            get { return DefaultJurisdiction.Choose(JurisdictionCollection.Jurisdictions); }
        }

        /// <summary>
        /// The session of the signed-in user, from the research service's sign-in cookie
        /// </summary>
        public string LNSessionId
        {
            get
            {
                return CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(
                    new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))))[2];
            }
        }

        /// <summary>
        /// The ids of the practical guidance modules of the user, separated by ';'
        /// </summary>
        public string PracticeAdviceModules
        {
            get { return Value("practiceadvicemodules", "value"); }
        }

        /// <summary>
        /// The name of the firm's own document category
        /// </summary>
        public string CategoryName
        {
            get { return Value("categoryname", "value"); }
        }

        /// <summary>
        /// The name shown over the firm's documents found
        /// </summary>
        public string ResultsName
        {
            get { return Value("resultsname", "value"); }
        }

        public int GadgetZoomValue
        {
            get
            {
                int zoom;
                return int.TryParse(Value("gadgetzoom", "value"), out zoom) ? zoom : 100;
            }
        }

        /// <summary>
        /// The address of the firm's local search service
        /// </summary>
        public string LsaFappUrl
        {
            get { return Value("localsearch", "fappurl"); }
        }

        /// <summary>
        /// The names of the user's entitlements, as the help pages take them
        /// </summary>
        public string GetEntitlementMappingForCurrentUser()
        {
            return string.Join(",", TelbenoUserEntitlement.Granted());
        }

        private string Value(string element, string attribute)
        {
            var node = UserPreferencesElement.Element(element);
            return node == null ? string.Empty : (string)node.Attribute(attribute) ?? string.Empty;
        }
    }

    /// <summary>
    /// The jurisdiction chosen by default: its element holds the ids chosen, separated by ';', and a title
    /// </summary>
    public class DefaultJurisdictionPreference
    {
        internal DefaultJurisdictionPreference(XElement element)
        {
            JurisdictionElement = element;
        }

        public XElement JurisdictionElement { get; private set; }

        public string JurisdictionId
        {
            get { return (string)JurisdictionElement.Attribute("id"); }
        }

        internal JurisdictionList Choose(JurisdictionList all)
        {
            var ids = new HashSet<string>(JurisdictionId.Split(';'));
            return new JurisdictionList
            {
                AllJurisdiction = all.AllJurisdiction != null && ids.Contains(all.AllJurisdiction.Id) ? all.AllJurisdiction : null,
                Federal = Choose(all.Federal, ids),
                States = Choose(all.States, ids),
                TribalCourt = all.TribalCourt != null && ids.Contains(all.TribalCourt.Id) ? all.TribalCourt : null
            };
        }

        private static Jurisdiction Choose(Jurisdiction group, HashSet<string> ids)
        {
            if (group == null || ids.Contains(group.Id))
            {
                return group == null ? null : new Jurisdiction { Id = group.Id, Title = group.Title, HeaderName = group.HeaderName };
            }
            var chosen = (group.Jurisdictions ?? new List<Jurisdiction>()).Where(j => ids.Contains(j.Id)).ToList();
            return chosen.Count == 0 ? null : new Jurisdiction { Id = group.Id, Title = group.Title, HeaderName = group.HeaderName, Jurisdictions = chosen };
        }
    }

    /// <summary>
    /// The content type chosen by default, as an element of the preferences configuration
    /// </summary>
    public class DefaultContentTypePreference
    {
        internal DefaultContentTypePreference(XDocument configuration, string id)
        {
            ContentTypeElement = configuration.Descendants("contenttype").FirstOrDefault(e => (string)e.Attribute("id") == id);
        }

        public XElement ContentTypeElement { get; private set; }
    }

    public class ValuePreference
    {
        internal ValuePreference(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// The content type of the search tab last used
    /// </summary>
    public class SearchTabPreference
    {
        public string ContentType { get; set; }

        public string HighLevelContentType { get; set; }
    }

    /// <summary>
    /// What the user has paid for: nothing until the research service grants it; nothing in the add-in does.
    /// </summary>
    public class UserEntitlement
    {
        public bool Cases { get; set; }

        public bool Bpm { get; set; }

        public bool DocTools { get; set; }

        public bool LPA { get; set; }

        public bool LPAForms { get; set; }

        public bool LPAOnly { get; set; }

        public bool LPASearch { get; set; }

        public bool MyComputer { get; set; }

        public bool WorkFolders { get; set; }

        internal IEnumerable<string> Granted()
        {
            return GetType().GetProperties().Where(p => p.PropertyType == typeof(bool) && (bool)p.GetValue(this)).Select(p => p.Name);
        }
    }
}
