using System.IO;
using System.Xml.Linq;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The configuration of the search menu, from Telbeno.Lmo.SearchOptions.xml beside the add-in
    /// </summary>
    public class TelbenoVcmConfiguration
    {
        public const string FileName = "Telbeno.Lmo.SearchOptions.xml";

        private static readonly TelbenoVcmConfiguration _current = new TelbenoVcmConfiguration();

        public static TelbenoVcmConfiguration Current
        {
            get { return _current; }
        }

        /// <summary>
        /// The search options: &lt;search-options&gt; with a &lt;search-option&gt; (Page, Header, tooltip, icon) for each source
        /// </summary>
        public XDocument LoadConfigFile()
        {
            string folder = TelbenoConfiguration.TelbenoConfigurationInstance.AddInFolderPath;
            return XDocument.Load(Path.Combine(folder, FileName));
        }
    }
}
