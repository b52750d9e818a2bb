using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.LMO.Manager.Client;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    public class PageDefinitionTests
    {
        // The pages the code opens by their ids, beside those of the search menu
        private static readonly string[] _pagesOpened =
        {
            "CitedCases", "report", "Background", "TermOfArt", "WorkFolders", "3", "4", "ClausesContracts", "SamplesForms",
            "PracticeAdvisor", "2-telbeno-practice-advice-browse", "2-telbeno-forms-browse", "2-telbeno-practice-advice-browse-subtopic",
            "LSAPage", "Document", "AddNewPage", "LGBPage", "CA_Quickcite"
        };

        // The full names of the types the assembly declares, read from its metadata (its screens cannot be loaded here)
        private static HashSet<string> DeclaredTypes()
        {
            // CodeBase is a file URI; LocalPath turns it into a path, and the file is read as
            // bytes, not loaded.
            using (var file = File.OpenRead(new Uri(typeof(TelbenoConfiguration).Assembly.CodeBase).LocalPath))
            using (var pe = new PEReader(file))
            {
                MetadataReader reader = pe.GetMetadataReader();
                // A nested type has an empty namespace and comes out as ".Name"; that never
                // matches a namespaced name.
                return new HashSet<string>(reader.TypeDefinitions.Select(h => reader.GetTypeDefinition(h))
                    .Select(t => reader.GetString(t.Namespace) + "." + reader.GetString(t.Name)));
            }
        }

        [Fact]
        public void EveryPageOpenedIsDefinedAndEverySectionIsAGadgetOfTheAssembly()
        {
            XDocument pages = new PaneNotifierManager().ConfigurationDocument;
            var defined = new HashSet<string>(pages.Descendants("Page").Select(p => (string)p.Attribute("Id")));
            var opened = TelbenoVcmConfiguration.Current.LoadConfigFile().Descendants()
                .Where(e => e.Name == "search-option" || e.Name == "search-sub-option")
                .Select(e => (string)e.Attribute("Page"))
                .Concat(_pagesOpened);
            // Comparing with an empty array makes a failure list the missing page ids.
            Assert.Equal(new string[0], opened.Where(id => !defined.Contains(id)).ToArray());

            HashSet<string> declared = DeclaredTypes();
            var sectionTypes = pages.Descendants("Section").Select(s => (string)s.Attribute("Type")).Distinct().ToList();
            // Jurisdiction sections are looked up under the ContentType name. A type with no name
            // maps to "?", which is never declared, so it is reported.
            Assert.Equal(new string[0], sectionTypes.Where(type => !declared.Contains(TelbenoConfiguration.TelbenoConfigurationInstance.GetTypeName(type == "Jurisdiction" ? "ContentType" : type) ?? "?")).ToArray());

            // A links gadget loads a section shown by its link under the link's title; a browser's navigation bar is a boolean
            var untitled = pages.Descendants("Link").Where(l => l.Parent.Attribute("Type").Value == "Links")
                .SelectMany(l => l.Elements("Section").Where(s => !new[] { "Expander", "Links", "LPADropdown" }.Contains((string)s.Attribute("Type")))
                    .Where(s => ((string)s.Attribute("Title") ?? string.Empty) != ((string)l.Attribute("Title") ?? string.Empty)))
                .Select(s => (string)s.Attribute("Id"));
            Assert.Equal(new string[0], untitled.ToArray());
            // The lambda's result is discarded, so only the parse is checked: any value
            // Convert.ToBoolean reads, "False" included, passes, and anything else throws.
            Assert.All(pages.Descendants("Section").Attributes("NavigationBarVisibility"), a => Convert.ToBoolean(a.Value));

            // The content type gadget reads its links by index: two leading links, then one for each content type of its combo, in its order
            XElement contentType = pages.Descendants("Section").Single(s => (string)s.Attribute("Type") == "ContentType");
            // Skip(2) passes the two leading links; the titles must match the combo's content
            // types one for one and in order.
            Assert.Equal(JurisdictionCollection.LoadConfiguration().Descendants("contenttype").Select(c => (string)c.Attribute("title")), contentType.Elements("Link").Skip(2).Select(l => (string)l.Attribute("Title")));
        }
    }
}
