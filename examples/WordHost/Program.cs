using System;
using System.Windows;
using Document = Microsoft.Office.Interop.Word.Document;
using ApplicationClass = Microsoft.Office.Interop.Word.ApplicationClass;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Gadgets;
using Telbeno.Lmo.Stubs;

namespace WordHost
{
    /// <summary>
    /// Does what the Office add-in does for the right pane: creates it for a document, shows it beside
    /// the document and receives the calls the pane makes back to the add-in.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            using (var server = new StandInServer())
            {
                server.Start();
                server.TrustCertificate();

                var app = new System.Windows.Application();
                Document document = new ApplicationClass().Documents.Add();
                var window = new Window { Title = "Right pane - " + document.Name, Width = 420, Height = 800 };
                var host = new HostApi(window);

                OfficePaneService.Current.OnExecuteLeftHandler += (doc, methodName, source, args) =>
                    Console.WriteLine("ExecuteLeft {0}({1})", methodName, string.Join(", ", args ?? new object[0]));

                window.Content = new PaneManager().CreateWindow(document, ApplicationType.Word, host);
                app.Run(window);
            }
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
