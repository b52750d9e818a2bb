/*
 * Reads the jurisdictions section of the preferences file in the add-in folder once, on the first
 * read of Jurisdictions, and sorts each jurisdiction element into one of the four slots of a
 * JurisdictionList by its kind attribute. The folder comes from TelbenoConfiguration, so that must
 * load first. Any failure is traced and leaves the slots not yet filled as null.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Every jurisdiction the research service knows, from the preferences configuration shipped with the add-in
    /// </summary>
    public static class JurisdictionCollection
    {
        public const string ConfigurationFileName = "Telbeno.Lmo.PreferencesConfiguration.xml";

        /// <summary>
        /// Lazy runs Load at most once per process, and Load never throws, so a partly filled list
        /// is cached for good.
        /// </summary>
        private static readonly Lazy<JurisdictionList> _jurisdictions = new Lazy<JurisdictionList>(Load);

        public static JurisdictionList Jurisdictions
        {
            get { return _jurisdictions.Value; }
        }

        /// <summary>
        /// The preferences configuration: content types and jurisdictions
        /// </summary>
        public static XDocument LoadConfiguration()
        {
            string folder = TelbenoConfiguration.TelbenoConfigurationInstance.AddInFolderPath;
            return XDocument.Load(Path.Combine(folder, ConfigurationFileName));
        }

        private static JurisdictionList Load()
        {
            var list = new JurisdictionList();
            try
            {
                // If the root has no jurisdictions element, Element returns null and the Elements
                // call throws; the catch below handles that.
                foreach (XElement group in LoadConfiguration().Root.Element("jurisdictions").Elements("jurisdiction"))
                {
                    Jurisdiction jurisdiction = Jurisdiction.FromXml(group, null);
                    // A missing kind attribute casts to null and, like any unknown kind, matches
                    // no case, so that element is dropped. When two elements share a kind, the
                    // later one wins.
                    switch ((string)group.Attribute("kind"))
                    {
                        case "All":
                            list.AllJurisdiction = jurisdiction;
                            break;
                        case "Federal":
                            list.Federal = jurisdiction;
                            break;
                        case "States":
                            list.States = jurisdiction;
                            break;
                        case "TribalCourt":
                            list.TribalCourt = jurisdiction;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return list;
        }
    }
}
