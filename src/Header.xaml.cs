using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows.Forms;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : BaseGadget, IGadget
    {
        private string m_refBrowserName;
        /// <summary>
        /// Load errors are logged and not rethrown, so the gadget can still be built without its
        /// XAML parts.
        /// </summary>
        public Header()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets a reference to an browser control. 
        /// </summary>
        /// <value>The browser.</value>
        public System.Windows.Forms.WebBrowser Browser
        {
            // The browser is looked up by name on every access. It is null when no BrowserGadget
            // with that name is found, and printing then throws and is logged.
            get { return FindGadgetByBottomUp(m_refBrowserName) is BrowserGadget o ? o.Browser : null; }
        }

        public Header(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage) : base(parentGadget, gadgetContainer, gadgetPage)
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Browser.ShowPrintDialog();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handle actions that need to be performed on gadget load.
        /// </summary>
        /// <remarks>
        /// By overriding this function, the page editor can control the load actions and replace the contents
        /// of the gadget's XAML file with what's defined in the gadget node.
        /// </remarks>
        /// <param name="gadgetNodes">XML that defines the gadget's layout and function.</param>
        /// <param name="parameters">Out-of-band gadget-defined parameters</param>
        public override void Load(XElement gadgetNodes, object parameters)
        {
            try
            {
                base.Load(gadgetNodes, parameters);
                // Runs after base loading. A missing refBrowserName attribute throws here, is
                // logged, and leaves the name null.
                m_refBrowserName = gadgetNodes.Attribute("refBrowserName").Value;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        void IGadget.InvokeGadget(object sender, object parameters)
        {
            try
            {
                // Print stays hidden on every invoke; no view type shows it again.
                btnPrint.Visibility = Visibility.Collapsed;
                if (parameters != null && parameters is NavigatorReturnDtoEventArgs)
                {
                    switch (((NavigatorReturnDtoEventArgs)parameters).CurrentCitationView)
                    {
                        // A document view hides the whole header. Other views, or parameters of
                        // another type, leave the header visibility as it was.
                        case CitationViewType.Document:
                            grdHeader.Visibility = Visibility.Collapsed;
                            break;
                        case CitationViewType.List:
                            grdHeader.Visibility = Visibility.Visible;
                            lblHeader.Content = "Citations List";
                            btnPrint.Visibility = Visibility.Collapsed;
                            break;
                        case CitationViewType.WithContext:
                            grdHeader.Visibility = Visibility.Visible;
                            lblHeader.Content = "Citations with Context ";
                            break;
                    }
                }
                // Runs for every parameter type, after this gadget's own visibility changes.
                base.InvokeGadget(sender, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
