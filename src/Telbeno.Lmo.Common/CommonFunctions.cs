using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Functions shared by the gadgets
    /// </summary>
    public static class CommonFunctions
    {
        private static readonly ResourceManager _resources = new ResourceManager("Telbeno.Lmo.Gadgets.Properties.Resources", typeof(CommonFunctions).Assembly);

        // The key and vector with which the installer encrypts the service keys kept in the configuration
        private static readonly byte[] _key = Encoding.ASCII.GetBytes("Telbeno.Lmo.Gadgets.Settings.Key");
        private static readonly byte[] _vector = Encoding.ASCII.GetBytes("Telbeno.Lmo.IV16");

        /// <summary>
        /// The cookie in which the research service keeps the user's sign-in
        /// </summary>
        public const string RememberCookieName = "LNRememberMe";

        // The request id the research service takes for the practical guidance (LPA) pages
        private const string GeneralRequestId = "1000516";
        private const string LpaRequestId = "1000522";

        /// <summary>
        /// The value of the sign-in cookie among the cookies of the research service, or empty when the user is not signed in
        /// </summary>
        public static string GetRememberCookie(CookieContainer cookies)
        {
            Uri domain = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
            Cookie cookie = cookies == null ? null : cookies.GetCookies(domain)[RememberCookieName];
            return cookie == null ? string.Empty : Uri.UnescapeDataString(cookie.Value);
        }

        /// <summary>
        /// The parts of the sign-in: request id, application id, session id, user id and add-in version
        /// (empty strings when the user is not signed in)
        /// </summary>
        public static string[] GetTokens(string rememberCookie)
        {
            string[] tokens = (rememberCookie ?? string.Empty).Split('|');
            return tokens.Concat(Enumerable.Repeat(string.Empty, Math.Max(0, 5 - tokens.Length))).ToArray();
        }

        /// <summary>
        /// The parts of the sign-in, with the request id of the practical guidance pages
        /// </summary>
        public static string[] GetLPATokens(string rememberCookie)
        {
            string[] tokens = GetTokens(rememberCookie);
            tokens[0] = tokens[0].Replace(GeneralRequestId, LpaRequestId);
            return tokens;
        }

        private static readonly XNamespace _atom = "http://www.w3.org/2005/Atom";

        /// <summary>
        /// The citations in context: for each citation its number, signal, link and the passage of the cited document
        /// that the context feed gives for it (an Atom entry whose id is the citation's document id)
        /// </summary>
        /// <param name="contextFeed">the Atom feed of the citation context service</param>
        /// <param name="citations">the citations, in the order to show</param>
        /// <param name="selectedId">the number of the citation to mark as selected</param>
        /// <param name="signalId">the signal chosen (-2 or 0 for all)</param>
        /// <param name="analysisIndex">the index of the analysis chosen in the navigator</param>
        /// <param name="storyType">the story the citations stand in (0 for all)</param>
        /// <param name="forDelivery">whether the list is e-mailed or printed: then nothing is marked and the Shepard's report is linked</param>
        public static string GetCitationContextData(string contextFeed, List<CitationDetails> citations, int selectedId, int signalId, int analysisIndex, int storyType, bool forDelivery = false)
        {
            var passages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (XElement entry in XDocument.Parse(contextFeed).Root.Elements(_atom + "entry"))
                {
                    passages[(string)entry.Element(_atom + "id")] = (string)entry.Element(_atom + "summary");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            var html = new StringBuilder();
            html.AppendFormat("<div class='heading'>{0} ({1})</div>", HttpUtility.HtmlEncode(signalId > 0 ? SignalList.GetTitle(signalId) : "All Citations"), citations.Count);
            foreach (CitationDetails citation in citations)
            {
                string passage;
                passages.TryGetValue(citation.DocumentId ?? string.Empty, out passage);
                string image = SignalList.GetImageLocation(citation.SignalId);
                html.AppendFormat("<div class='citation{0}' id='cite{1}'><span class='number'>{1}.</span> {2}<a id='CitationContextNumber:{1}:{7}:{8}' href=\"{3}\">{4}</a>{5}<div class='context'>{6}</div></div>",
                    !forDelivery && citation.IdentityNumber == selectedId ? " selected" : string.Empty,
                    citation.IdentityNumber,
                    string.IsNullOrEmpty(image) ? string.Empty : "<img src=\"" + TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + image + "\"/> ",
                    HttpUtility.HtmlAttributeEncode(citation.CitationUrl == null ? string.Empty : citation.CitationUrl.AbsoluteUri),
                    HttpUtility.HtmlEncode(citation.DisplayName),
                    forDelivery && citation.ShepardUrl != null ? " <a href=\"" + HttpUtility.HtmlAttributeEncode(citation.ShepardUrl.AbsoluteUri) + "\">Shepard's®</a>" : string.Empty,
                    HttpUtility.HtmlEncode(passage ?? string.Empty),
                    signalId, storyType);
            }
            return html.ToString();
        }

        /// <summary>
        /// The data of a document from its context feed: document id|citation|case name|court, or empty when the feed lacks it
        /// </summary>
        public static string GetDocumentData(string contextFeed, string documentId)
        {
            try
            {
                XNamespace data = "urn:telbeno:atom";
                XElement document = XDocument.Parse(contextFeed).Root.Elements(_atom + "entry")
                    .Where(e => ((string)e.Element(_atom + "id") ?? string.Empty).EndsWith(documentId, StringComparison.OrdinalIgnoreCase))
                    .Select(e => e.Element(data + "document"))
                    .FirstOrDefault(d => d != null);
                return document == null ? string.Empty : string.Join("|", documentId, (string)document.Attribute("citation"), (string)document.Attribute("casename"), (string)document.Attribute("court"));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The file of a firm that signs in through its own identity provider (SAML): &lt;saml loginurl="..." /&gt;, in the user's folder
        /// </summary>
        public const string SamlAuthFileName = "SamlAuth.xml";

        /// <summary>
        /// Whether the user's firm signs in through its identity provider
        /// </summary>
        public static bool IsSamlAuthFileFound
        {
            get { return File.Exists(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + SamlAuthFileName); }
        }

        /// <summary>
        /// The address that signs the user in through the firm's identity provider and then opens the page
        /// </summary>
        /// <param name="url">the page to open</param>
        /// <param name="isTelbenoAdvance">whether the page is on the research site (else the identity provider is skipped)</param>
        /// <param name="forceAuthentication">whether the identity provider is to ask for the user's credentials again</param>
        public static string GetSAMLTelbenoAdvanceUrl(Uri url, bool isTelbenoAdvance, bool forceAuthentication)
        {
            if (!isTelbenoAdvance || !IsSamlAuthFileFound)
            {
                return url.AbsoluteUri;
            }
            string loginUrl = (string)XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + SamlAuthFileName).Root.Attribute("loginurl");
            return string.IsNullOrEmpty(loginUrl)
                ? url.AbsoluteUri
                : loginUrl + (loginUrl.Contains("?") ? "&" : "?") + "RelayState=" + Uri.EscapeDataString(url.AbsoluteUri) + (forceAuthentication ? "&ForceAuthn=true" : string.Empty);
        }

        /// <summary>
        /// Decrypts a value of the configuration, stored as base64 of its AES encryption
        /// </summary>
        /// <exception cref="CryptographicException">the value was not encrypted with the configuration's key</exception>
        public static string Decrypt(string encrypted)
        {
            byte[] cipher;
            try
            {
                cipher = Convert.FromBase64String(encrypted);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("The value is not encrypted.", ex);
            }
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(_key, _vector))
            using (var stream = new CryptoStream(new MemoryStream(cipher), decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets a string of the add-in's resources, or the name itself when there is none
        /// </summary>
        public static string GetFromResource(string name)
        {
            try
            {
                return _resources.GetString(name) ?? name;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return name;
            }
        }
    }
}
