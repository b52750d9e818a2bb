/*
 * Hosts a document page in an embedded browser, with three collapsible side panes (table of
 * contents, about this document, legal analytics) that share one DocumentGadgetViewModel. Load
 * hands the gadget XML and view model to the browser, shows a wait control and starts navigation
 * with headers built from the remember cookie. When the browser reports the document complete,
 * UpdateProgressBar removes the wait control, writes the pane URLs the page exposed back into the
 * gadget XML and sets pane visibility. Expanding a pane gives its grid row a third of the gadget
 * height and points it at its URL; zoom changes rescale the content and the browser text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.ClientProxy;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Gadgets.ViewModels;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Common.LmoConstants;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for DocumentGadget.xaml
    /// </summary>
    public partial class DocumentGadget : BaseGadget
    {
        #region private variables
        /// <summary>
        /// Taken from DataContext in the constructor and shared with Browser, so the URLs filled in
        /// when the page completes land in the same instance this class reads.
        /// </summary>
        private DocumentGadgetViewModel _viewModel;
        /// <summary>
        /// Holds a control only between AddProgressControl and RemoveProgressControl; null
        /// otherwise.
        /// </summary>
        private WaitControl _waitControl = null;
        private ProgressIndicatorManager _progressMan = ProgressIndicatorManager.Instance;
        #endregion

        #region  Constructor & De-Constructor
        /// <summary>
        /// Document gadget default constructor
        /// </summary>
        private DocumentGadget()
        {
            // Builds the visual tree only; no container, page or zoom wiring happens here.
            InitializeComponent();
        }

        /// <summary>
        /// Document gadget constructor
        /// </summary>
        /// <param name="parentGadget">the related parent gadget</param>
        /// <param name="gadgetContainer">the related gadget containter control</param>
        /// <param name="gadgetPage">the related gadget page control</param>
        public DocumentGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            _progressMan = ProgressIndicatorManager.Instance;
            // InitializeComponent must run before the named parts such as Browser and the
            // expanders are touched, since it creates them.
            InitializeComponent();
            Browser.GadgetContainer = gadgetContainer;
            Browser.GadgetPage = gadgetPage;
            SupportingExpander.GadgetPage = gadgetPage;
            SupportingExpander.GadgetContainer = gadgetContainer;
            SupportingExpander.InitiateZoomUpdate();
            legalAnalyticsExpander.GadgetPage = gadgetPage;
            legalAnalyticsExpander.GadgetContainer = gadgetContainer;
            legalAnalyticsExpander.InitiateZoomUpdate();
            TocExpander.GadgetPage = gadgetPage;
            TocExpander.GadgetContainer = gadgetContainer;
            TocExpander.InitiateZoomUpdate();
            // Every zoom notification from the container is routed to UpdateZoomValue.
            Browser.GadgetContainer.Notifier.OnZoomChangeEventHandler += new Action<object>(UpdateZoomValue);
            // DataContext must already hold a DocumentGadgetViewModel at this point, because the
            // other members use _viewModel without a null check.
            _viewModel = this.DataContext as DocumentGadgetViewModel;
        }
        #endregion

        #region populate the document details

        /// <summary>
        /// Load the gadget
        /// </summary>
        /// <param name="gadgetNode">the gadget element</param>
        /// <param name="parameters">additional parameters</param>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                // Base loading comes first; the later steps and UpdateProgressBar read GadgetPage
                // and GadgetElement, which this class never assigns itself.
                base.Load(gadgetNode, parameters);
                // Paired with the Unregister call in UpdateProgressBar, so the manager tracks the
                // gadget until a document-completed notification arrives.
                _progressMan.Register(this);
                //Add the progress control to the document gadget stage
                AddProgressControl();

                //Populate the url for the gadget
                _viewModel.GadgetDUIXml = gadgetNode;
                // Shares the view model with the browser before AssignBrowserData starts
                // navigation.
                Browser.ViewModel = _viewModel;

                Browser.InitializeBrowserControl(GadgetPage);

                // Starts navigation; failures inside it are logged there, so Load still wires the
                // expanders even when no page was requested.
                AssignBrowserData();
                // Each document-completed notification from the browser runs UpdateProgressBar.
                Browser.OnDocumentCompletedEventHandler += new Action(UpdateProgressBar);

                TocExpander.GadgetPage = GadgetPage;
                TocExpander.HeaderText = "Table of Contents";
                // One handler serves both expand and collapse; it branches on IsExpanded.
                TocExpander.OnExpandedEventHandler += UpdateTocHeight;
                TocExpander.OnCollapsedEventHandler += UpdateTocHeight;

                SupportingExpander.GadgetPage = GadgetPage;
                SupportingExpander.HeaderText = "About this document";
                SupportingExpander.OnExpandedEventHandler += UpdateSupportHeight;
                SupportingExpander.OnCollapsedEventHandler += UpdateSupportHeight;

                legalAnalyticsExpander.GadgetPage = GadgetPage;
                legalAnalyticsExpander.HeaderText = "Legal Analytics";
                legalAnalyticsExpander.OnExpandedEventHandler += UpdateLegalAnalyticsHeight;
                legalAnalyticsExpander.OnCollapsedEventHandler += UpdateLegalAnalyticsHeight;
            }
            catch (Exception ex)
            {
                // An exception here is logged and ends Load; steps after the failing one are not
                // run.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Update the progress bar and related properties
        /// </summary>
        private void UpdateProgressBar()
        {
            // Runs on each document-completed notification, after the page's meta tags have been
            // read into the view model.
            _progressMan.Unregister(this);
            //Remove the progress control as the document details loading has been completed 
            RemoveProgressControl();
            // An attribute is updated only when the view model holds a URL and the attribute
            // already exists; a missing attribute is never created and a null URL keeps the old
            // value.
            if (_viewModel.TocUrl != null && GadgetElement.Attribute("TocUrl") != null)
            {
                GadgetElement.Attribute("TocUrl").Value = _viewModel.TocUrl.ToString();
            }

            if (_viewModel.SupportUrl != null && GadgetElement.Attribute("SupportUrl") != null)
            {
                GadgetElement.Attribute("SupportUrl").Value = _viewModel.SupportUrl.ToString();
            }

            if (_viewModel.LegalAnalyticsUrl != null && GadgetElement.Attribute("LegalAnalyticsUrl") != null)
            {
                GadgetElement.Attribute("LegalAnalyticsUrl").Value = _viewModel.LegalAnalyticsUrl.ToString();
            }

            // Hands the edited gadget element back to the view model.
            _viewModel.GadgetDUIXml = GadgetElement;

            // Pane visibility is read from the view model only after the page has supplied its
            // URLs.
            TocExpander.ViewModel.ExpanderVisibility = _viewModel.TocVisibility;
            SupportingExpander.ViewModel.ExpanderVisibility = _viewModel.SupportVisibility;
            legalAnalyticsExpander.ViewModel.ExpanderVisibility = _viewModel.LegalAnalyticsVisibility;
            ContentText = _viewModel.Title;
        }

        #endregion
        
        #region on expand callbacks
        /// <summary>
        /// Update the Toc height value
        /// </summary>
        private void UpdateTocHeight()
        {
            // Expanding calls SetExpanderState on the other two panes, then sizes this row to a
            // third of the gadget height: with ActualHeight 900 the row is 300, and if TocHeight
            // were 30 the expander would get 270. The URL is assigned after the size is set.
            if (TocExpander.ViewModel.IsExpanded == true)
            {
                _viewModel.TocSeparatorVisibility = Visibility.Visible;
                SupportingExpander.ViewModel.SetExpanderState();
                legalAnalyticsExpander.ViewModel.SetExpanderState();
                tocExpanderRow.Height = GetGridLength(ActualHeight / 3);
                TocExpander.ViewModel.ExpanderHeight = tocExpanderRow.Height.Value - _viewModel.TocHeight;
                TocExpander.ViewModel.BrowseUrl = _viewModel.TocUrl;
            }
            else
            {
                // Collapsing shrinks the row back to TocHeight, gives the expander that same
                // height and forces a layout pass.
                _viewModel.TocSeparatorVisibility = Visibility.Collapsed;
                tocExpanderRow.Height = GetGridLength(_viewModel.TocHeight);
                TocExpander.ViewModel.ExpanderHeight = _viewModel.TocHeight;
                TocExpander.UpdateLayout();
            }
        }

        /// <summary>
        /// Update the pane height value
        /// </summary>
        private void UpdateSupportHeight()
        {
            // Same scheme as UpdateTocHeight, using SupportHeight and SupportUrl.
            if (SupportingExpander.ViewModel.IsExpanded == true)
            {
                _viewModel.SupportSeparatorVisibility = Visibility.Visible;
                TocExpander.ViewModel.SetExpanderState();
                legalAnalyticsExpander.ViewModel.SetExpanderState();
                supportExpanderRow.Height = GetGridLength(ActualHeight / 3);
                SupportingExpander.ViewModel.ExpanderHeight = supportExpanderRow.Height.Value - _viewModel.SupportHeight;
                SupportingExpander.ViewModel.BrowseUrl = _viewModel.SupportUrl;
            }
            else
            {
                _viewModel.SupportSeparatorVisibility = Visibility.Collapsed;
                supportExpanderRow.Height = GetGridLength(_viewModel.SupportHeight);
                SupportingExpander.ViewModel.ExpanderHeight = _viewModel.SupportHeight;
                SupportingExpander.UpdateLayout();
            }
        }

        /// <summary>
        /// Legal analytics counterpart of UpdateTocHeight: a third of ActualHeight when expanded,
        /// LegalAnalyticsHeight when collapsed.
        /// </summary>
        private void UpdateLegalAnalyticsHeight()
        {
            if (legalAnalyticsExpander.ViewModel.IsExpanded == true)
            {
                _viewModel.LegalAnalyticsSeparatorVisibility = Visibility.Visible;
                TocExpander.ViewModel.SetExpanderState();
                SupportingExpander.ViewModel.SetExpanderState();
                legalAnalyticsExpanderRow.Height = GetGridLength(ActualHeight / 3);
                legalAnalyticsExpander.ViewModel.ExpanderHeight = legalAnalyticsExpanderRow.Height.Value - _viewModel.LegalAnalyticsHeight;
                legalAnalyticsExpander.ViewModel.BrowseUrl = _viewModel.LegalAnalyticsUrl;
            }
            else
            {
                _viewModel.LegalAnalyticsSeparatorVisibility = Visibility.Collapsed;
                legalAnalyticsExpanderRow.Height = GetGridLength(_viewModel.LegalAnalyticsHeight);
                legalAnalyticsExpander.ViewModel.ExpanderHeight = _viewModel.LegalAnalyticsHeight;
                legalAnalyticsExpander.UpdateLayout();
            }
        }

        #endregion

        #region progress bar related functions

        /// <summary>
        /// Add the progress control to content area
        /// </summary>
        private void AddProgressControl()
        {
            try
            {
                // The wait control is added only while ContentGrid is a child of DocumentGrid;
                // ContentGrid is hidden rather than removed, so it keeps its layout space.
                if (DocumentGrid.Children.Contains(ContentGrid))
                {
                    _waitControl = new WaitControl();
                    _waitControl.InitializeControl();
                    ContentGrid.Visibility = Visibility.Hidden;
                    DocumentGrid.Children.Add(_waitControl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Remove the progress control
        /// </summary>
        private void RemoveProgressControl()
        {
            try
            {
                // Runs only while the wait control is a child of DocumentGrid; it then shows
                // ContentGrid again and releases the control.
                if (DocumentGrid.Children.Contains(_waitControl))
                {
                    DocumentGrid.Children.Remove(_waitControl);
                    ContentGrid.Visibility = Visibility.Visible;
                    _waitControl.Cleanup();
                    _waitControl = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region XML Document Parsing Function
        #region TOC
        /// <summary>
        /// After a splitter drag the row keeps the height the user chose, and the expander height
        /// is recomputed as that row height minus TocHeight, the same formula used on expand.
        /// </summary>
        private void tocGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            TocExpander.ViewModel.ExpanderHeight = tocExpanderRow.Height.Value - _viewModel.TocHeight;
        }
        private void supportGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SupportingExpander.ViewModel.ExpanderHeight = supportExpanderRow.Height.Value - _viewModel.SupportHeight;
        }
        private void legalAnalyticsGridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            legalAnalyticsExpander.ViewModel.ExpanderHeight = legalAnalyticsExpanderRow.Height.Value - _viewModel.LegalAnalyticsHeight;
        }
        #endregion

        #region Browser Functions
        /// <summary>
        /// Method used to invoke the Web Api to fetch the data
        /// </summary>
        private void AssignBrowserData()
        {
            try
            {
                // Headers come from tokens parsed out of the remember cookie for the configured
                // CookieDomainUrl; indices 0, 1, 2 and 4 are sent and index 3 is not, so fewer
                // than five tokens raise an exception that is logged and stops navigation.
                string req = string.Empty;
                string app = string.Empty;
                string session = string.Empty;
                string lmoVersion = string.Empty;

                // Get the cookie credentials
                string[] cookieTokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));

                // When DocumentUrl contains LPA/ in any letter case, one fixed value in the first
                // token is swapped for another before it is sent.
                if (!string.IsNullOrWhiteSpace(_viewModel.DocumentUrl) && System.Text.RegularExpressions.Regex.IsMatch(_viewModel.DocumentUrl, "LPA/", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    cookieTokens[0] = cookieTokens[0].Replace("1000516", "1000522");
                }

                req = "X-LN-Request: " + cookieTokens[0];
                app = "X-LN-Application: " + cookieTokens[1];
                session = "X-LN-Session: " + cookieTokens[2];
                lmoVersion = "LmoVersion: " + cookieTokens[4];

                // Header lines are joined with CRLF, with the content type first and no line break
                // after the last one.
                string headers = "Content-Type: application/x-www-form-urlencoded\r\n" + req + "\r\n" + app + "\r\n" + session + "\r\n" + lmoVersion;
                // new Uri throws for an empty or relative DocumentUrl; the catch below logs it and
                // no page loads.
                Browser.InvokeBrowser(new Uri(_viewModel.DocumentUrl), headers);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region utility methods
        /// <summary>
        /// Return the Grid length object with the provided length
        /// </summary>
        /// <param name="rowHeight">the length to get gridlength for</param>
        /// <returns></returns>
        private static GridLength GetGridLength(double rowHeight)
        {
            // A plain number string converts to a fixed-pixel GridLength, e.g. 300 gives 300
            // pixels rather than Auto or star.
            GridLengthConverter gridLengthConvertor = new GridLengthConverter();
            return (GridLength)gridLengthConvertor.ConvertFromString(rowHeight.ToString());
        }
        #endregion

        /// <summary>
        /// Update the gadget content to meet the zoom value specified
        /// </summary>
        /// <param name="sender"></param>
        private void UpdateZoomValue(object sender)
        {
            try
            {
                // ZoomValue is divided by LmoConstant.ValueHundred and applied as a uniform layout
                // scale to ContentGrid.
                double zoomValue = Browser.GadgetContainer.Notifier.ZoomValue;
                zoomValue = zoomValue / LmoConstant.ValueHundred;
                ContentGrid.LayoutTransform = new ScaleTransform(zoomValue, zoomValue);
                // Scales below 1 are rounded to the nearest whole number with banker's rounding,
                // so 0.5 gives 0 and 0.75 gives 1; scales of 1 or more are multiplied by
                // LmoConstant.Two before rounding. Only results 0 through 4 reach ChangeTextSize,
                // and any other result leaves the browser text size unchanged.
                int size = zoomValue < 1 ? Convert.ToInt32(zoomValue) : Convert.ToInt32(zoomValue * LmoConstant.Two);
                if (size >= 0 && size <= 4)
                {
                    Browser.BrowserControl.ChangeTextSize(size);
                }

                // Each pane's state is refreshed after the rescale.
                TocExpander.ViewModel.SetExpanderState();
                SupportingExpander.ViewModel.SetExpanderState();
                legalAnalyticsExpander.ViewModel.SetExpanderState();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
    }
}
