using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The add-in's settings, read from Telbeno.Lmo.Configuration.xml beside the assembly:
    /// key/value settings, brand values, the adaptation and the gadget type map.
    /// </summary>
    public class TelbenoConfiguration
    {
        private const string ConfigurationFileName = "Telbeno.Lmo.Configuration.xml";

        private static readonly Lazy<TelbenoConfiguration> _instance = new Lazy<TelbenoConfiguration>(() => new TelbenoConfiguration());

        private readonly XElement m_root;

        private TelbenoConfiguration()
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(TelbenoConfiguration).Assembly.CodeBase).LocalPath);
            AddInFolderPath = folder;
            m_root = XDocument.Load(Path.Combine(folder, ConfigurationFileName)).Root;
            TelbenoFolderPath = Path.Combine(folder, "Content") + Path.DirectorySeparatorChar;
            TelbenoUserFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Telbeno", "LMO") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(TelbenoUserFolderPath);
            TelbenoAdaptation adaptation;
            Enum.TryParse((string)m_root.Attribute("Adaptation"), true, out adaptation);
            Adaptation = adaptation;
        }

        public static TelbenoConfiguration TelbenoConfigurationInstance
        {
            get { return _instance.Value; }
        }

        public TelbenoAdaptation Adaptation { get; private set; }

        /// <summary>
        /// The folder of the add-in's assembly, where its configuration files are
        /// </summary>
        public string AddInFolderPath { get; private set; }

        /// <summary>
        /// The folder of the HTML templates and images the pane shows, ending with a separator
        /// </summary>
        public string TelbenoFolderPath { get; private set; }

        /// <summary>
        /// The per-user folder, ending with a separator
        /// </summary>
        public string TelbenoUserFolderPath { get; private set; }

        public string GetSingleValue(string key)
        {
            return GetValue("Settings", key);
        }

        public string GetSingleBrandValue(string key)
        {
            return GetValue("Brand", key);
        }

        /// <summary>
        /// Maps a gadget type name of the page definitions to the type name Type.GetType resolves
        /// </summary>
        public string GetTypeName(string nameInConfig)
        {
            return GetValue("Types", nameInConfig);
        }

        private string GetValue(string section, string key)
        {
            try
            {
                return m_root.Elements(section).Elements("Add")
                    .Where(e => (string)e.Attribute("Key") == key)
                    .Select(e => (string)e.Attribute("Value"))
                    .FirstOrDefault();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
