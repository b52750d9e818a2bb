/*
 * A Windows Forms window holding an ExtendedWebBrowser. When the page asks for a new window, it
 * opens another NewBrowserWindow, gives that window's browser to the request so the popup loads
 * there, and then closes itself. Each completed document is checked: HTML documents are refreshed,
 * certain addresses hide the window, and a mouse-down handler is attached to the document and its
 * frames. A click on a cancel or close element then closes the window.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.Gadgets
{
    public class NewBrowserWindow : Form
    {
        #region Fields
        private IContainer components;
        #endregion
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public ExtendedWebBrowser BrowserControl;

        #region Constructors
        public NewBrowserWindow()
        {
            InitializeComponent();
            BrowserControl.DocumentComplete += BrowserControl_DocumentComplete;
            BrowserControl.NewWindow2 += BrowserControl_NewWindow2;
        }
        #endregion

        #region Event Handlers
        private void BrowserControl_NewWindow2(object sender, NewWindow2EventArgs e)
        {
            // The popup gets a fixed 640×420 size and a caption taken from resources.
            NewBrowserWindow newBrowserWindow = new NewBrowserWindow
            {
                Height = 420,
                Width = 640,
                Text = CommonFunctions.GetFromResource("ZalsaRenCaption")
            };
            newBrowserWindow.BrowserControl.ScriptErrorsSuppressed = true;
            
            // Giving the new browser's Application object as PPDisp makes the requested page load
            // in that window instead of a default one.
            e.PPDisp = newBrowserWindow.BrowserControl.Application;
            newBrowserWindow.Visible = true;

            // Queued rather than called directly, so this form is not closed while still inside
            // the browser's NewWindow2 event.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }));
        }

        private void BrowserControl_DocumentComplete(object sender, DocumentCompleteEventArgs e)
        {
            var browser = sender as WebBrowser;

            if (browser.DocumentType == "HTML Document")
            {
                browser.Refresh();
            }

            if (this.BrowserControl.Document !=  null)
            {
                // The path check ignores case through ToLower. The query checks use Contains and
                // are case-sensitive.
                if(this.BrowserControl.Document.Url.AbsolutePath.Trim().ToLower() == "blank" || this.BrowserControl.Document.Url.Query.Contains("wordprocess") || this.BrowserControl.Document.Url.Query.Contains("full_pdf"))
                {
                    // Only hidden, not closed, so the form and its browser stay alive.
                    this.Visible = false;
                }

                // Removing before adding keeps one handler per document even though
                // DocumentComplete can fire many times for the same page.
                this.BrowserControl.Document.MouseDown -= new HtmlElementEventHandler(this.Document_MouseDown);
                this.BrowserControl.Document.MouseDown += new HtmlElementEventHandler(this.Document_MouseDown);

                // Each frame has its own document, so each gets the handler. Frames whose Document
                // is null are skipped.
                foreach (HtmlWindow frm in this.BrowserControl.Document.Window.Frames)
                {
                    if (frm.Document != null)
                    {
                        frm.Document.MouseDown -= new HtmlElementEventHandler(this.Document_MouseDown);
                        frm.Document.MouseDown += new HtmlElementEventHandler(this.Document_MouseDown);
                    }
                }

            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "element")]
        private void Document_MouseDown(object sender, HtmlElementEventArgs e)
        {
            var element = ((HtmlDocument)sender).GetElementFromPoint(e.ClientMousePosition);

            if (element != null)
            {
                string id = element.Id;

                if ((string.Compare(id, "CancelButton", StringComparison.CurrentCultureIgnoreCase) == 0) || (string.Compare(id, "CloseButton", StringComparison.CurrentCultureIgnoreCase) == 0))
                {
                    this.Close();
                }
                if (element.OuterHtml.ToUpper().StartsWith("<INPUT") && element.OuterHtml.ToUpper().Contains("CLOSE"))
                {
                    this.Close();
                }
            }
        }
        #endregion

        #region Helpers
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so the null check makes this branch do
            // nothing.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

         /// <summary>
         /// Docks the browser to fill a 584×362 client area with no minimise or maximise box,
         /// centred on screen, and loads the icon from resources.
         /// </summary>
         private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewBrowserWindow));
            this.BrowserControl = new ExtendedWebBrowser();
            this.SuspendLayout();
            // 
            // BrowserControl
            // 
            this.BrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrowserControl.Location = new System.Drawing.Point(0, 0);
            this.BrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.BrowserControl.Name = "BrowserControl";
            this.BrowserControl.Size = new System.Drawing.Size(584, 362);
            this.BrowserControl.TabIndex = 0;
            // 
            // NewBrowserWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.BrowserControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewBrowserWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZalsaRen";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
