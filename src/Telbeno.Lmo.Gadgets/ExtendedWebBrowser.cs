using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// The Windows Forms browser with the browser engine's events it lacks: a new window asked for (NewWindow2),
    /// with the window to open it in, and each document of a page complete (DocumentComplete)
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        private AxHost.ConnectionPointCookie m_cookie;
        private BrowserEvents m_events;

        public event EventHandler<NewWindow2EventArgs> NewWindow2;

        public event EventHandler<DocumentCompleteEventArgs> DocumentComplete;

        /// <summary>
        /// The browser engine's object, which a new window is opened in
        /// </summary>
        public object Application
        {
            get { return ((dynamic)ActiveXInstance).Application; }
        }

        /// <summary>
        /// Sets the size of the text, from 0 (smallest) to 4 (largest)
        /// </summary>
        public void ChangeTextSize(int textSize)
        {
            try
            {
                // OLECMDID_ZOOM, without asking the user
                ((dynamic)ActiveXInstance).ExecWB(19, 2, textSize, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        protected override void CreateSink()
        {
            base.CreateSink();
            m_events = new BrowserEvents(this);
            m_cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, m_events, typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (m_cookie != null)
            {
                m_cookie.Disconnect();
                m_cookie = null;
            }
            base.DetachSink();
        }

        internal void OnNewWindow2(NewWindow2EventArgs e)
        {
            if (NewWindow2 != null)
            {
                NewWindow2(this, e);
            }
        }

        internal void OnDocumentComplete(DocumentCompleteEventArgs e)
        {
            if (DocumentComplete != null)
            {
                DocumentComplete(this, e);
            }
        }

        /// <summary>
        /// The browser engine's events (DWebBrowserEvents2) that the pane listens to
        /// </summary>
        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
        private interface DWebBrowserEvents2
        {
            [DispId(251)]
            void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel);

            [DispId(259)]
            void DocumentComplete([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url);
        }

        [ClassInterface(ClassInterfaceType.None)]
        private sealed class BrowserEvents : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly ExtendedWebBrowser m_browser;

            public BrowserEvents(ExtendedWebBrowser browser)
            {
                m_browser = browser;
            }

            public void NewWindow2(ref object ppDisp, ref bool cancel)
            {
                var e = new NewWindow2EventArgs(ppDisp);
                m_browser.OnNewWindow2(e);
                ppDisp = e.PPDisp;
                cancel = e.Cancel;
            }

            public void DocumentComplete(object pDisp, ref object url)
            {
                m_browser.OnDocumentComplete(new DocumentCompleteEventArgs(pDisp, url));
            }
        }
    }

    /// <summary>
    /// A new window asked for: the browser object to open it in may be given, or the window cancelled
    /// </summary>
    public class NewWindow2EventArgs : CancelEventArgs
    {
        public NewWindow2EventArgs(object ppDisp)
        {
            PPDisp = ppDisp;
        }

        public object PPDisp { get; set; }
    }

    /// <summary>
    /// A document of the page (the page itself or one of its frames) is complete
    /// </summary>
    public class DocumentCompleteEventArgs : EventArgs
    {
        public DocumentCompleteEventArgs(object ppDisp, object url)
        {
            PPDisp = ppDisp;
            Url = url;
        }

        public object PPDisp { get; private set; }

        public object Url { get; private set; }
    }
}
