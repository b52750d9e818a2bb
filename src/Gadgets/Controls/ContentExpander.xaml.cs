/*
 * Shows a WPF Expander whose header is a bold text block built when the control loads, and whose
 * body grid starts out holding a Windows Forms host as a placeholder. On expand, IsExpanded is
 * pushed to its binding source, the placeholder is swapped for a spinner, subscribers are
 * notified, and a browser content control is navigated to the view model's BrowseUrl. The request
 * headers for that navigation come from tokens in a remembered cookie. When the browser reports
 * that its document is complete, the spinner is replaced by the browser itself. Once
 * InitiateZoomUpdate has subscribed to the container's notifier, zoom changes rescale the body
 * grid.
 */
using Telbeno.Lmo.Gadgets.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Telbeno.Lmo.Logger;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Common.LmoConstants;
using Telbeno.Lmo.Helper;
using System.Diagnostics.CodeAnalysis;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for ContentExpander.xaml
    /// </summary>
    public partial class ContentExpander : System.Windows.Controls.UserControl
    {
        #region Fields

        private System.Windows.Controls.DockPanel _expanderPanel;
        private System.Windows.Controls.TextBlock _expanderText;
        private string _headerText;
        private PageControl _gadgetPage;
        private PageContainer _gadgetContainer;
        /// <summary>
        /// Created along with the field so the constructor can place it in the grid at once; while
        /// it is in the grid, the control has not yet shown its spinner.
        /// </summary>
        private AdvancedWindowsFormsHost _winformsHost = new AdvancedWindowsFormsHost();

        /// <summary>
        /// Non-null only between AddProgressControl and RemoveProgressControl.
        /// </summary>
        private WaitControl _spinnerControl;
        /// <summary>
        /// Created on the first expand and reused by every later expand.
        /// </summary>
        private ExpanderBrowserContent _browser;
        private ContentExpanderViewModel _viewModel;
        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the header panel of expander
        /// </summary>
        public System.Windows.Controls.DockPanel ExpanderPanel
        {
            get
            {
                // Created on first read, so the constructor's Children.Add and InitExpander use
                // the same panel unless a different one is assigned in between.
                if (ReferenceEquals(_expanderPanel, null))
                {
                    _expanderPanel = new System.Windows.Controls.DockPanel();
                }
                return _expanderPanel;
            }
            set
            {
                _expanderPanel = value;
            }
        }

        /// <summary>
        /// Gets/sets the expander header text 
        /// </summary>
        public System.Windows.Controls.TextBlock ExpanderText
        {
            get
            {
                // Created on first read, so the instance added to the panel in the constructor is
                // the one InitExpander styles.
                if (ReferenceEquals(_expanderText, null))
                {
                    _expanderText = new System.Windows.Controls.TextBlock();
                }
                return _expanderText;
            }
            set
            {
                _expanderText = value;
            }
        }

        /// <summary>
        /// Gets/sets the text for expander header
        /// </summary>
        public string HeaderText
        {
            get
            {
                // Read only once, in InitExpander on Loaded, so a value set after loading does not
                // change the displayed header.
                return _headerText;
            }
            set
            {
                _headerText = value;
            }
        }

        /// <summary>
        /// Gets/sets the gadgetpage of expander
        /// </summary>
        public PageControl GadgetPage
        {
            get
            {
                return _gadgetPage;
            }
            set
            {
                _gadgetPage = value;
            }
        }

        /// <summary>
        /// Gets/sets the gadget container
        /// </summary>
        public PageContainer GadgetContainer
        {
            get
            {
                return _gadgetContainer;
            }
            set
            {
                _gadgetContainer = value;
            }
        }

        /// <summary>
        /// Taken from DataContext in the constructor; null when that context is not a
        /// ContentExpanderViewModel.
        /// </summary>
        public ContentExpanderViewModel ViewModel
        {
            get { return _viewModel; }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Raised when the expander is expanded
        /// </summary>
        public event Action OnExpandedEventHandler;

        /// <summary>
        /// Raised when the expander is collapsed
        /// </summary>
        public event Action OnCollapsedEventHandler;
        #endregion

        #region Custom Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ContentExpander()
        {
            try
            {
                // Must run first, because gridBrowserProgressBar and expContentExpander come from
                // the XAML it loads.
                InitializeComponent();
                ExpanderPanel.Children.Add(ExpanderText);
                gridBrowserProgressBar.VerticalAlignment = VerticalAlignment.Top;
                gridBrowserProgressBar.Children.Add(_winformsHost);
                Loaded += new System.Windows.RoutedEventHandler(ContentExpander_Loaded);
                // The "as" cast gives null for any other DataContext type; the next call would
                // then throw, and the exception is only logged.
                _viewModel = this.DataContext as ContentExpanderViewModel;
                _viewModel.SetExpanderState();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so construction completes even when a
                // step above failed.
                AddInTrace.WriteException(ex);

            }
        }

        /// <summary>
        /// EventHandler for content expander loaded event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void ContentExpander_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Building the header on Loaded means HeaderText and the properties set by the
                // caller are already in place.
                InitExpander();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Initializes the expander header
        /// </summary>
        private void InitExpander()
        {
            try
            {
                ExpanderText.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                ExpanderText.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                ExpanderText.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                ExpanderText.FontWeight = System.Windows.FontWeights.Bold;
                ExpanderText.FontSize = 14;
                ExpanderText.Margin = new System.Windows.Thickness(0, 0, 5, 0);
                // A resource reference rather than a fixed brush, so the text follows the resource
                // if it is replaced later.
                ExpanderText.SetResourceReference(Control.ForegroundProperty, "LmoGadgets:GadgetResourceKeys.BlackBrush");
                
                ExpanderText.Text = _headerText;
                ExpanderText.TextAlignment = System.Windows.TextAlignment.Justify;
                System.Windows.Controls.DockPanel.SetDock(ExpanderText, Dock.Left);
                // The whole dock panel becomes the header, so anything else added to ExpanderPanel
                // shows next to the text.
                expContentExpander.Header = ExpanderPanel;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Expander expanded event handler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Events args</param>
        private void expContentExpander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Forces the binding source to receive the new IsExpanded value immediately; with
                // no binding on that property, GetBindingExpression returns null and the resulting
                // exception is logged.
                expContentExpander.GetBindingExpression(Expander.IsExpandedProperty).UpdateSource();
                // The spinner goes in before subscribers run and before navigation starts, so it
                // is visible while the page loads.
                AddProgressControl();
                if (!ReferenceEquals(OnExpandedEventHandler, null))
                {
                    OnExpandedEventHandler();
                }
                // Runs after the subscribers, so any state they change is in place before the
                // browser is created or navigated.
                AddChildren();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void expContentExpander_Collapsed(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Same immediate push to the binding source as on expand; collapsing leaves the
                // browser and its content in place.
                expContentExpander.GetBindingExpression(Expander.IsExpandedProperty).UpdateSource();
                if (!ReferenceEquals(OnCollapsedEventHandler, null))
                {
                    OnCollapsedEventHandler();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// To Add Child Control to Expander Control
        /// </summary>
        private void AddChildren()
        {
            // Only the first expand builds the browser; GadgetContainer and GadgetPage must be set
            // by then, because they are copied here.
            if (ReferenceEquals(_browser, null))
            {
                _browser = new ExpanderBrowserContent();
                _browser.GadgetContainer = GadgetContainer;
                _browser.GadgetPage = GadgetPage;
                _browser.InitializeBrowserControl(_gadgetPage);
                // Document completion is what later swaps the spinner for the browser.
                _browser.OnDocumentCompletedEventHandler += UpdateExpanderContent;
            }
            // Navigation happens on every expand, not only the first, so the page is reloaded each
            // time the expander opens.
            AssignBrowserData();
            if (!ReferenceEquals(_browser, null))
            {
                // Reapplies the browser's zoom after each navigation request.
                _browser.UpdateZoomValue();
            }
        }

        /// <summary>
        /// Updates the zoom value 
        /// </summary>
        /// <param name="obj">Contains updated zoom value </param>
        private void UpdateZoomValue(object obj)
        {
            try
            {
                // Read from the container's notifier at the time of the event, not from the
                // argument passed in.
                double zoomValue = _gadgetContainer.Notifier.ZoomValue;
                // Turns a percentage into a scale factor; for example, 150 gives 1.5 when the
                // constant is 100.
                zoomValue = zoomValue / LmoConstant.ValueHundred;
                // A LayoutTransform, unlike a RenderTransform, makes the surrounding layout
                // measure the scaled size.
                gridBrowserProgressBar.LayoutTransform = new System.Windows.Media.ScaleTransform(zoomValue, zoomValue);


            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Adding progress control
        /// </summary>
        private void AddProgressControl()
        {
            try
            {
                // True only until the first RemoveProgressControl, so the spinner appears only on
                // the first expand, not on later ones.
                if (gridBrowserProgressBar.Children.Contains(_winformsHost))
                {
                    _spinnerControl = new WaitControl();
                    _spinnerControl.InitializeControl();                                        
                    gridBrowserProgressBar.Children.Remove(_winformsHost);
                    gridBrowserProgressBar.Children.Add(_spinnerControl);

                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Removing of progress control
        /// </summary>
        private void RemoveProgressControl()
        {
            try
            {
                // Acts only while the spinner is present, so repeated document-completed events
                // after the first do nothing.
                if (gridBrowserProgressBar.Children.Contains(_spinnerControl))
                {
                    gridBrowserProgressBar.Children.Remove(_spinnerControl);
                    // The browser enters the visual tree only here, once its first document has
                    // completed.
                    gridBrowserProgressBar.Children.Add(_browser);
                    _spinnerControl.Cleanup();
                    // Cleared after Cleanup so later checks find no spinner.
                    _spinnerControl = null;

                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Replaces the progress control with the loaded content
        /// </summary>
        private void UpdateExpanderContent()
        {
            RemoveProgressControl();
        }

        /// <summary>
        /// Sets the header and cookie values for browser URL navigation
        /// </summary>
        private void AssignBrowserData()
        {
            try
            {
                string header = string.Empty;
                string applicationId = string.Empty;
                string sessionId = string.Empty;
                string lmoVersion = string.Empty;
                // Reads the remembered cookie for the configured cookie domain and splits it into
                // tokens; indexes 0, 1, 2 and 4 are used below, so a shorter array throws, the
                // exception is logged and no navigation happens.
                string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
                // A case-insensitive match of "LPA/" anywhere in the URL text selects the
                // alternate request token.
                if (_viewModel.BrowseUrl != null && System.Text.RegularExpressions.Regex.IsMatch(_viewModel.BrowseUrl.ToString(), "LPA/", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // Rewrites the request token in place in the array before it is used in the
                    // header.
                    tokens[0] = tokens[0].Replace("1000516", "1000522");
                }
                header = "X-LN-Request: " + tokens[0];
                applicationId = "X-LN-Application: " + tokens[1];
                sessionId = "X-LN-Session: " + tokens[2];
                lmoVersion = "LmoVersion: " + tokens[4];
                // Header lines are joined with CRLF, with no trailing CRLF after the last one.
                string headerValue = "Content-Type: application/x-www-form-urlencoded" + "\r\n" + header + "\r\n" + applicationId + "\r\n" + sessionId + "\r\n" + lmoVersion;
                // The view model's URL is passed as it is, together with the header block for this
                // request.
                _browser.InvokeBrowser(_viewModel.BrowseUrl, headerValue);

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion


        #region HelperMethods



        /// <summary>
        /// GadgetContainer must be set before this is called; each call adds another subscription,
        /// so calling it twice runs UpdateZoomValue twice per change.
        /// </summary>
        public void InitiateZoomUpdate()
        {
            _gadgetContainer.Notifier.OnZoomChangeEventHandler += new Action<object>(UpdateZoomValue);
        }


        #endregion

    }
}
