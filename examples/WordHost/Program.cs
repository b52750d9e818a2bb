using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Document = Microsoft.Office.Interop.Word.Document;
using ApplicationClass = Microsoft.Office.Interop.Word.ApplicationClass;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Gadgets;
using Telbeno.Lmo.Preferences;
using Telbeno.Lmo.Stubs;

namespace WordHost
{
    /// <summary>
    /// Does what the Office add-in does for the right pane: creates it for a document (its text read from the file
    /// named on the command line), shows it beside the document, receives the calls the pane makes back to the add-in,
    /// and makes the add-in's calls to the pane, one for each line typed on the console.
    /// </summary>
    public static class Program
    {
        private const string Commands = @"Commands:
  search PAGE TEXT      search TEXT on a page of the search menu (2-searchall, 2-telbeno, 3, 4, 2-telbeno-practice-advice, 2-telbeno-forms, 2-web, 2-my-computer, workfolders)
  cite                  check the citations of the document and show the cited cases
  report N              the Shepard's report of citation N of the last check
  entity TYPE NAME      the page of an entity (Company, Organization, Judge, Firm, Attorney, TermOfArt)
  link URL              open a link in the pane
  guidance              browse practical guidance
  workfolders           open the work folders";

        // The citations of the document found by the last check, as the add-in keeps them
        private static Context _context = new Context();

        [STAThread]
        public static void Main(string[] args)
        {
            using (var server = new StandInServer())
            {
                server.Start();
                server.TrustCertificate();
                // the add-in signs the user in before its first call to the pane
                PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false);

                var app = new System.Windows.Application();
                var word = new ApplicationClass();
                Document document = word.Documents.Add();
                if (args.Length > 0)
                {
                    document.Content.InsertAfter(File.ReadAllText(args[0]));
                }
                var window = new Window { Title = "Right pane - " + document.Name, Width = 420, Height = 800 };
                var host = new HostApi(window);

                OfficePaneService.Current.OnExecuteLeftHandler += (doc, methodName, source, arguments) =>
                    Console.WriteLine("ExecuteLeft {0}({1})", methodName, string.Join(", ", (arguments ?? new object[0]).Select(Describe)));

                window.Content = new PaneManager().CreateWindow(document, ApplicationType.Word, host);

                // The add-in calls the pane on Office's thread: each line typed is handed to the pane's thread
                var console = new Thread(() =>
                {
                    Console.WriteLine(Commands);
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        app.Dispatcher.Invoke(new Action(() => Call(document, line.Trim())));
                    }
                }) { IsBackground = true };
                console.Start();
                app.Run(window);
                // the window is closed: Word is quit without saving the document
                object saveChanges = false;
                word.Quit(ref saveChanges);
            }
        }

        /// <summary>
        /// An argument of the pane's call as the user reads it: a citation by its place in the document's list and its text
        /// </summary>
        private static string Describe(object argument)
        {
            var citation = argument as ICitation;
            return citation != null ? "citation " + citation.Start + ": " + citation.Display : Convert.ToString(argument);
        }

        /// <summary>
        /// One call of the add-in to the pane of the document, by the notifier's method name
        /// </summary>
        private static void Call(Document document, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : string.Empty;
            OfficePaneService pane = OfficePaneService.Current;
            int number;
            if (command == "search" && words.Length == 3)
            {
                pane.Execute(document, "ExecuteSearch", null, words[2], words[1], "Search");
            }
            else if (command == "cite")
            {
                string found = (string)pane.SyncExecute(document, "ExecuteGetCitations", null, document.Content.Text, DocumentOperation.Validate, null);
                _context = ContextOf(found);
                Console.WriteLine("{0} citations: {1}", _context.Citations.Count, string.Join("; ", _context.Citations.Select(c => c.Display)));
                pane.Execute(document, "ExecuteContextChanged", null, _context);
                if (_context.Citations.Count > 0)
                {
                    pane.Execute(document, "ExecuteShowCitedCases", null, _context.Citations[0], 1, _context.Citations.Count);
                }
            }
            else if (command == "report" && words.Length == 2 && int.TryParse(words[1], out number) && number >= 1 && number <= _context.Citations.Count)
            {
                pane.Execute(document, "ExecuteShowShepardReports", null, _context.Citations[number - 1], _context, PreferenceCallerType.None, 0);
            }
            else if (command == "entity" && words.Length == 3)
            {
                pane.Execute(document, "ExecuteShowEntityData", null, new Entity { EntityType = words[1], Display = words[2], DisplayName = words[2] }, _context);
            }
            else if (command == "link" && words.Length == 2)
            {
                pane.Execute(document, "ExecuteOpenLinkOnRightPane", null, words[1]);
            }
            else if (command == "guidance")
            {
                pane.Execute(document, "ExecutePracticeAdvice", null, string.Empty, "LPABrowse", PreferenceCallerType.None);
            }
            else if (command == "workfolders")
            {
                pane.Execute(document, "ExecuteOpenWorkFolders", null);
            }
            else
            {
                Console.WriteLine(Commands);
            }
        }

        /// <summary>
        /// The context of the document, as the add-in builds it from the citation service's answer
        /// </summary>
        public static Context ContextOf(string citations)
        {
            var context = new Context();
            foreach (XElement c in XDocument.Parse(citations ?? "<Citations/>").Root.Elements("Citation"))
            {
                var citation = new CitationBE
                {
                    Start = (int)c.Attribute("Start"),
                    Display = (string)c.Attribute("Display"),
                    CaseNameForDelivery = (string)c.Attribute("CaseNameForDelivery"),
                    DocumentId = (string)c.Attribute("DocumentId"),
                    ContentComponentId = (string)c.Attribute("ContentComponentId"),
                    ShepardId = (string)c.Attribute("ShepardId"),
                    Signal = (int)c.Attribute("Signal"),
                    HrefMulti = (string)c.Attribute("HrefMulti"),
                    CiteUrl = (string)c.Attribute("CiteUrl"),
                    ShepardReportUrl = (string)c.Attribute("ShepardReportUrl"),
                    Link = (string)c.Attribute("CiteUrl")
                };
                citation.MultiSignalList.Add(new SignalListData { ShepardsSignal = citation.Signal, ShepardSignalReportUrl = citation.ShepardReportUrl });
                context.Citations.Add(citation);
            }
            return context;
        }
    }

    /// <summary>
    /// The add-in's functions the pane calls: the document window and the insertion of a dropped quote
    /// </summary>
    internal class HostApi : ILmoAPI
    {
        private readonly Window m_window;

        public HostApi(Window window)
        {
            m_window = window;
        }

        public IntPtr DocumentWindowHandle
        {
            get { return new System.Windows.Interop.WindowInteropHelper(m_window).Handle; }
        }

        public void InsertQuoteWithCite(string quote, string cite)
        {
            Console.WriteLine("Insert \"{0}\" {1}", quote, cite);
        }
    }
}
