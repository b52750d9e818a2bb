/*
 * Provides the back, forward, refresh, stop and print bar that sits on a BrowserGadget's
 * WebBrowser. The bar keeps its Back and Forward buttons in step with the browser's history
 * through the CanGoBackChanged and CanGoForwardChanged events. The two-argument constructor
 * subscribes those handlers and then calls InitNavigationBar. InitNavigationBar reads the
 * container's page document to decide whether the bar is shown at all. UnloadNavigationBar removes
 * the subscriptions and drops the gadget reference. Back and Forward clicks take a custom-search
 * path for Bing or Google pages, and otherwise move the plain browser and keep the gadget's
 * history counter in step. Every handler logs its exceptions instead of rethrowing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Preferences;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.ExceptionHandler;
using System.Diagnostics;


namespace Telbeno.Lmo.Gadgets
{
    public partial class NavigationBar : UserControl
    {
        /// <summary>
        /// Nullable identifier exposed for callers; the bar itself never reads it.
        /// </summary>
        public Guid? PinId { get; set; }
        /// <summary>
        /// Set from the constructor argument; when false in the execute-and-validate console,
        /// InitNavigationBar switches to the validation layout.
        /// </summary>
        bool m_ShowNavigationBar = false;
        private string m_SectionId = string.Empty;
        private string m_PageId = string.Empty;
        private string m_Title = string.Empty;
        /// <summary>
        /// Starts as Unknown, which the back-button update maps to a disabled button.
        /// </summary>
        ButtonState m_BackButtonState = ButtonState.Unknown;
        ButtonState m_ForwardButtonState;
        /// <summary>
        /// The gadget whose browser this bar drives; set by the two-argument constructor and
        /// cleared by UnloadNavigationBar.
        /// </summary>
        BrowserGadget m_BrowserGadget = null;

        #region Events

        public bool Visible
        {
            get { return m_ShowNavigationBar; }
        }
        #region PracAdvValidation

        /// <summary>
        /// Write-only property whose setter discards the value.
        /// </summary>
        public string NotePreview
        {
            set
            {
            }
        }

        private void NavigationBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        #endregion
        #endregion

        /// <summary>
        /// Shared with the owning gadget; the history event handlers and all button handlers act on
        /// this instance.
        /// </summary>
        public System.Windows.Forms.WebBrowser Browser { get; set; }

        #region Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public NavigationBar()
        {
            try
            {
                InitializeComponent();
                InitNavigationBar();
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handlers are attached before InitializeComponent, so a history event raised during
        /// initialization finds the buttons not yet created; such an exception would be logged by
        /// that handler. The third argument is not read.
        /// </summary>
        public NavigationBar(BrowserGadget browseGadget, bool navigationBarVisible, bool showResearchBrowserIconOnly = false)
        {
            try
            {

                m_BrowserGadget = browseGadget;
                this.Browser = browseGadget.Browser;
                Browser.CanGoBackChanged += new EventHandler(Browser_CanGoBackChanged);
                Browser.CanGoForwardChanged += new EventHandler(Browser_CanGoForwardChanged);
                m_ShowNavigationBar = navigationBarVisible;
                InitializeComponent();
                InitNavigationBar();

            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Initialize navigation bar gadget
        /// </summary>
        public void InitNavigationBar()
        {
            try
            {
                btnForward.IsEnabled = false;
                btnBack.IsEnabled = false;

                // The top border is drawn only when the gadget asks for it and its parent is not a
                // LinksGadget.
                if (m_BrowserGadget.ShowNavigatorBorder == true && !(m_BrowserGadget.GadgetParent is LinksGadget))
                {
                    this.BorderThickness = new Thickness(0, 1, 0, 0);
                }

                //validation data in execute and validate daialog box...

                if ((m_BrowserGadget.GadgetContainer.ViewerType == ApplicationType.ExecuteAndValidateConsole) && (!m_ShowNavigationBar))
                {
                    SetValidationTabNavigationBar();
                }

                XDocument doc = m_BrowserGadget.GadgetContainer.Document;
                XElement currentSection = ((BaseGadget)m_BrowserGadget.GadgetParent).GadgetElement;

                m_PageId = doc.Element("Page").Attribute("Id").Value;
                m_SectionId = currentSection.Attribute("Id").Value;

                if (m_PageId == "case_tablecase" || m_PageId == "case_multiple")
                {
                    Visibility = Visibility.Collapsed;
                }

                // Walks Page/Section/Link/Section by the first matching element at each level; a
                // missing level throws, and the catch below logs it and skips the remaining steps,
                // including the IsVisibleChanged subscription.
                m_Title = doc.Element("Page").Element("Section").Element("Link").Element("Section").Attribute("Id").Value;
                if (m_Title == "1230" && m_SectionId != "12602")
                {
                    Visibility = Visibility.Collapsed;
                }

                IsVisibleChanged += new DependencyPropertyChangedEventHandler(NavigationBar_IsVisibleChanged);
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Unload navigation bar gadget
        /// </summary>
        public void UnloadNavigationBar()
        {
            try
            {
                if (m_BrowserGadget.Browser != null)
                {
                    m_BrowserGadget.Browser.CanGoBackChanged -= new EventHandler(Browser_CanGoBackChanged);
                    m_BrowserGadget.Browser.CanGoForwardChanged -= new EventHandler(Browser_CanGoForwardChanged);
                    m_BrowserGadget = null;
                }
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Enabling the buttons for forward and backward operations on Validation tab.
        /// </summary>
        private void SetValidationTabNavigationBar()
        {
            try
            {
                navigationBarStackPanel.Visibility = Visibility.Collapsed;

                if ((m_BrowserGadget.GadgetContainer.Document.Element("Page").Attribute("Id").Value.Contains("CitedCases")))
                {
                    Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        private void SetTabNavigationBar()
        {

            try
            {
                navigationBarStackPanel.Visibility = Visibility.Collapsed;

                if (!string.IsNullOrEmpty(m_BrowserGadget.BrowserGadgetArgs.OpenFromDocument))
                {
                    if (m_BrowserGadget.BrowserGadgetArgs.AppType == OfficeAppType.Excel)
                    {
                        openedFromStackPanel.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (!m_BrowserGadget.BrowserGadgetArgs.OpenFromDocument.Equals("Null"))
                        {
                            openedFromStackPanel.Visibility = Visibility.Visible;
                            captionLabel.Visibility = Visibility.Visible;
                            documentCaptionLabel.Text = m_BrowserGadget.BrowserGadgetArgs.OpenFromDocument;
                            documentCaptionLabel.ToolTip = m_BrowserGadget.BrowserGadgetArgs.OpenedFromOperation;
                            documentCaptionLabel.Visibility = Visibility.Visible;
                            if (m_BrowserGadget.BrowserGadgetArgs.AppType == OfficeAppType.Outlook)
                            {
                                String iconPath = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/OutlookIcon.jpg";
                                wordIconImage.Source = new ImageSourceConverter().ConvertFromString(iconPath) as ImageSource;
                            }
                            wordIconImage.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Update forward button state
        /// </summary>
        private void UpdateForwardButtonState()
        {
            try
            {
                switch (m_ForwardButtonState)
                {
                    case ButtonState.Active:
                        btnForward.IsEnabled = true;
                        break;

                    case ButtonState.Inactive:
                        break;

                    case ButtonState.Unknown:
                        btnForward.IsEnabled = false;
                        break;

                    default:
                        break;
                }
                btnForward.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles a change of the browser's ability to navigate forward.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The data for the event.</param>
        private void Browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Browser.CanGoForward)
                {
                    m_ForwardButtonState = ButtonState.Active;
                }
                else
                {
                    m_ForwardButtonState = ButtonState.Unknown;
                }
                this.UpdateForwardButtonState();
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Update Back button state
        /// </summary>
        private void UpdateBackButtonState()
        {
            try
            {
                switch (m_BackButtonState)
                {
                    case ButtonState.Active:
                        btnBack.IsEnabled = true;
                        break;
                    case ButtonState.Unknown:
                        btnBack.IsEnabled = false;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Handles a change of the browser's ability to navigate back.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The data for the event.</param>
        private void Browser_CanGoBackChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.Browser.CanGoBack)
                {
                    m_BackButtonState = ButtonState.Active;
                }
                else
                {
                    m_BackButtonState = ButtonState.Unknown;
                }
                this.UpdateBackButtonState();
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }        
        #endregion
        #region ButtonEvents

        /// <summary>
        /// UpdateEvents(true) runs before any navigation. A Bing or Google custom search page
        /// handles its own history. Otherwise the gadget's history counter drops by one first. If
        /// it lands on 1 in a Bing tab, for example going from 2 to 1, the Bing custom page is
        /// restored instead of calling GoBack. Otherwise the browser goes back and
        /// ChangeJurisdiction(true) runs after it.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.m_BrowserGadget.UpdateEvents(true);
                if (m_BrowserGadget.IsCustomSearchPageForBing)
                {
                    m_BrowserGadget.CustomSearchPageGoBack("Bing", false, false);
                }
                else if (m_BrowserGadget.IsCustomSearchPageForGoogle)
                {
                    m_BrowserGadget.CustomSearchPageGoBack("Google", false, false);
                }
                else
                {
                    m_BrowserGadget.m_customSearchPageHistoryCount -= 1;
                    if (m_BrowserGadget.m_customSearchPageHistoryCount == 1 && m_BrowserGadget.m_isBingTab)
                    {
                        m_BrowserGadget.CustomSearchPageGoBack("Bing", true, false);
                    }
                    else
                    {
                        this.Browser.GoBack();
                        m_BrowserGadget.ChangeJurisdiction(true);
                    }

                }
            }

            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Custom search pages move forward by their own logic and leave the counter alone. A plain
        /// forward raises the counter by one after GoForward, matching the decrement in
        /// btnBack_Click.
        /// </summary>
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                this.m_BrowserGadget.UpdateEvents(false);
                if (m_BrowserGadget.IsCustomSearchPageForBing)
                {
                    m_BrowserGadget.CustomSearchPageGoForward("Bing", false);
                }
                else if (m_BrowserGadget.IsCustomSearchPageForGoogle)
                {
                    m_BrowserGadget.CustomSearchPageGoForward("Google", false);
                }
                else
                {
                    this.Browser.GoForward();
                    m_BrowserGadget.m_customSearchPageHistoryCount += 1;
                    m_BrowserGadget.ChangeJurisdiction(false);
                }

            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reloads the current address with fresh session headers instead of calling Refresh. Null
        /// post data keeps it a GET. The token array here comes from GetTokens and its index 4 is
        /// sent as LmoVersion. The token lookup sits outside the try, so only failures from
        /// Navigate are logged here.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            string LR = string.Empty;
            string LA = string.Empty;
            string LP = string.Empty;
            string LM = string.Empty;
            byte[] data = null;

            string[] acceptHeader = CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(Helper.CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
            LR = "X-LN-Request: " + acceptHeader[0];
            LA = "X-LN-Application: " + acceptHeader[1];
            LP = "X-LN-Session: " + acceptHeader[2];
            LM = "LmoVersion: " + acceptHeader[4];

            // Header lines are joined with CRLF in the order Content-Type, Request, Application,
            // Session, LmoVersion.
            string header = "Content-Type: application/x-www-form-urlencoded\r\n" + LR + "\r\n" + LA + "\r\n" + LP + "\r\n" + LM;

            AddInTrace.WriteInfo("Adding headers ", TraceLevel.Verbose);

            try
            {
                Browser.Navigate(this.Browser.Url.AbsoluteUri, "_self", data, header);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Stops the gadget's current load and then resets its user-cancelled flag to false.
        /// </summary>
        private void btnError_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_BrowserGadget.StopNavigation();
                m_BrowserGadget.UserCancelledBrowsing = false;
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The print dialog opens only when the preferences check returns true.
        /// </summary>
        private void ImageButton_ImageButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    this.Browser.ShowPrintDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.AddInTrace.WriteException(ex);
            }
            
        }
        #endregion
    }
}
