/*
 * A gadget that shows a browser inside WorkFolderGrid, covered by a wait control while its page
 * loads. Load registers the gadget with the shared progress manager and puts the wait control over
 * the hidden browser. It then builds authentication headers from the remembered cookie's tokens
 * and navigates to the gadget's Url attribute. When the document completes, or navigation setup
 * fails, UpdateProgressBar unregisters the gadget and removes the wait control. Zoom notifications
 * from the container rescale the grid and, where the derived factor allows, the browser's text
 * size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Common.LmoConstants;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Preferences;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for WorkFoldersGadget.xaml
    /// </summary>
    public partial class WorkFoldersGadget: BaseGadget
    {
        #region Fields
        private WaitControl _waitControl;
        /// <summary>
        /// The same singleton is assigned again in the full constructor, so both constructors use
        /// one shared manager.
        /// </summary>
        private ProgressIndicatorManager _progressMan = ProgressIndicatorManager.Instance;
        #endregion
        
        #region Constructors
        public WorkFoldersGadget()
        {
            InitializeComponent();
        }

        public WorkFoldersGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            _progressMan = ProgressIndicatorManager.Instance;

            try
            {
                InitializeComponent();
                Browser.GadgetContainer = gadgetContainer;
                Browser.GadgetPage = gadgetPage;
                // Zoom changes from the container's notifier reach UpdateZoomValue for as long as
                // this gadget exists.
                Browser.GadgetContainer.Notifier.OnZoomChangeEventHandler += UpdateZoomValue;
            }
            catch (Exception excp)
            {
                Logger.AddInTrace.WriteException(excp);
            }
        }
        #endregion

        #region Load instance

        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                base.Load(gadgetNode, parameters);

                // Registration here is matched by the Unregister call in UpdateProgressBar.
                _progressMan.Register(this);

                // The wait control goes in before navigation starts, so the browser is hidden from
                // the first request.
                AddProgressControl();

                Browser.InitializeBrowserControl(GadgetPage);

                AssignBrowserData();

                Browser.OnDocumentCompletedEventHandler += UpdateProgressBar;
            }
            catch (Exception excp)
            {
                Logger.AddInTrace.WriteException(excp);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Acts only when the browser is a child of the grid. It hides the browser and adds the
        /// wait control to the same grid in its place.
        /// </summary>
        private void AddProgressControl()
        {
            try
            {
                if (WorkFolderGrid.Children.Contains(Browser))
                {
                    _waitControl = new WaitControl();
                    _waitControl.InitializeControl();
                    Browser.Visibility = System.Windows.Visibility.Hidden;
                    WorkFolderGrid.Children.Add(_waitControl);
                }
            }
            catch(Exception excp)
            {
                Logger.AddInTrace.WriteException(excp);
            }
        }

        /// <summary>
        /// Contains returns false once _waitControl is null, so repeated calls after the first do
        /// nothing.
        /// </summary>
        private void RemoveProgressControl()
        {
            try
            {
                if (WorkFolderGrid.Children.Contains(_waitControl))
                {
                    WorkFolderGrid.Children.Remove(_waitControl);
                    Browser.Visibility = System.Windows.Visibility.Visible;
                    _waitControl.Cleanup();
                    _waitControl = null;
                }
            }
            catch (Exception excp)
            {
                Logger.AddInTrace.WriteException(excp);
            }
        }

        /// <summary>
        /// An absent Url attribute gives an empty string, and new Uri on it throws. That is caught
        /// below and ends the wait at once.
        /// </summary>
        private void AssignBrowserData()
        {
            try
            {
                string url = GadgetElement.Attribute("Url") != null ? GadgetElement.Attribute("Url").Value : String.Empty;
                string reqData = String.Empty;
                string appData = String.Empty;
                string sessionData = String.Empty;
                string lmoVersion = String.Empty;
                string acceptHeader = String.Empty;

                // Indexes 0, 1, 2 and 4 are read and index 3 is skipped. Fewer than five tokens
                // throws IndexOutOfRange, which the catch handles.
                string[] tokens = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
                reqData = "X-LN-Request: " + tokens[0];
                appData = "X-LN-Application: " + tokens[1];
                sessionData = "X-LN-Session: " + tokens[2];
                lmoVersion = "LmoVersion: " + tokens[4];
                acceptHeader = "Accept: application/atom+xml";
                // Headers are joined with CRLF and Accept comes first, e.g. "Accept:
                // application/atom+xml\r\nX-LN-Request: …\r\n…\r\nLmoVersion: …".
                string headers = acceptHeader + "\r\n" + reqData + "\r\n" + appData + "\r\n" + sessionData + "\r\n" + lmoVersion;
                Browser.InvokeBrowser(new Uri(url), headers);
            }
            catch(Exception excp)
            {
                Logger.AddInTrace.WriteException(excp);
                // nothing is navigated to: no page will finish loading to end the wait
                UpdateProgressBar();
            }
        }

        /// <summary>
        /// Called when a document completes and from the error path. It releases the progress
        /// registration and reveals the browser.
        /// </summary>
        private void UpdateProgressBar()
        {
            _progressMan.Unregister(this);
            RemoveProgressControl();
        }

        /// <summary>
        /// The notifier's zoom is divided by ValueHundred to give a scale ratio, which drives both
        /// the layout transform and the text size.
        /// </summary>
        private void UpdateZoomValue(object sender)
        {
            double val = Browser.GadgetContainer.Notifier.ZoomValue;
            val /= LmoConstant.ValueHundred;
            WorkFolderGrid.LayoutTransform = new ScaleTransform(val, val);

            // Convert.ToInt32 rounds halves to even, so a ratio of 0.5 gives 0 and 0.7 gives 1.
            // Ratios of 1 and above are multiplied by Two before rounding.
            int factor = val < 1 ? Convert.ToInt32(val) : Convert.ToInt32(val * LmoConstant.Two);
            
            // A factor outside 0–4 leaves the text size as it is, although the layout scale still
            // applies.
            if (factor >= 0 && factor <= 4)
            {
                Browser.BrowserControl.ChangeTextSize(factor);
            }
        }

        #endregion
    }
}
