/*
 * Drives a side pane that shows search results and other content as tabs of PageControl pages,
 * together with a search box whose source menu is built from configuration. The host calls Init
 * once to hand over an IRightPaneNotifier; its events (search, entity, cited cases, precedents,
 * documents, links) each fetch a page configuration, usually through Notifier.ReadConfigNodes, and
 * pass its first element to AddPage, which builds a PageControl, records it in Pages and prunes
 * pages that have no gadget name. Tab closing, close-all and the validation tab keep Pages and
 * ValidationTab in step with MainTabControl. The source menu, SetSearchOption and SetSearchDetail
 * share the selected-source fields, which the Enter key and the search button send to
 * Notifier.ExecuteSearch, while theme and zoom are applied to the control's resources and layout.
 */
using System;
using System.Net;
using System.Text;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Windows.Media;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Script.Serialization;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;
using Telbeno.Lmo.ExceptionHandler;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Common.LmoConstants;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.LMO.Manager.Client;
using Telbeno.Lmo.Preferences;

namespace Telbeno.Lmo.Gadgets
{
    using Preferences = Telbeno.Lmo.Helper.Preferences;

    public partial class PageContainer : UserControl
    {
        /// <summary>
        /// Assigned by Init. Nearly every handler below dereferences it, including the context menu
        /// opening and the search box handlers, so Init has to run before the user can interact
        /// with the control or the notifier raises events.
        /// </summary>
        public IRightPaneNotifier Notifier { get; set; }
        /// <summary>
        /// Parameters of the most recent AddPage call. pgControl_GadgetsLoaded dispatches
        /// InvokeGadget with this field rather than with the page's own arguments, so a page whose
        /// gadgets finish loading after a later AddPage receives that later call's parameters.
        /// </summary>
        private object m_parameters;
        /// <summary>
        /// Theme last applied. LoadTheme() reloads resources only when the detected theme differs
        /// from this value; the fallback branch of LoadTheme(Theme) also writes the theme it chose
        /// back here.
        /// </summary>
        private Theme m_CurrentTheme;
        /// <summary>
        /// Version string filled by GadgetHelper.GetOfficeTheme through its ref parameter.
        /// LoadTheme(Theme) reads it only when the theme code matches none of the named cases,
        /// choosing silver for "14.0" and blue for any other value, including null.
        /// </summary>
        private string m_OfficeVersion;
        /// <summary>
        /// Static backing field, so one dictionary is shared by every PageContainer instance; any
        /// instance loading a theme clears it for all of them.
        /// </summary>
        private static ResourceDictionary _appResources;
        /// <summary>
        /// Display text of the selected search source. It feeds the source label and the watermark
        /// text, and it is the functionality name logged when a search runs after the user changed
        /// the source.
        /// </summary>
        private string m_selectedItemText;
        /// <summary>
        /// Relative pack path of the icon for the selected source. Callers set it before
        /// SetSearchDetail or SetImageSource, which read it to build the icon shown next to the
        /// search box.
        /// </summary>
        private string m_selectedItemImage;
        /// <summary>
        /// Tag of the selected source, passed to Notifier.ExecuteSearch as the page to search. The
        /// initial value is the same tag that OpenRHP and the All Sources menu entry assign, so a
        /// search before any selection goes to all sources.
        /// </summary>
        private string m_selectedItemTag = "2-searchall";
        /// <summary>
        /// Text of the most recent search; refreshed from txtsearch on each search and whenever a
        /// source is selected.
        /// </summary>
        private string m_searchText = string.Empty;
        /// <summary>
        /// Tool tip opened by the keyboard focus handlers at the end of the class. Both the search
        /// image and the clear button share this one field, so each LostKeyboardFocus handler
        /// closes whichever tip the last GotKeyboardFocus handler opened.
        /// </summary>
        private ToolTip _toolTip;
        /// <summary>
        /// True until the first search or source selection. While it is true, SetSearchOption logs
        /// only the IconSelection event for a chosen source and skips the second SearchTextbyIcon
        /// event.
        /// </summary>
        private bool m_firstTag = true;
        /// <summary>
        /// True until SetSearchDetail or MenuSearch_Click runs. A search made while it is true is
        /// logged as a plain Search; afterwards it is logged under the selected source's text.
        /// </summary>
        private bool m_defaultSearch = true;

        /// <summary>
        /// Created lazily on first access. Because the field is static, LoadTheme on any instance
        /// clears and refills the same dictionary, so all instances end up sharing the theme loaded
        /// last.
        /// </summary>
        public static ResourceDictionary AppResources
        {
            get
            {
                if (_appResources == null)
                {
                    _appResources = new ResourceDictionary();
                }
                return _appResources;
            }
        }

        /// <summary>
        /// Configuration document read by the most recent handler. Each Updater handler overwrites
        /// it before calling AddPage, so it only ever reflects the last page request, and
        /// PickNewPageConfigElement replaces it with a document built around the chosen page node.
        /// </summary>
        public XDocument Document { get; set; }
        /// <summary>
        /// The single cited-cases page. UpdaterOnShowCitedCases creates it once and then reuses it;
        /// closing its tab, undoing cited cases or closing all tabs sets it back to null, so the
        /// next request builds a new page.
        /// </summary>
        public PageControl ValidationTab { get; set; }
        /// <summary>
        /// Null until the first AddPage and set back to null when the last tab closes or all tabs
        /// are closed, so every reader must allow for null. AddPage may replace it with a new list
        /// holding only pages that have a gadget name.
        /// </summary>
        private List<PageControl> Pages { get; set; }

        /// <summary>
        /// Returns the live list object, not a copy, and returns null whenever no page has been
        /// added since the last reset.
        /// </summary>
        public List<PageControl> GetAllPages
        {
            get { return Pages; }
        }

        /// <summary>
        /// Copied onto the event arguments of searches and pane openings so the pages built from
        /// them know which host application they serve.
        /// </summary>
        public ApplicationType ViewerType { get; set; }

        public bool IsGoogleSearched { get; set; }

        #region Constructors

        public PageContainer()
        {
            try
            {
                InitializeComponent();
                Loaded += PageContainerLoaded;
                // Exactly one of txtLmo, txtDraft and txtCA ends up visible. AUSTRALIA and
                // SOUTHAFRICA show txtDraft with the non-US content blocks, USA shows txtLmo with
                // the US blocks, and every other adaptation shows txtCA with the non-US blocks.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.AUSTRALIA || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.SOUTHAFRICA)
                {
                    txtLmo.Visibility = Visibility.Collapsed;
                    txtDraft.Visibility = Visibility.Visible;
                    txtCA.Visibility = Visibility.Collapsed;
                    contentOneNonUS.Visibility = contentTwoNonUS.Visibility = Visibility.Visible;
                    contentOneUS.Visibility = contentTwoUS.Visibility = Visibility.Collapsed;
                }
                else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.USA)
                {
                    txtLmo.Visibility = Visibility.Visible;
                    txtDraft.Visibility = Visibility.Collapsed;
                    txtCA.Visibility = Visibility.Collapsed;
                    contentOneNonUS.Visibility = contentTwoNonUS.Visibility = Visibility.Collapsed;
                    contentOneUS.Visibility = contentTwoUS.Visibility = Visibility.Visible;
                }
                else
                {
                    txtLmo.Visibility = Visibility.Collapsed;
                    txtDraft.Visibility = Visibility.Collapsed;
                    txtCA.Visibility = Visibility.Visible;
                    contentOneNonUS.Visibility = contentTwoNonUS.Visibility = Visibility.Visible;
                    contentOneUS.Visibility = contentTwoUS.Visibility = Visibility.Collapsed;
                }
                // Runs after InitializeComponent because it attaches the menu to searchbtn. An
                // exception anywhere in the constructor is only logged, so the control can appear
                // with the default visibility and no source menu.
                GetSearchOptions();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Builds the search button's drop-down from the search-option elements of the
        /// configuration file. Each option becomes a menu item with its Page as Tag and its Header
        /// as text; its sub-options follow it as separate items in the same flat menu, not as a
        /// submenu. Every item's click goes to menuItem_Click, and the menu is attached to
        /// searchbtn only after every option was read.
        /// </summary>
        private void GetSearchOptions()
        {
            try
            {
                XDocument ContainerDocument = TelbenoVcmConfiguration.Current.LoadConfigFile();
                // The existence test looks for a search-options element, but the items are
                // gathered from search-option elements anywhere in the document, not only inside
                // that element.
                if ((from x in ContainerDocument.Descendants("search-options")
                     select x).FirstOrDefault() != null)
                {
                    ContextMenu mnucontextmenu = new ContextMenu();
                    List<XElement> nodes = new List<XElement>(ContainerDocument.Descendants(XName.Get("search-option")));
                    // Position of the current top-level option, starting at 1; it decides the
                    // margin of each option and where the separator goes.
                    int searchCount = 0;
                    foreach (XElement node in nodes)
                    {
                        MenuItem submenu1 = new MenuItem();
                        searchCount = searchCount + 1;
                        // Page, Header and icon attributes are required on every option and
                        // sub-option, while tooltip may be absent. A missing required attribute
                        // throws, the catch below only logs it, and because the menu is assigned
                        // at the end, the button is then left with no menu at all.
                        submenu1.Tag = node.Attribute("Page").Value;
                        submenu1.Header = node.Attribute("Header").Value;
                        if(node.Attribute("tooltip")!=null)
                        {
                            submenu1.ToolTip = node.Attribute("tooltip").Value;
                        }
                        if (!string.IsNullOrEmpty(node.Attribute("icon").Value))
                        {
                            // A non-empty icon must be an absolute URI; the image is fixed at 16
                            // by 16 pixels. An empty icon attribute just leaves the item without
                            // an icon.
                            submenu1.Icon = new Image { Source = new BitmapImage(new Uri(node.Attribute("icon").Value, UriKind.Absolute)), Height = 16, Width =16 };
                        }
                        submenu1.Click += new RoutedEventHandler(menuItem_Click);
                        mnucontextmenu.Items.Add(submenu1);

                        if (node.HasElements)
                        {
                            // Descendants finds sub-options at any depth below the option, and
                            // they are all added flat, right after their parent, in document
                            // order.
                            List<XElement> subnodes = new List<XElement>(node.Descendants(XName.Get("search-sub-option")));
                            foreach (XElement subnode in subnodes)
                            {
                                MenuItem submenu2 = new MenuItem();
                                submenu2.Tag = subnode.Attribute("Page").Value;
                                // The header is a horizontal panel holding an optional icon and a
                                // text block. Its Tag keeps the raw header text, which
                                // ctxMenu_ContextMenuOpening checks for "Forms", while
                                // menuItem_Click reads the text block instead.
                                StackPanel subheader = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                                subheader.Tag = subnode.Attribute("Header").Value;
                                if (subnode.Attribute("tooltip") != null)
                                {
                                    submenu2.ToolTip = subnode.Attribute("tooltip").Value;
                                }

                                if (!string.IsNullOrEmpty(subnode.Attribute("icon").Value))
                                {
                                    subheader.Children.Add(new Image { Source = new BitmapImage(new Uri(subnode.Attribute("icon").Value, UriKind.Absolute)), Height = 16, Width = 16 });
                                }
                                subheader.Children.Add(new TextBlock { Text = subnode.Attribute("Header").Value, Margin = new System.Windows.Thickness(5, 0, 0, 0) });
                                submenu2.Header = subheader;
                                // For screen readers the automation id is the item's Page tag and
                                // the name is its tool tip, which stays null when the sub-option
                                // has no tooltip attribute.
                                submenu2.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, submenu2.Tag);
                                submenu2.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, submenu2.ToolTip);
                                submenu2.SetValue(System.Windows.Automation.AutomationProperties.IsRequiredForFormProperty, true);
                                submenu2.Click += new RoutedEventHandler(menuItem_Click);
                                mnucontextmenu.Items.Add(submenu2);
                            }
                        }
                        // The first option keeps a zero margin and is followed by a disabled
                        // separator item; the second is pulled up by 5 pixels; later ones get zero
                        // margins. The separator is added after the first option's sub-options,
                        // because they were added before this check. Example: options A (with
                        // sub-options a1, a2), B, C give the menu A, a1, a2, separator, B with a
                        // top margin of -5, then C.
                        if (searchCount == 1)
                        {
                            submenu1.Margin = new System.Windows.Thickness(0);
                            MenuItem separator = new MenuItem();
                            Separator itemSeparator = new Separator();
                            separator.Header = itemSeparator;
                            separator.IsEnabled = false;
                            // The negative right margin of 60 pixels lets the separator reach
                            // further to the right than the item's normal width.
                            separator.Margin = new System.Windows.Thickness(0, 0, -60, 0);
                            mnucontextmenu.Items.Add(separator);
                        }
                        else if (searchCount == 2)
                        {
                            submenu1.Margin = new System.Windows.Thickness(0, -5, 0, 0);
                        }
                        else
                        {
                            submenu1.Margin = new System.Windows.Thickness(0);
                        }
                    }
                    searchbtn.ContextMenu = mnucontextmenu;
                    // The handler runs on every opening, so entitlement and caller changes made
                    // since the last opening take effect without rebuilding the menu.
                    searchbtn.ContextMenu.Opened += new RoutedEventHandler(ctxMenu_ContextMenuOpening);
                    // Placement is set on Loaded, when the menu first appears, and it overrides
                    // the default placement under the mouse with a custom position relative to
                    // searchbtn.
                    mnucontextmenu.Loaded += (s, e) =>
                            {
                                var contextMenu = s as ContextMenu;
                                (s as ContextMenu).CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
                                    {
                                        // Puts the popup below the button with the two right edges
                                        // aligned. Example: a 30 pixel wide, 24 pixel high button
                                        // and a 200 pixel wide menu give the offset (30 - 200, 24)
                                        // = (-170, 24), so the menu extends to the left of the
                                        // button.
                                        return new[]
                                            {
                                                new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height),PopupPrimaryAxis.None)
                                            };
                                    };
                                contextMenu.PlacementTarget = searchbtn;
                                contextMenu.Placement = PlacementMode.Custom;

                            };

                }
            }
            catch (Exception ex)
            {

                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows or hides each menu item from the current user entitlements, and then from the
        /// notifier's caller type, each time the menu opens. The checks run in order and a later
        /// one overwrites what an earlier one set, so the last matching rule decides the item's
        /// visibility.
        /// </summary>
        private void ctxMenu_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
            try
            {
                ContextMenu ctx = sender as ContextMenu;
                if (ctx != null)
                {
                    foreach (MenuItem item in ctx.Items)
                    {
                        // Every item, including the separator, gets the system window brush as its
                        // background on each opening.
                        item.Background = System.Windows.SystemColors.WindowBrush;

                        if (item != null && item.Tag != null)
                        {
                            // Contains, not Equals, so any tag with this text inside it follows
                            // the MyComputer entitlement; the same applies to the work folders and
                            // practice advice checks further down.
                            if (item.Tag.ToString().Contains("2-my-computer", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.MyComputer ? Visibility.Visible : Visibility.Collapsed;
                            }
                            if (item.Tag.ToString().Contains("workfolders", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.WorkFolders ? Visibility.Visible : Visibility.Collapsed;
                            }
                            // Tags "3" and "4" are first hidden when the user is limited to
                            // LPAOnly, but the Cases and Bpm checks below run afterwards and
                            // overwrite that result. Example: LPAOnly and Cases both true leave
                            // the item tagged "3" visible.
                            if (item.Tag.ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase) || item.Tag.ToString().Equals("4", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.LPAOnly ? Visibility.Collapsed : Visibility.Visible;
                            }
                            if (item.Tag.ToString().Contains("2-telbeno-practice-advice", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.LPASearch ? Visibility.Visible : Visibility.Collapsed;
                            }
                            if (item.Tag.ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.Cases ? Visibility.Visible : Visibility.Collapsed;
                            }
                            if (item.Tag.ToString().Equals("4", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.Bpm ? Visibility.Visible : Visibility.Collapsed;
                            }
                            // Applies only to sub-options, whose header is the panel built in
                            // GetSearchOptions; an entry whose header text contains "Forms" needs
                            // both the LPASearch and the LPAForms entitlements.
                            if (item.Header != null && item.Header is StackPanel && ((StackPanel)item.Header).Tag.ToString().Contains("Forms", StringComparison.CurrentCultureIgnoreCase))
                            {
                                item.Visibility = Preferences.Current.TelbenoUserEntitlement.LPASearch && Preferences.Current.TelbenoUserEntitlement.LPAForms ? Visibility.Visible : Visibility.Collapsed;
                            }
                        }
                        // When the pane serves application settings, the Cases and BPM entries and
                        // every Forms entry are hidden whatever the entitlements say, because this
                        // block runs last.
                        if (Notifier.CallerType.Equals(PreferenceCallerType.AppSetting))
                        {
                            if (item.Tag != null && item.Header != null)
                            {
                                // The string check catches top-level Forms headers, which are
                                // plain strings; the panel check in the next branch catches Forms
                                // sub-options, whose header is a StackPanel.
                                if (item.Tag.ToString().Equals("3", StringComparison.CurrentCultureIgnoreCase) ||
                                    item.Tag.ToString().Equals("4", StringComparison.CurrentCultureIgnoreCase) ||
                                    item.Header.ToString().Equals("Forms", StringComparison.CurrentCultureIgnoreCase)
                                    )
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                                else if (item.Header is StackPanel && ((StackPanel)item.Header).Tag.ToString().Equals("Forms", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                            }


                        }


                    }

                }
            }
            catch (Exception ex)
            {

                AddInTrace.WriteException(ex);
            }
        }


        #endregion

        #region Events

        // Loading the pagecontainer
        private void PageContainerLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on every Loaded event of the control, so a change of the host's theme is
                // picked up whenever the control is loaded again.
                LoadTheme();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reloads the resources only when the detected theme differs from the one last applied. A
        /// NotSet result keeps the stored theme, but it still triggers a reload with that stored
        /// value whenever it differs from NotSet.
        /// </summary>
        public void LoadTheme()
        {
            try
            {
                Theme currentThemeCode = Theme.Silver;
                currentThemeCode = GadgetHelper.GetOfficeTheme(ref m_OfficeVersion);
                if (m_CurrentTheme != currentThemeCode)
                {
                    // Example: stored theme Black and detected NotSet leave m_CurrentTheme at
                    // Black, and because NotSet differs from Black, the Black resources are loaded
                    // again.
                    if (currentThemeCode != Theme.NotSet)
                    {
                        m_CurrentTheme = currentThemeCode;
                    }
                    LoadTheme(m_CurrentTheme);
                }
            }
            catch (Exception ex1)
            {
                AddInTrace.WriteException(ex1);
            }
        }

        /// <summary>
        /// Empties both the shared AppResources and this control's own Resources, including any
        /// resources added to them locally, then merges the chosen theme dictionary into both, so
        /// old theme brushes never linger beside the new ones.
        /// </summary>
        private void LoadTheme(Theme currentThemeCode)
        {
            try
            {
                AppResources.Clear();
                AppResources.MergedDictionaries.Clear();
                this.Resources.Clear();
                this.Resources.MergedDictionaries.Clear();

                string currentThemeName = null;
                switch (currentThemeCode)
                {
                    case Theme.Blue:
                        currentThemeName = "Office_Blue";
                        break;
                    case Theme.Silver:
                        currentThemeName = "Office_Silver";
                        break;
                    case Theme.Black:
                        currentThemeName = "Office_Black";
                        break;
                    default:
                        // Reached for NotSet or any theme without a named case. The version
                        // decides the theme and the choice is stored in m_CurrentTheme. Example:
                        // version "15.0" selects the blue theme and sets m_CurrentTheme to Blue.
                        switch (m_OfficeVersion)
                        {
                            case "14.0":
                                currentThemeName = "Office_Silver";
                                m_CurrentTheme = Theme.Silver;
                                break;
                            default:
                                currentThemeName = "Office_Blue";
                                m_CurrentTheme = Theme.Blue;
                                break;
                        }
                        break;
                }
                // The dictionary is loaded from the Themes folder of this assembly by name. If the
                // resource cannot be loaded, the catch only logs, leaving both dictionaries empty
                // after the clears above.
                ResourceDictionary themeResources = (ResourceDictionary)Application.LoadComponent(new Uri("/Telbeno.Lmo.Gadgets;component/Themes/" + currentThemeName + ".xaml", UriKind.Relative));

                AppResources.MergedDictionaries.Add(themeResources);
                this.Resources.MergedDictionaries.Add(themeResources);
                // Forces a layout pass so the elements that use the new dictionary are measured
                // and drawn with it at once.
                this.UpdateLayout();
            }
            catch (Exception ex1)
            {
                AddInTrace.WriteException(ex1);
            }
        }

        [CLSCompliant(false)]
        public void Init(IRightPaneNotifier updater, bool isFloatie, ApplicationType appType)
        {
            try
            {
                // Stores the notifier and subscribes every handler of this control to its events.
                // The subscriptions use += and nothing here removes them, so a second Init call
                // would run each handler twice per event.
                Notifier = updater;
                ViewerType = appType;
                Notifier.OnShowEntityEventHandler += new Action<object, BrowserGadgetEventArgs, EntityType>(UpdaterOnShowEntity);
                Notifier.OnShowCitedCasesEventHandler += new Action<object, NavigatorReturnDtoEventArgs>(UpdaterOnShowCitedCases);
                Notifier.OnUndoShowCitedCasesEventHandler += new Action<object>(UpdaterOnUndoShowCitedCases);
                Notifier.OnOpenLinkEventHandler += new Action<object, BrowserGadgetEventArgs>(UpdaterOnOpenDocument);
                Notifier.OnEntityClickHandler += new Action<object, BrowserGadgetEventArgs, string>(UpdaterOnEntityClick);
                Notifier.OnSearchEventHandler += new Action<object, BrowserGadgetEventArgs, string>(UpdaterOnSearch);
                Notifier.OnShowSharepointSiteEventHandler += new Action<object>(UpdaterOnShowSharepointSite);
                Notifier.OnShowShepardReportEventHandler += new Action<object, BrowserGadgetEventArgs>(UpdaterOnShowShepardReport);
                Notifier.OnShowPrecedentsEventHandler += new Action<object, PrecedentSearchCriteria, BrowserGadgetEventArgs>(UpdaterOnShowPrecedents);
                Notifier.OnCloseAllTabsEventHandler += new Action<object>(UpdaterOnCloseAllTabs);
                Notifier.OnShowGenericUrlEventHandler += new Action<object, BrowserGadgetEventArgs>(UpdaterOnShowGenericUrl);
                Notifier.OnGetCurrentTabUrlEventHandler += new Func<object, string>(UpdaterOnGetCurrentTabUrl);
                Notifier.OnGetFaviconUrlEventHandler += new Func<object, string>(UpdaterOnGetFaviconUrl);
                Notifier.OnGetCurrentTabTitleEventHandler += new Func<object, string>(UpdaterOnGetCurrentTabTitle);
                Notifier.OnGetCurrentTabGoBackEventHandler += new Func<object, bool>(UpdaterOnGetCurrentTabGoBack);
                Notifier.OnGetCurrentTabGoForwardEventHandler += new Func<object, bool>(UpdaterOnGetCurrentTabGoForward);
                // Document properties are reapplied through OnUserChanged whenever the preferences
                // dialog reports that the user changed.
                PreferencesDialogHelper.Current.OnUserChanged += OnUserChanged;
                // Keeps Pages and ValidationTab in step with the tab control whenever the user
                // closes a tab.
                MainTabControl.TabItemClosed += new EventHandler<TelbenoTabItemEventArgs>(tabControlTabItemClosed);
                Notifier.OnOpenRhp += new Action<object, BrowserGadgetEventArgs, bool>(OpenRHP);
                Notifier.OnClosingRhp += new Action<object>(UpdaterOnClosingRhp);
                Notifier.OnOpenWorkFoldersEventHandler += new Action<object>(UpdaterOnOpenWorkFolder);
                // The search button click is wired here rather than in the constructor, because
                // its handler needs the notifier.
                this.searchbtn.Click += new RoutedEventHandler(this.searchbtn_Click);
                // The label and the watermark start on the all-sources resource text, matching the
                // initial value of m_selectedItemTag.
                this.lblSearchText.Content = CommonFunctions.GetFromResource("AllSources");
                this.userNameWatermarked.Text = "Search " + CommonFunctions.GetFromResource("AllSources");
                // The saved zoom preference is copied into the notifier before ApplyNewZoomValue
                // turns it into a scale transform.
                Notifier.ZoomValue = Preferences.Current.GadgetZoomValue;
                ApplyNewZoomValue();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void OnUserChanged(object sender, EventArgs e)
        {
            try
            {
                // Pushes the notifier's current document properties through
                // ExecuteSetDocumentProperties again. Business, service and other failures are all
                // only logged, so a user change never throws out of this event handler.
                Notifier.ExecuteSetDocumentProperties(Notifier.DocProperties);
            }
            catch (TelbenoBusinessException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (TelbenoServiceException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        private void UpdaterOnCloseAllTabs(object sender)
        {
            try
            {
                // Removes every tab, then drops both page references so the next page request
                // starts with a fresh list and a fresh validation tab.
                this.MainTabControl.Items.Clear();
                if (Pages != null)
                {
                    Pages.Clear();
                }
                Pages = null;
                ValidationTab = null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnClosingRhp(object sender)
        {
            try
            {
                // Only when the validation tab is the sole remaining tab is it removed as the pane
                // closes; if any other tab is open, every tab, the validation tab included, stays.
                if (MainTabControl.Items.Count > 0)
                {
                    if (MainTabControl.Items.Count == 1 && ValidationTab != null)
                    {
                        if (MainTabControl.Items.Contains(this.ValidationTab.PageTab))
                            this.MainTabControl.RemoveTabItem(this.ValidationTab.PageTab);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Reacts to a closed tab: closes the whole task pane when the tab control reports exactly
        /// one item, clears the validation tab if that was the one closed, and unloads the
        /// PageControl that owned the tab.
        /// </summary>
        private void tabControlTabItemClosed(object sender, TelbenoTabItemEventArgs e)
        {
            try
            {
                if (this.MainTabControl.Items.Count == 1)
                {
                    Notifier.CloseCustomTaskPane();
                }

                if (ValidationTab != null && e.TabItem == ValidationTab.PageTab)
                {
                    Notifier.ValidationTabClosed();
                    ValidationTab = null;
                }

                if (Pages != null)
                {
                    // Find returns null when no page owns the tab; Remove(null) then returns false
                    // and leaves the list unchanged, so a tab without a page simply skips the
                    // unload.
                    PageControl page = Pages.Find(page1 => page1.PageTab == e.TabItem);
                    Pages.Remove(page);
                    if (page != null)
                    {
                        page.UnloadGadget();
                        // Detaches this container from the page's GadgetsLoaded event after the
                        // gadgets are unloaded, so the closed page can no longer trigger
                        // InvokeGadget or tab count updates.
                        page.GadgetsLoaded -= new EventHandler(pgControl_GadgetsLoaded);
                        page = null;
                    }

                    // Once no tab remains the list is emptied and dropped, so Pages is null again
                    // until the next AddPage.
                    if (this.MainTabControl.Items.Count == 0)
                    {
                        Pages.Clear();
                        Pages = null;
                    }

                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnShowGenericUrl(object sender, BrowserGadgetEventArgs obj)
        {
            try
            {
                // Hides the text panel before adding the page for the given link.
                this.TextPanel.Visibility = Visibility.Collapsed;
                this.ContainerAddNewPageToContainer(obj);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the URL of the selected tab, but only when that tab's page contains exactly one
        /// BrowserGadget at any depth; zero or several browsers give an empty string. An exception
        /// is logged and yields null, unlike the empty string of the other cases.
        /// </summary>
        private string UpdaterOnGetCurrentTabUrl(object sender)
        {
            try
            {
                TelbenoTabItem currentItem = (TelbenoTabItem)MainTabControl.SelectedItem;
                if (currentItem != null)
                {
                    List<BrowserGadget> browserGadgetList = null;
                    PageControl page = Pages.Find(page1 => page1.PageTab == currentItem);
                    if (page != null)
                    {
                        this.GetChildGadgets(page, ref browserGadgetList);
                        if ((browserGadgetList != null) && (browserGadgetList.Count == 1))
                        {
                            // Blocks the calling thread for 200 milliseconds before querying the
                            // browser. The same pause precedes each of the title, favicon and
                            // navigation queries below.
                            System.Threading.Thread.Sleep(200);
                            return browserGadgetList[0].GetCurrentUrl();
                        }
                        else
                            return string.Empty;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Same lookup as UpdaterOnGetCurrentTabUrl, returning the single browser's favicon URL, an
        /// empty string when the page has no single browser, or null after an exception.
        /// </summary>
        private string UpdaterOnGetFaviconUrl(object sender)
        {
            try
            {
                TelbenoTabItem currentItem = (TelbenoTabItem)MainTabControl.SelectedItem;
                if (currentItem != null)
                {
                    List<BrowserGadget> browserGadgetList = null;
                    PageControl page = Pages.Find(page1 => page1.PageTab == currentItem);
                    if (page != null)
                    {
                        this.GetChildGadgets(page, ref browserGadgetList);
                        if ((browserGadgetList != null) && (browserGadgetList.Count == 1))
                        {
                            System.Threading.Thread.Sleep(200);
                            return browserGadgetList[0].GetFaviconUrl();
                        }
                        else
                            return string.Empty;
                    }

                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Same lookup as UpdaterOnGetCurrentTabUrl, returning the single browser's title, an empty
        /// string when the page has no single browser, or null after an exception.
        /// </summary>
        private string UpdaterOnGetCurrentTabTitle(object sender)
        {
            try
            {
                TelbenoTabItem currentItem = (TelbenoTabItem)MainTabControl.SelectedItem;
                if (currentItem != null)
                {
                    List<BrowserGadget> browserGadgetList = null;
                    PageControl page = Pages.Find(page1 => page1.PageTab == currentItem);
                    if (page != null)
                    {
                        this.GetChildGadgets(page, ref browserGadgetList);
                        if ((browserGadgetList != null) && (browserGadgetList.Count == 1))
                        {
                            System.Threading.Thread.Sleep(200);
                            return browserGadgetList[0].GetCurrentTitle();
                        }
                        else
                            return string.Empty;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// True only when the selected tab's page holds exactly one browser and that browser can go
        /// back; every other case, exceptions included, gives false.
        /// </summary>
        private bool UpdaterOnGetCurrentTabGoBack(object sender)
        {
            try
            {
                TelbenoTabItem currentItem = (TelbenoTabItem)MainTabControl.SelectedItem;
                if (currentItem != null)
                {
                    List<BrowserGadget> browserGadgetList = null;
                    PageControl page = Pages.Find(page1 => page1.PageTab == currentItem);
                    if (page != null)
                    {
                        this.GetChildGadgets(page, ref browserGadgetList);
                        if ((browserGadgetList != null) && (browserGadgetList.Count == 1))
                        {
                            System.Threading.Thread.Sleep(200);
                            return browserGadgetList[0].CanGoBack();
                        }
                        return false;
                    }

                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// True only when the selected tab's page holds exactly one browser and that browser can go
        /// forward; every other case, exceptions included, gives false.
        /// </summary>
        private bool UpdaterOnGetCurrentTabGoForward(object sender)
        {
            try
            {
                TelbenoTabItem currentItem = (TelbenoTabItem)MainTabControl.SelectedItem;
                if (currentItem != null)
                {
                    List<BrowserGadget> browserGadgetList = null;
                    PageControl page = Pages.Find(page1 => page1.PageTab == currentItem);
                    if (page != null)
                    {
                        this.GetChildGadgets(page, ref browserGadgetList);
                        if ((browserGadgetList != null) && (browserGadgetList.Count == 1))
                        {
                            System.Threading.Thread.Sleep(200);
                            return browserGadgetList[0].CanGoForward();
                        }
                        return false;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        private void UpdaterOnShowCitedCases(object sender, NavigatorReturnDtoEventArgs args)
        {
            try
            {
                // Reads the configuration for CitedCases and selects the Page element whose Id
                // attribute is CitedCases. Every Page element must carry an Id attribute, because
                // one without it throws during the filter.
                Document = Notifier.ReadConfigNodes(string.Empty, "CitedCases");
                IEnumerable<XElement> nodes = from elem in Document.Descendants("Page").Cast<XElement>() where elem.Attribute("Id").Value == "CitedCases" select elem;
                // The first request creates the validation tab; later ones reuse it by invoking
                // its gadget with the new arguments, selecting it and reporting the tab count, so
                // there is never more than one cited-cases tab.
                if (ValidationTab == null)
                {
                    ValidationTab = this.AddPage(nodes.FirstOrDefault(), args, true);
                }
                else
                {
                    this.ValidationTab.InvokeGadget(this, args);
                    this.MainTabControl.SelectedItem = this.ValidationTab.PageTab;
                    Notifier.OnTabCountChanged(this.MainTabControl.Items.Count);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnUndoShowCitedCases(object sender)
        {
            try
            {
                // Removes the validation tab from the tab control and forgets it; when there is
                // none this does nothing.
                if (this.ValidationTab != null)
                {
                    this.MainTabControl.RemoveTabItem(this.ValidationTab.PageTab);
                    this.ValidationTab = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens a precedents page for one of four modes. Cases and BriefBank also move the search
        /// box to that source; the other two modes send their criteria as post data. The page Id
        /// chosen here selects the Page element from the configuration that ReadConfigNodes
        /// returns.
        /// </summary>
        private void UpdaterOnShowPrecedents(object sender, PrecedentSearchCriteria searchCriteria, BrowserGadgetEventArgs args)
        {
            try
            {
                string pageID = string.Empty;
                string ClientIdentifier = ClientIdManager.RetrieveClientIdValue();
                // An empty or whitespace client id is sent as the literal text None.
                if (string.IsNullOrWhiteSpace(ClientIdentifier))
                {
                    ClientIdentifier = "None";
                }

                string encodedPostData = string.Empty;

                switch (searchCriteria.PrecedentMode)
                {
                    case PrecedentsMode.Cases:
                        this.txtsearch.Text = args.SearchText;
                        this.txtsearch.Focus();
                        // Focusing the watermark raises userNameWatermarked_GotFocus, which hides
                        // the watermark, shows the real text box and focuses it, so the text set
                        // just above becomes visible.
                        userNameWatermarked.Focus();
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Cases.png";
                        this.SetSearchDetail("Cases", "3");
                        pageID = "3";
                        break;
                    case PrecedentsMode.BriefBank:
                        this.txtsearch.Text = args.SearchText;
                        this.txtsearch.Focus();
                        userNameWatermarked.Focus();
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-BPM.png";
                        this.SetSearchDetail("BPM", "4");
                        pageID = "4";
                        break;
                    case PrecedentsMode.ClausesAndContracts:
                        pageID = "ClausesContracts";
                        // %25 is the percent-encoded form of %, so each name is sent wrapped in
                        // percent signs, and the name/value pairs are separated by ~. The three
                        // criteria lists are joined with the | character through MergeString,
                        // while the client id is inserted as it is.
                        encodedPostData = string.Format(CultureInfo.CurrentCulture, "nvp=%25areaoflaw%25;{0}~%25agreementtype%25;{1}~%25governinglaw%25;{2}~%25ClientId%25;{3}&nvpd=~&nvpv=;",
                                                        searchCriteria.ClauseAreaOfLaw.MergeString('|', true), searchCriteria.ClausesAgreement.MergeString('|', true), searchCriteria.ClausesGoverningLaw.MergeString('|', true), ClientIdentifier);
                        break;
                    case PrecedentsMode.SamplesAndForms:
                        pageID = "SamplesForms";
                        // Same layout as the clauses post data, but each criterion and the client
                        // id pass through Encode instead of being joined with MergeString.
                        encodedPostData = string.Format(CultureInfo.CurrentCulture, "nvp=%25areaoflaw%25;{0}~%25formtype%25;{1}~%25jurisdiction%25;{2}~%25ClientId%25;{3}&nvpd=~&nvpv=;",
                                    searchCriteria.SampleAreaOfLaw.Encode(), searchCriteria.TypeOfSamplesAgreement.Encode(), searchCriteria.GoverningLaw.Encode(), ClientIdentifier.Encode());
                        break;
                }
                // A mode matching no case leaves pageID and the post data empty, so the filter
                // below then looks for a Page whose Id is empty.
                Document = Notifier.ReadConfigNodes(args.SearchText, pageID, encodedPostData);
                IEnumerable<XElement> nodes = from elem in Document.Descendants("Page").Cast<XElement>() where elem.Attribute("Id").Value == pageID select elem;
                AddPage(nodes.FirstOrDefault(), args, true);
            }
            catch (TelbenoAuthenticationException)
            {
                // Authentication failures leave this handler as a new exception of the same type
                // for the caller to handle; every other exception is only logged.
                throw new TelbenoAuthenticationException();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs a search from the host. The operation is normalised, the configuration for the
        /// selected source is read, and the root element of that document becomes a new tab.
        /// </summary>
        [CLSCompliant(false)]
        public void UpdaterOnSearch(object sender, BrowserGadgetEventArgs args, string selectedItem)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(args.Operation))
                {
                    //if pressed enter after selecting LPA or Forms, it should carry the LPA or Forms tag, else default
                    if (!(args.Operation.Equals("LpaFormsSearch") || args.Operation.Equals("PracticeAdvice")))
                    {
                        // Equals here is case-sensitive. Example: "Cases" becomes "Search", and so
                        // does "practiceadvice" in lower case, while "PracticeAdvice" is kept.
                        args.Operation = "Search";
                    }
                }
                else
                {
                    args.Operation = "Search";
                }

                args.ViewerType = ViewerType;
                // The operation passed on decides which configuration ReadConfigNodes returns for
                // the selected item.
                Document = Notifier.ReadConfigNodes(args.SearchText, selectedItem, args.Operation);
                // Descendants of an XDocument start with its root element, so FirstOrDefault below
                // picks the root Page element, or null for an empty document.
                var nodes = Document.Descendants();
                if (!string.IsNullOrWhiteSpace(args.SearchText))
                {
                    // The same focus pair as in UpdaterOnShowPrecedents swaps the watermark for
                    // the text box before the search text is shown; an empty search text leaves
                    // the box untouched.
                    this.txtsearch.Focus();
                    userNameWatermarked.Focus();
                    this.txtsearch.Text = args.SearchText;
                }

                AddPage(nodes.FirstOrDefault(), args, true);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens or refreshes the pane for an operation named by the host. It first selects a
        /// search source from the operation, then either resets the pane to a blank search page
        /// when isVisible is false, or, when it is true, opens a results page if there is search
        /// text or a browse operation.
        /// </summary>
        [CLSCompliant(false)]
        public void OpenRHP(object sender, BrowserGadgetEventArgs args, bool isVisible)
        {
            try
            {
                if (args != null && !string.IsNullOrEmpty(args.Operation))
                {
                    // The configured menu source is looked up for every operation but is used only
                    // when none of the named operations below match.
                    XElement source = SearchMenuSource(args.Operation);
                    if (args.Operation.Equals("PracticeAdvice", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The two LPA forms operations and PracticeAdvice all use the tag
                        // PracticeAdvisor; only the label and the icon differ.
                        Notifier.Operation = args.Operation;
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-LPA-32.png";
                        this.SetSearchDetail("Practical Guidance", "PracticeAdvisor");
                    }
                    else if (args.Operation.Equals("LpaFormsSearch", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Notifier.Operation = args.Operation;
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Forms.png";
                        this.SetSearchDetail("Forms", "PracticeAdvisor");
                    }
                    else if (args.Operation.Equals("LpaFormsBrowse", StringComparison.CurrentCultureIgnoreCase))
                    {
                        Notifier.Operation = args.Operation;
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Forms.png";
                        this.SetSearchDetail("Forms", "PracticeAdvisor");
                    }
                    else if (args.Operation.Equals("Cases", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Cases and BPM keep the operation as the host sent it and only move the
                        // selected source to tags "3" and "4".
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Cases.png";
                        this.SetSearchDetail("Cases", "3");
                    }
                    else if (args.Operation.Equals("BPM", StringComparison.CurrentCultureIgnoreCase))
                    {
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-BPM.png";
                        this.SetSearchDetail("BPM", "4");
                    }
                    else if (source != null)
                    {
                        // the host names a source of the search menu: that source is selected, and the operation it sets is kept
                        Notifier.Operation = args.Operation;
                        // Example: a source whose Header is Forms makes SetSearchOption set the
                        // notifier's operation to LpaFormsSearch, which is then copied back into
                        // args. A source without a Header attribute casts to null and matches no
                        // case in SetSearchOption, so nothing changes.
                        this.SetSearchOption((string)source.Attribute("Header"), (string)source.Attribute("Page"));
                        args.Operation = Notifier.Operation;
                    }
                    else
                    {
                        // Any other operation falls back to Practical Guidance, and the operation
                        // itself is replaced with PracticeAdvice.
                        Notifier.Operation = "PracticeAdvice";
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-LPA-32.png";
                        this.SetSearchDetail("Practical Guidance", "PracticeAdvisor");
                    }
                }
                else
                {
                    // With no operation the pane returns to All Sources and the operation becomes
                    // Search; args may be null here, in which case only the selection is reset.
                    if (args != null)
                    {
                        args.Operation = "Search";
                    }
                    m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/ZalsaRen.png";
                    m_selectedItemTag = "2-searchall";
                    SetImageSource("All Sources", m_selectedItemImage);
                    this.SetSearchDetail("All Sources", "2-searchall");
                }
                if (args != null)
                {
                    args.ViewerType = ViewerType;
                    Notifier.Operation = args.Operation;
                }
                // An empty Page element, used when isVisible is false to add a blank placeholder
                // page.
                XElement pageNode = new XElement("Page");

                // When isVisible is false the search box is cleared, the tabs of pages without a
                // gadget name are removed, and a blank page is added; if that leaves only unnamed
                // pages or no tabs, the search panel replaces the tab control.
                if (!isVisible)
                {
                    this.txtsearch.Clear();
                    this.txtsearch.Focus();
                    userNameWatermarked.Focus();

                    if (Pages != null && Pages.Count > 0)
                    {
                        foreach (PageControl p in Pages)
                        {
                            // Only the tab is removed from the tab control; the unnamed page stays
                            // in Pages, so iterating the list while removing tabs is allowed here.
                            if (Pages.Count > 0 && string.IsNullOrEmpty(p.GadgetName))
                            {
                                MainTabControl.Items.Remove(p.PageTab);
                            }
                        }
                        Notifier.OnTabCountChanged(this.MainTabControl.Items.Count);
                    }
                    // AddPage shows the tab control and hides the search panel, so the checks
                    // below have to switch back to the search panel when the pane holds nothing
                    // but a blank page.
                    AddPage(pageNode, args, true);

                    // Example: after the reset Pages holds one page whose GadgetName is empty, so
                    // the tab control is collapsed and the search panel is shown.
                    if (Pages.Count.Equals(1))
                    {
                        if (string.IsNullOrEmpty(Pages[0].GadgetName))
                        {
                            this.MainTabControl.Visibility = Visibility.Collapsed;
                            this.SearchPanel.Visibility = Visibility.Visible;
                            this.UpdateLayout();
                        }
                    }
                    else if (MainTabControl.Items.Count.Equals(0))
                    {
                        this.MainTabControl.Visibility = Visibility.Collapsed;
                        this.SearchPanel.Visibility = Visibility.Visible;
                        this.UpdateLayout();
                    }
                }
                else
                {
                    // When isVisible is true nothing is opened unless args has search text or the
                    // operation is LPABrowse or LpaFormsBrowse; otherwise only the focus moves to
                    // the search box.
                    txtsearch.Focus();
                    userNameWatermarked.Focus();
                    if (args != null)
                    {
                        // args.Operation cannot be null here, because an empty operation was
                        // replaced by Search above.
                        if (!string.IsNullOrWhiteSpace(args.SearchText) || args.Operation.Equals("LPABrowse", StringComparison.CurrentCultureIgnoreCase) || args.Operation.Equals("LpaFormsBrowse", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (Pages != null && Pages.Count > 0)
                            {
                                foreach (PageControl p in Pages)
                                {
                                    if (Pages.Count > 0 && string.IsNullOrEmpty(p.GadgetName))
                                    {
                                        MainTabControl.Items.Remove(p.PageTab);
                                    }
                                }
                                Notifier.OnTabCountChanged(this.MainTabControl.Items.Count);
                            }
                            args.ViewerType = ViewerType;
                            // The operation decides the configuration read: LPABrowse and
                            // LpaFormsBrowse use their own browse pages, LpaFormsSearch and
                            // PracticeAdvice pass the operation along with PracticeAdvisor, and
                            // every other operation uses PracticeAdvisor alone.
                            if (!string.IsNullOrWhiteSpace(args.Operation) && args.Operation.Equals("LPABrowse", StringComparison.CurrentCultureIgnoreCase))
                            {
                                Document = Notifier.ReadConfigNodes(args.SearchText, "2-telbeno-practice-advice-browse");
                            }
                            else if (!string.IsNullOrWhiteSpace(args.Operation) &&
                                     (args.Operation.Equals("LpaFormsSearch", StringComparison.CurrentCultureIgnoreCase) ||
                                      args.Operation.Equals("PracticeAdvice", StringComparison.CurrentCultureIgnoreCase)))
                            {
                                Document = Notifier.ReadConfigNodes(args.SearchText, "PracticeAdvisor", args.Operation);
                            }
                            else if (!string.IsNullOrWhiteSpace(args.Operation) && args.Operation.Equals("LpaFormsBrowse", StringComparison.CurrentCultureIgnoreCase))
                            {
                                Document = Notifier.ReadConfigNodes(args.SearchText, "2-telbeno-forms-browse");
                            }
                            else
                            {
                                Document = Notifier.ReadConfigNodes(args.SearchText, "PracticeAdvisor");
                            }

                            var nodes = Document.Descendants();
                            // LPAFindAllForms keeps whatever the search box already holds; every
                            // other operation shows the search text in it.
                            if (!args.Operation.Equals("LPAFindAllForms", StringComparison.CurrentCultureIgnoreCase))
                                txtsearch.Text = args.SearchText;
                            AddPage(nodes.FirstOrDefault(), args, true);
                            if (Pages.Count.Equals(1))
                            {
                                if (string.IsNullOrEmpty(Pages[0].GadgetName))
                                {
                                    this.MainTabControl.Visibility = Visibility.Collapsed;
                                    this.SearchPanel.Visibility = Visibility.Visible;
                                    this.UpdateLayout();
                                }
                            }
                            else if (MainTabControl.Items.Count.Equals(0))
                            {
                                this.MainTabControl.Visibility = Visibility.Collapsed;
                                this.SearchPanel.Visibility = Visibility.Visible;
                                this.UpdateLayout();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Opens a report page: the root Page of the report configuration gets the tab link as the
        /// Url of its first nested Section that already has a Url.
        /// </summary>
        private void UpdaterOnShowShepardReport(object sender, BrowserGadgetEventArgs args)
        {
            try
            {
                Document = Notifier.ReadConfigNodes(args.SearchText, "report");
                XElement pageControlConfiguration = Document.Descendants().FirstOrDefault();

                // Only sections two levels down, Section then Link then Section, are considered,
                // and only those that already carry a Url attribute.
                var nodes = from node in pageControlConfiguration.Descendants("Section").Elements("Link").Elements("Section")
                            where node.Attribute("Url") != null
                            select node;
                // A query result is never null, so this test always passes; when no section
                // matches, FirstOrDefault returns null and setting the attribute throws into the
                // catch, leaving the report without a tab.
                if (nodes != null)
                    nodes.FirstOrDefault().SetAttributeValue("Url", args.TabLink);
                AddPage(pageControlConfiguration, args, true);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnShowEntity(object sender, BrowserGadgetEventArgs args, EntityType typeOfEntity)
        {
            try
            {
                // Each entity type reads the configuration page of the same role. A type that
                // matches no case leaves Document as the previous handler read it, and that
                // document is the one opened below.
                switch (typeOfEntity)
                {
                    case EntityType.Company:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "Company");
                        break;

                    case EntityType.Organization:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "Organization");
                        break;

                    case EntityType.Judge:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "Judge");
                        break;

                    case EntityType.Firm:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "Firm");
                        break;

                    case EntityType.Attorney:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "Attorney");
                        break;

                    case EntityType.Term:
                        Document = Notifier.ReadConfigNodes(args.SearchText, "TermOfArt");
                        break;
                }
                // Entity pages are always opened with the Background operation, whatever operation
                // the arguments carried.
                args.Operation = "Background";
                var nodes = Document.Descendants();
                AddPage(nodes.FirstOrDefault(), args, true);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnShowSharepointSite(object sender)
        {
            try
            {
                // The tab link comes from the activemattersurl setting; when that setting is
                // empty, no tab is added.
                BrowserGadgetEventArgs args = new BrowserGadgetEventArgs { SearchText = "Active Matters", TabLink = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("activemattersurl") };
                if (string.IsNullOrEmpty(args.TabLink))
                {
                    return;
                }
                ContainerAddNewPageToContainer(args);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnOpenDocument(object sender, BrowserGadgetEventArgs args)
        {
            try
            {
                // The operation is forced to GetDocument, and the arguments are wrapped in
                // ResearchEventArgs with empty strings for its first two values before the page is
                // built.
                args.Operation = "GetDocument";
                ResearchEventArgs reArgs = new ResearchEventArgs(string.Empty, string.Empty, args);
                ContainerAddNewPageToContainer(reArgs);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void UpdaterOnOpenWorkFolder(object sender)
        {
            try
            {
                // Opens the work folders page with fresh WorkFolderEventArgs, so none of the
                // host's arguments reach it; authentication failures are passed on to the caller,
                // other failures are logged.
                Document = Notifier.ReadConfigNodes(string.Empty, "WorkFolders");
                var nodes = Document.Descendants();
                var workFolderEventArg = new WorkFolderEventArgs();
                workFolderEventArg.Operation = "WorkFolders";
                AddPage(nodes.FirstOrDefault(), workFolderEventArg, true);
            }
            catch (TelbenoAuthenticationException)
            {
                throw new TelbenoAuthenticationException();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs a search when Enter is pressed with text in the box, and warns when Enter is
        /// pressed on an empty box. Every key that reaches the end is marked handled, including
        /// keys other than Enter, which otherwise do nothing.
        /// </summary>
        private void txtsearch_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                //if enter button is pressed executes search 
                string OperationPerformed = Notifier.Operation;
                if (e.Key == Key.Return && string.IsNullOrEmpty(txtsearch.Text))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchTextMessage"), CommonFunctions.GetFromResource("Telbeno Alert!"));
                    return;
                }

                if (e.Key == Key.Return && !string.IsNullOrEmpty(txtsearch.Text))
                {
                    // The first branch logs a plain Search while the source was never changed;
                    // afterwards the search is logged under the selected source's text. An unset
                    // application type is replaced by a fixed member of OfficeAppType in every log
                    // call here.
                    if (m_defaultSearch)
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Search.ToString(),
                            InstrumentationCategory.IconSelection.ToString(),
                            Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                            ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        m_firstTag = false;
                    }
                    else
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(m_selectedItemText.ToString(),
                                                              InstrumentationCategory.IconSelection.ToString(),
                                                              Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                              ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                    }
                    m_searchText = txtsearch.Text;
                    Notifier.ExecuteSearch(m_searchText, m_selectedItemTag, OperationPerformed);
                }
                e.Handled = true;
            }
            catch (TelbenoAuthenticationException ex)
            {
                // An authentication failure is logged with its message and the session id, then
                // the preferences helper validates the login and opens its forms; any other
                // failure is logged the same way and written to the trace.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ValidationError.ToString(),
                                                                    InstrumentationCategory.Error.ToString(),
                                                                    Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                    ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null,
                                                                   "wa_ErrorMessage:" + ex.Message + "|" + Preferences.Current.LNSessionId + "|" + "|"));
                PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false);
            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ValidationError.ToString(),
                                                                    InstrumentationCategory.Error.ToString(),
                                                                    Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                    ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null,
                                                                   "wa_ErrorMessage:" + ex.Message + "|" + Preferences.Current.LNSessionId + "|" + "|"));
                AddInTrace.WriteException(ex);
            }
        }

        #endregion Events

        #region Methods


        /// <summary>
        /// Walks the gadget tree depth first and collects every gadget of type T. A gadget that is
        /// a T is added and its own children are not searched; any other gadget is searched
        /// recursively. Example: page, then panel, then browser gives a list holding the browser,
        /// but a browser nested inside another browser is not found when T is the browser type.
        /// </summary>
        public void GetChildGadgets<T>(IGadget gadget, ref List<T> childGadgetList)
        {
            try
            {
                if (gadget == null)
                {
                    return;
                }

                // The list is created on the first call, so the caller may pass null and receives
                // the filled list back through the ref parameter.
                if (childGadgetList == null)
                {
                    childGadgetList = new List<T>();
                }

                foreach (IGadget childGadget in gadget.ChildGadgets)
                {
                    if (childGadget is T)
                    {
                        childGadgetList.Add((T)childGadget);
                    }
                    else
                    {
                        GetChildGadgets(childGadget, ref childGadgetList);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Collects gadgets of type T from every page. Returns null when no page exists or the walk
        /// throws, and an empty list when pages exist but hold no T.
        /// </summary>
        public List<T> GetChildGadgets<T>()
        {
            try
            {
                List<T> childGadgetList = null;
                if (Pages == null)
                {
                    return null;
                }
                childGadgetList = new List<T>();
                foreach (var pageControl in Pages)
                {
                    GetChildGadgets(pageControl, ref childGadgetList);
                }

                return childGadgetList;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }


        public void CloseTabItem(TelbenoTabItem tabitem)
        {
            try
            {
                // Removes the tab through the tab control, which raises TabItemClosed and so lets
                // tabControlTabItemClosed update Pages and the validation tab.
                MainTabControl.RemoveTabItem(tabitem);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates a PageControl for the configuration element, records it in Pages and applies the
        /// saved zoom, then prunes pages without a gadget name. Returns the new page, or null after
        /// an exception.
        /// </summary>
        public PageControl AddPage(XElement pageConfiguration, object parameters, bool isClosable)
        {
            try
            {
                PageControl pgControl = null;
                // Adding any page switches the pane from the search panel to the tab control
                // before the page is built.
                MainTabControl.Visibility = Visibility.Visible;
                SearchPanel.Visibility = Visibility.Collapsed;
                this.UpdateLayout();
                // Kept so pgControl_GadgetsLoaded can hand these parameters to InvokeGadget once
                // the page finishes loading.
                m_parameters = parameters;
                AddInTrace.WriteInfo("Tab Added", System.Diagnostics.TraceLevel.Verbose);
                pgControl = new PageControl();
                BrowserGadgetEventArgs args = parameters as BrowserGadgetEventArgs;
                if (args != null)
                {
                    pgControl.Operation = args.Operation;
                }
                // The handlers are attached before InitPageControl, so any AddPages or
                // GadgetsLoaded event raised during initialisation is already received: AddPages
                // puts the page's tab into the tab control.
                pgControl.AddPages += new EventHandler(pgControl_AddPages);
                pgControl.GadgetsLoaded += new EventHandler(pgControl_GadgetsLoaded);
                pgControl.InitPageControl(isClosable, pageConfiguration, parameters, this, pgControl);
                if (Pages == null)
                {
                    Pages = new List<PageControl>();
                }
                Pages.Add(pgControl);
                // The zoom preference is reapplied with every new page so the new content is
                // scaled like the rest.
                this.Notifier.ZoomValue = Preferences.Current.GadgetZoomValue;
                ApplyNewZoomValue();
                // Tabs of pages without a gadget name are removed from the tab control, and if at
                // least one named page exists, Pages becomes the list of named pages only.
                // Example: Pages holding blank, A and a new blank page ends as [A] with both blank
                // tabs removed; if every page is blank, their tabs go but Pages keeps them all.
                List<PageControl> pageList = new List<PageControl>();
                if (Pages.Count > 0)
                {
                    foreach (PageControl p in Pages)
                    {
                        if (Pages.Count > 0)
                        {
                            if (string.IsNullOrEmpty(p.GadgetName))
                            {
                                MainTabControl.Items.Remove(p.PageTab);
                            }
                            else
                            {
                                pageList.Add(p);
                            }
                        }
                    }
                }
                if (pageList.Count > 0)
                {
                    Pages = pageList;
                }
                return pgControl;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        private void pgControl_AddPages(object sender, EventArgs e)
        {
            try
            {
                PageControl pgcontrol = sender as PageControl;
                // Called back by the PageControl to place its tab in the tab control; a sender
                // that is not a PageControl throws into the catch.
                MainTabControl.AddPage(pgcontrol.PageTab);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void pgControl_GadgetsLoaded(object sender, EventArgs e)
        {
            try
            {
                PageControl pgcontrol = sender as PageControl;
                if (pgcontrol != null)
                {
                    // Once a page's gadgets are loaded the tab count is reported and InvokeGadget
                    // is queued on the dispatcher with m_parameters, so it runs after the current
                    // handler returns.
                    this.Notifier.OnTabCountChanged(this.MainTabControl.Items.Count);
                    InvokeGadgetAsync del = pgcontrol.InvokeGadget;
                    this.Dispatcher.BeginInvoke(del, m_parameters);
                    // A pending GCD operation enables the help link, clears the flag so later
                    // pages do not repeat this, and closes its progress bar.
                    if (Notifier.GcdOperation)
                    {
                        MainTabControl.GCDHelpLinkEnable();
                        Notifier.GcdOperation = false;
                        Notifier.CloseProgressBarForGcd();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        /// <summary>
        /// Opens a tab for a link: the page configuration is chosen from the arguments by
        /// PickNewPageConfigElement and added as a closable page. Arguments that are not
        /// BrowserGadgetEventArgs reach it as null.
        /// </summary>
        public void ContainerAddNewPageToContainer(object args)
        {
            try
            {
                if (args != null)
                {
                    BrowserGadgetEventArgs browserArgs = args as BrowserGadgetEventArgs;
                    XElement pageNode = this.PickNewPageConfigElement(browserArgs);
                    this.AddPage(pageNode, browserArgs, true);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Chooses the page template for a link. Without LSA query text, a link containing the
        /// configured LCADomainUrl goes to SubstituteValueForLCA and any other to
        /// SubstituteValueForLGB, and Document is replaced by a document built around the result;
        /// with LSA query text the LSA template is used and Document is left as it was.
        /// </summary>
        private XElement PickNewPageConfigElement(BrowserGadgetEventArgs args)
        {
            try
            {
                XElement pageNode;
                if (string.IsNullOrEmpty(args.LsaQueryText))
                {
                    string LCADomainUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                    if (args.TabLink.Contains(LCADomainUrl))
                    {
                        pageNode = SubstituteValueForLCA(args);
                    }
                    else
                    {
                        pageNode = SubstituteValueForLGB(args);
                    }
                    Document = new XDocument(pageNode);
                }
                else
                {
                    pageNode = SubstituteValueForLSAFirmAppNewTab(args);
                }
                return pageNode;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        private static XElement SubstituteValueForLSAFirmAppNewTab(BrowserGadgetEventArgs args)
        {
            try
            {
                // Copies the pane configuration document before editing it; the XDocument copy
                // constructor makes a deep copy, so the attribute changes below stay in this copy.
                XDocument PaneConfigurationDocument = new XDocument(new PaneNotifierManager().ConfigurationDocument);
                // The template is the Page whose Id is LSAPage. If it is absent, First throws and
                // the method returns null.
                XElement lsaPageNode = (from node in PaneConfigurationDocument.Descendants("Page")
                                        where node.Attribute("Id").Value == "LSAPage"
                                        select node).First();
                // The search text becomes both the title and the tool tip of the tab.
                lsaPageNode.SetAttributeValue("Title", args.SearchText);
                lsaPageNode.SetAttributeValue("ToolTip", args.SearchText);
                (from node in lsaPageNode.Descendants("Link")
                 where string.IsNullOrEmpty(node.Attribute("Title").Value)
                 select node).First().Element("Section").SetAttributeValue("Url", args.TabLink);
                return lsaPageNode;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Chooses an LCA page template from the link. Content view and related content links fill
        /// the Document page; topic landing links fetch the page and build one Link per content
        /// type from its meta data; every other link, and a failed fetch, fill the AddNewPage
        /// template.
        /// </summary>
        private XElement SubstituteValueForLCA(BrowserGadgetEventArgs args)
        {
            try
            {
                XDocument PaneConfigurationDocument = new XDocument(new PaneNotifierManager().ConfigurationDocument);
                if ((args.TabLink.ToLower().Contains("getcontentview")) || (args.TabLink.ToLower().Contains("getrelatedcontentpage")))
                {
                    // The tab title and tool tip are URL-decoded, while the section title keeps
                    // the search text exactly as received.
                    XElement pageDocumentNode = (from node in PaneConfigurationDocument.Descendants("Page")
                                                 where node.Attribute("Id").Value == "Document"
                                                 select node).First();
                    pageDocumentNode.SetAttributeValue("Title", HttpUtility.UrlDecode(args.SearchText));
                    pageDocumentNode.SetAttributeValue("ToolTip", HttpUtility.UrlDecode(args.SearchText));
                    pageDocumentNode.Element("Section").SetAttributeValue("Url", args.TabLink);
                    pageDocumentNode.Element("Section").SetAttributeValue("Title", args.SearchText);
                    return pageDocumentNode;
                }
                else if ((args.TabLink.ToLower().Contains("topicslandingpage")))
                {
                    HttpWebRequest _httpRequest = (HttpWebRequest)WebRequest.Create(new Uri(args.TabLink));
                    _httpRequest.Method = "GET";
                    // The three tokens come from the remember cookie of the configured cookie
                    // domain and are sent as the request, application and session headers at
                    // indexes 0, 1 and 2. Failures in this preparation, such as a link without a
                    // topicId or too few tokens, are outside the inner try and so return null from
                    // the outer catch rather than falling back to the default page.
                    string[] tokens = CommonFunctions.GetLPATokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
                    string LCADomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                    Uri uri = new Uri(args.TabLink);
                    var query = HttpUtility.ParseQueryString(uri.Query);
                    // The topicId query value of the incoming link becomes the %TOPIC_ID% value of
                    // every generated link.
                    string subTopicId = query.Get("topicId").ToString();
                    _httpRequest.Accept = "application/atom+xml";
                    _httpRequest.Headers.Add("X-LN-Session", tokens[2]);
                    _httpRequest.Headers.Add("X-LN-Application", tokens[1]);
                    _httpRequest.Headers.Add("X-LN-Request", tokens[0]);
                    _httpRequest.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
                    // A GET with an empty body, asking for atom XML and accepting gzip or deflate
                    // compressed responses.
                    _httpRequest.ContentLength = 0;
                    try
                    {
                        using (var httpResponse = (HttpWebResponse)_httpRequest.GetResponse())
                        {
                            // Only a 200 response is parsed; any other status falls through to the
                            // AddNewPage default below.
                            if (httpResponse.StatusCode == HttpStatusCode.OK)
                            {
                                using (Stream _streamResponse = httpResponse.GetResponseStream())
                                {
                                    StreamReader _streamReader = new StreamReader(_streamResponse, Encoding.UTF8);
                                    string _strReply = WebUtility.HtmlDecode(_streamReader.ReadToEnd());
                                    // Matches meta tags written as id, then anything, then
                                    // content, capturing both values; the reply is HTML-decoded
                                    // first, so encoded quotes inside it are already plain text
                                    // when matched.
                                    Regex reHeadWithContent = new Regex(@"<meta id=""(?<id>.*?)""\s.*content=""(?<content>[\[]*.*[\]]*?)""\s*/>", RegexOptions.IgnoreCase);
                                    MatchCollection allHeadWithContent = reHeadWithContent.Matches(_strReply);
                                    string contentTypeInfo = string.Empty;
                                    dynamic info = null;
                                    string subTopicTitle = string.Empty;
                                    string topicTitle = string.Empty;
                                    string lpaToken = string.Empty;
                                    foreach (Match Head in allHeadWithContent)
                                    {
                                        if (Head.Groups["id"].Value == "ContentTypeInfo")
                                        {
                                            contentTypeInfo = Head.Groups["content"].Value;
                                            JavaScriptSerializer jss = new JavaScriptSerializer();
                                            // The ContentTypeInfo value is JSON holding a list of
                                            // LpaContentTypes; it is deserialised into a dynamic
                                            // so its members can be read by name in the loop
                                            // below.
                                            info = jss.Deserialize(contentTypeInfo, typeof(List<LpaContentTypes>));
                                        }
                                        else if (Head.Groups["id"].Value == "SubTopicTitle")
                                        {
                                            subTopicTitle = Head.Groups["content"].Value;
                                        }
                                        else if (Head.Groups["id"].Value == "TopicTitle")
                                        {
                                            topicTitle = Head.Groups["content"].Value;
                                        }
                                        else if (Head.Groups["id"].Value == "LpaAppliedFilters")
                                        {
                                            lpaToken = Head.Groups["content"].Value;
                                        }
                                    }
                                    // Example: a TopicTitle of Tax and a SubTopicTitle of Leases
                                    // give the display title Tax / Leases; missing tags leave
                                    // their side empty, giving " / Leases" or "Tax / ".
                                    string displayTitle = topicTitle + " / " + subTopicTitle;
                                    XElement pageLPASearchNode = (from node in PaneConfigurationDocument.Descendants("Page")
                                                                  where node.Attribute("Id").Value == "2-telbeno-practice-advice-browse-subtopic"
                                                                  select node).First();
                                    // Without ContentTypeInfo the subtopic page is still returned,
                                    // only without the title attribute and without links.
                                    if (info != null && pageLPASearchNode != null)
                                    {
                                        pageLPASearchNode.Element("Section").Element("Link").Element("Section").Add(new XAttribute("SubTopicTitle", displayTitle));
                                        foreach (var item in info)
                                        {
                                            var nodelink = pageLPASearchNode.Element("Section").Element("Link").Element("Section");
                                            // Each content type becomes a Link with its display
                                            // text and selection state, holding a browser Section
                                            // whose Url is the landing page URL with the
                                            // placeholders filled from this entry.
                                            nodelink.Add(new XElement("Link", new object[]
                                            {
                                                new XAttribute("Title", item.DisplayText),
                                                new XAttribute("IsSelected", item.IsSelected),
                                                new XElement("Section", new object[]
                                                {
                                                    new XAttribute("Title", item.DisplayText),
                                                    new XAttribute("NavigationBarVisibility", "false"),
                                                    new XAttribute("ShowNavigatorBorder", "false"),
                                                    new XAttribute("Stretch", "true"),
                                                    new XAttribute("SuppressPopups", "false"),
                                                    new XAttribute("Type", "Browser"),
                                                    new XAttribute("Url", LCADomain + "/Lpa/TopicsLandingPage?contentType=%CONTENTTYPE%&topicid=%TOPIC_ID%&subtopicid=%SUBTOPIC_ID%&moduleid=%MODULE_ID%&appliedfilters=%value%"
                                                        .Replace("%CONTENTTYPE%", item.ContentType)
                                                        .Replace("%TOPIC_ID%", subTopicId)
                                                        .Replace("%SUBTOPIC_ID%", item.SubTopicId)
                                                        .Replace("%MODULE_ID%", item.ModuleId)
                                                        .Replace("%value%", lpaToken))
                                                })
                                            }));
                                        }
                                    }

                                    return pageLPASearchNode;

                                }

                            }


                        }

                    }
                    catch (Exception ex)
                    {
                        // Failures of the request or of parsing are logged, and control continues
                        // to the AddNewPage default below.
                        AddInTrace.WriteException(ex);
                    }

                }

                // Default template: the tab gets the URL-decoded search text as title and tool
                // tip, and the first Link with an empty Title receives the link as its Url; every
                // Link here must carry a Title attribute or the filter throws.
                XElement pageDefaultNode = (from node in PaneConfigurationDocument.Descendants("Page")
                                            where node.Attribute("Id").Value == "AddNewPage"
                                            select node).First();
                pageDefaultNode.SetAttributeValue("Title", HttpUtility.UrlDecode(args.SearchText));
                pageDefaultNode.SetAttributeValue("ToolTip", HttpUtility.UrlDecode(args.SearchText));
                var nodes = pageDefaultNode.Descendants("Link").Where(node => node.Attribute("Title").Value == string.Empty);
                nodes.First().Element("Section").SetAttributeValue("Url", args.TabLink);
                return pageDefaultNode;

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        private XElement SubstituteValueForLGB(BrowserGadgetEventArgs args)
        {
            try
            {
                // Same as the LSA template: a deep copy of the pane configuration, whose LGBPage
                // Page gets the search text as title and tool tip, with the link placed in the
                // Section of its first untitled Link.
                XDocument PaneConfigurationDocument = new XDocument(new PaneNotifierManager().ConfigurationDocument);
                XElement lgbPageNode = (from node in PaneConfigurationDocument.Descendants("Page")
                                        where node.Attribute("Id").Value == "LGBPage"
                                        select node).First();
                lgbPageNode.SetAttributeValue("Title", args.SearchText);
                lgbPageNode.SetAttributeValue("ToolTip", args.SearchText);
                (from node in lgbPageNode.Descendants("Link")
                 where string.IsNullOrEmpty(node.Attribute("Title").Value)
                 select node).First().Element("Section").SetAttributeValue("Url", args.TabLink);
                return lgbPageNode;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Asks the notifier to refresh the validation view and returns the Url held by navDTO
        /// afterwards, so any change made to it during the call is returned; a null navDTO gives an
        /// empty string.
        /// </summary>
        [CLSCompliant(false)]
        public string ContainerGetUpdatedNavigatorURL(NavigatorReturnDtoEventArgs navDTO, bool clearSelectedCitation)
        {
            try
            {
                Notifier.GetValidationView(navDTO, clearSelectedCitation);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            if (navDTO != null)
            {
                return navDTO.Url;
            }
            return string.Empty;
        }

        #endregion Methods

        #region Arguments and Eventhandlers

        public EventHandler<EventArgs> FacadeUserChanged { get; set; }

        #endregion Arguments and Eventhandlers

        private void UpdaterOnEntityClick(object sender, BrowserGadgetEventArgs args, string entityType)
        {
            try
            {
                // Entity clicks always use the Background operation, and the entity type name
                // selects the configuration page; a null document opens nothing.
                args.Operation = "Background";
                // Trim removes carriage returns from both ends only. Example: "Smith\r" becomes
                // "Smith", while an inner \r is kept.
                args.SearchText = args.SearchText.Trim('\r');
                args.EntityType = entityType;
                Document = Notifier.ReadConfigNodes(args.SearchText, entityType, args.Operation);
                if (Document != null)
                {
                    var nodes = Document.Descendants();
                    AddPage(nodes.FirstOrDefault(), args, true);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Glass Ui Events

        /// <summary>
        /// Swaps the watermark for the real text box and gives it focus; the automation name copies
        /// the watermark text, so screen readers hear the selected source.
        /// </summary>
        private void userNameWatermarked_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                userNameWatermarked.Visibility = Visibility.Collapsed;
                txtsearch.Visibility = Visibility.Visible;
                txtsearch.Focus();
                txtsearch.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, userNameWatermarked.Text);
                txtsearch.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "txtsearchAutomationId");
                txtsearch.SetValue(System.Windows.Automation.AutomationProperties.IsRequiredForFormProperty, true);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void userName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The watermark returns only when the box is empty; any text keeps the real box
                // visible.
                if (string.IsNullOrEmpty(txtsearch.Text))
                {
                    txtsearch.Visibility = Visibility.Collapsed;
                    userNameWatermarked.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Stores the text and icon as the current selection and refreshes the label, the watermark
        /// text and the icon. The icon path must be a relative pack path, because the URI is built
        /// as relative.
        /// </summary>
        private void SetImageSource(string text, string icon)
        {
            m_selectedItemText = text;
            m_selectedItemImage = icon;
            lblSearchText.Content = m_selectedItemText;
            userNameWatermarked.Text = "Search " + m_selectedItemText;
            ImageSource imagesource = new BitmapImage(new Uri(m_selectedItemImage, UriKind.Relative));
            newSearchIcon.Source = imagesource;
        }

        /// <summary>
        /// Runs a search from the button. Unlike the Enter key, an empty box shows an exclamation
        /// message box, and SetLpaSearchDetail runs before the search.
        /// </summary>
        private void searchbtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_searchText = txtsearch.Text;
                // Read before SetLpaSearchDetail, so an LPABrowse operation is still sent to
                // ExecuteSearch even though the notifier's operation is then changed to
                // PracticeAdvice.
                string OperationPerformed = Notifier.Operation;
                if (string.IsNullOrEmpty(m_searchText))
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("SearchTextMessage"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
                    return;
                }
                if (m_defaultSearch)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Search.ToString(),
                        InstrumentationCategory.IconSelection.ToString(),
                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                    m_firstTag = false;
                }
                else
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(m_selectedItemText.ToString(),
                                                          InstrumentationCategory.IconSelection.ToString(),
                                                          Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                          ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                }
                SetLpaSearchDetail(OperationPerformed);
                Notifier.ExecuteSearch(m_searchText, m_selectedItemTag, OperationPerformed);
            }
            catch (TelbenoAuthenticationException ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ValidationError.ToString(),
                                                                    InstrumentationCategory.Error.ToString(),
                                                                    Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                    ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null,
                                                                   "wa_ErrorMessage:" + ex.Message + "|" + Preferences.Current.LNSessionId + "|" + "|"));
                PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false);
            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ValidationError.ToString(),
                                                                    InstrumentationCategory.Error.ToString(),
                                                                    Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                    ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null,
                                                                   "wa_ErrorMessage:" + ex.Message + "|" + Preferences.Current.LNSessionId + "|" + "|"));
                AddInTrace.WriteException(ex);
            }
        }

        private void clearSearchText_Click(object sender, RoutedEventArgs e)
        {
            // Empties the box and keeps focus in it; TextChanged then hides the clear button as
            // well.
            txtsearch.Clear();
            txtsearch.Focus();
            clearSearchText.Visibility = Visibility.Hidden;
        }

        private void txtsearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The clear button is shown only while the box has text.
            if (txtsearch.Text.Length > 0)
            {
                clearSearchText.Visibility = Visibility.Visible;
            }
            else
            {
                clearSearchText.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Takes the source name from the clicked menu item: the first TextBlock of a panel header,
        /// used by sub-options, or the plain string header of a top-level option. The Tag holds the
        /// page to search.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            string selectedItemHeader = string.Empty;
            MenuItem selectedItem = sender as MenuItem;
            StackPanel Header = selectedItem.Header as StackPanel;
            if (Header != null)
            {
                foreach (object child in Header.Children)
                {
                    // The type test compares the full type name, so only a TextBlock itself
                    // matches, not a class derived from it.
                    if (child.GetType().ToString().Equals("System.Windows.Controls.TextBlock"))
                    {
                        selectedItemHeader = ((TextBlock)child).Text;
                        break;
                    }
                }
            }
            else
            {
                selectedItemHeader = (string)selectedItem.Header;
            }
            string selectedOption = (string)selectedItem.Tag;

            // The operation is cleared first, so only the Forms and Practical Guidance choices
            // leave a new operation behind in SetSearchOption.
            Notifier.Operation = string.Empty;
            SetSearchOption(selectedItemHeader, selectedOption);
        }

        /// <summary>
        /// The source of the search menu that an operation of the host names (in its Operations), or null
        /// </summary>
        private static XElement SearchMenuSource(string operation)
        {
            // Reads the configuration file on every call and returns the first search-option whose
            // Operations list, split on ;, contains the exact operation. Example: Operations "A;B"
            // matches B but not b; an option without the attribute never matches.
            return TelbenoVcmConfiguration.Current.LoadConfigFile().Descendants("search-option")
                .FirstOrDefault(o => ((string)o.Attribute("Operations") ?? string.Empty).Split(';').Contains(operation));
        }

        /// <summary>
        /// Logs the choice, stores the icon for the chosen source and applies the selection through
        /// SetSearchDetail. A header that matches no case changes nothing at all, neither the
        /// selection nor the logs.
        /// </summary>
        private void SetSearchOption(string selectedItemHeader, string selectedOption)
        {
            switch (selectedItemHeader)
            {
                case "All Sources":
                case "Search All":
                    {
                        // All Sources and Search All both log a show-all-sources event for CANADA
                        // and a plain Search event otherwise; the second SearchTextbyIcon event is
                        // logged only once a source or search has already happened.
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA) ? InstrumentationFunctionality.LPAShowAllSources.ToString() : InstrumentationFunctionality.Search.ToString(),
                            InstrumentationCategory.IconSelection.ToString(),
                            Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                            ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA) ? InstrumentationFunctionality.LPAShowAllSources.ToString() : InstrumentationFunctionality.Search.ToString(),
                                                                   InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                   Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                   ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/ZalsaRen.png";
                        // SetSearchDetail below overwrites this tag with selectedOption, so the
                        // final tag is the one from the menu item.
                        m_selectedItemTag = "2-searchall";
                        SetImageSource("All Sources", m_selectedItemImage);
                        this.SetSearchDetail("All Sources", selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Forms":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LPAFormIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LPAFormIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        // Forms sets the LpaFormsSearch operation, which the next search sends to
                        // ExecuteSearch.
                        Notifier.Operation = "LpaFormsSearch";

                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Forms.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Practical Guidance":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LPAFormIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LPAFormIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        // Practical Guidance sets the PracticeAdvice operation, which the next
                        // search sends to ExecuteSearch.
                        Notifier.Operation = "PracticeAdvice";

                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-LPA-32.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Telbeno®":
                case "Telbeno Advance®":
                case "ZalsaRen® Research":
                case "Telbeno Advance® Quicklaw®":
                    {
                        // These four headers share one icon; the instrumentation name depends on
                        // the adaptation, with one name for AUSTRALIA and SOUTHAFRICA, another for
                        // CANADA and a third for any other adaptation.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AUSTRALIA) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.SOUTHAFRICA))
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoResearchIcon.ToString(),
                                                                                            InstrumentationCategory.IconSelection.ToString(),
                                                                                            Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                            ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA))
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoAdvanceIcon.ToString(),
                                                                                            InstrumentationCategory.IconSelection.ToString(),
                                                                                            Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                            ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        else
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoIcon.ToString(),
                                                                                           InstrumentationCategory.IconSelection.ToString(),
                                                                                           Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                           ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        if (!m_firstTag)
                        {
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.AUSTRALIA) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.SOUTHAFRICA))
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoResearchIcon.ToString(),
                                                                                       InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                            }
                            else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA))
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoAdvanceIcon.ToString(),
                                                                                                InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                                Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                                ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                            }
                            else
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.TelbenoIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                            }
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/ZalsaRen.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Cases":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CasesIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CasesIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Cases.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "BPM":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BriefsIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.BriefsIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-BPM.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Forms and Precedents":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.FormsandPrecedentsIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.FormsandPrecedentsIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-Forms-16.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "My Computer":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.MyComputerIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.MyComputerIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/My_computer.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Web":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.WebIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.WebIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Web.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Work Folders":
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.WorkFoldersIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.WorkFoldersIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Work_folder.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }

                case "Drafting Material":
                    {
                        // CANADA logs the drafting material name; every other adaptation logs the
                        // samples and forms name.
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA) ? InstrumentationFunctionality.DraftingMaterialIcon.ToString() : InstrumentationFunctionality.SamplesandFormsIcon.ToString(),
                                                                                       InstrumentationCategory.IconSelection.ToString(),
                                                                                       Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                       ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        if (!m_firstTag)
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.CANADA) ? InstrumentationFunctionality.DraftingMaterialIcon.ToString() : InstrumentationFunctionality.SamplesandFormsIcon.ToString(),
                                                                                        InstrumentationCategory.SearchTextbyIcon.ToString(),
                                                                                        Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.NotSet.ToString())
                                                                                        ? OfficeAppType.Word.ToString() : Notifier.DocProperties.AppType.ToString(), null, null, null, null, null));
                        }
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/SamplesForms32.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }
                case "Archived Codes":
                    {
                        // Archived Codes writes no instrumentation at all, unlike the other
                        // sources.
                        m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-ArchivedCodes-16.png";
                        SetSearchDetail(selectedItemHeader, selectedOption);
                        m_firstTag = false;
                        break;
                    }


            }
        }

        /// <summary>
        /// Applies a selected tag while always showing the all-sources resource text and icon,
        /// whatever header was passed; nothing happens when either argument is null.
        /// </summary>
        private void MenuSearch_Click(string SelectedOptionHeader, string SelectedOptionTag)
        {
            if (SelectedOptionHeader != null && SelectedOptionTag != null)
            {
                //user changed the seach option so set to false
                m_defaultSearch = false;
                m_searchText = txtsearch.Text;
                m_selectedItemText = SelectedOptionHeader;
                m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/ZalsaRen.png";
                m_selectedItemTag = SelectedOptionTag;
                SetImageSource(CommonFunctions.GetFromResource("AllSources"), m_selectedItemImage);
                imgSearch.Visibility = Visibility.Collapsed;
                newSearchIcon.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Applies a selection: stores the header and tag, shows them through SetImageSource and
        /// switches from the default search image to the selection icon. It uses
        /// m_selectedItemImage as it is, so callers set the image before calling, and a null header
        /// or tag leaves everything unchanged.
        /// </summary>
        private void SetSearchDetail(string SelectedOptionHeader, string SelectedOptionTag)
        {
            if (SelectedOptionHeader != null && SelectedOptionTag != null)
            {
                //user changed the seach option so set to false
                m_defaultSearch = false;
                m_searchText = txtsearch.Text;
                m_selectedItemText = SelectedOptionHeader;
                m_selectedItemTag = SelectedOptionTag;

                SetImageSource(m_selectedItemText, m_selectedItemImage);
                imgSearch.Visibility = Visibility.Collapsed;
                newSearchIcon.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// An LPABrowse operation is turned into PracticeAdvice and the LPA icon path is stored;
        /// the icon only appears at the next SetImageSource call.
        /// </summary>
        private void SetLpaSearchDetail(string operation)
        {

            if (!string.IsNullOrWhiteSpace(operation) && operation.Equals("LPABrowse", StringComparison.CurrentCultureIgnoreCase))
            {
                Notifier.Operation = "PracticeAdvice";
                m_selectedItemImage = "/Telbeno.Lmo.Gadgets;component/Images/Icon-LPA-32.png";
            }


        }
        private void txtsearch_PreviewDrop(object sender, DragEventArgs e)
        {
            // Dropped data is accepted as a copy, and the text box takes focus.
            txtsearch.Focus();
            e.Effects = System.Windows.DragDropEffects.Copy;
        }

        /// <summary>
        /// Dragging over the watermark reveals the real text box so the drop can land in it.
        /// </summary>
        private void userNameWatermarked_PreviewDragOver(object sender, DragEventArgs e)
        {
            userNameWatermarked.Visibility = Visibility.Collapsed;
            txtsearch.Visibility = Visibility.Visible;
        }

        private void TxtZoom_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The zoom dialog is modal and works on the notifier; the scale is reapplied after it
            // closes.
            ZoomControl zoom = new ZoomControl(this.Notifier);
            zoom.ShowDialog();
            ApplyNewZoomValue();

        }

        /// <summary>
        /// Turns the notifier's zoom value into a layout scale for the content grid and saves it
        /// back through UpdateZoomValue. A zero or negative value becomes 100 first, shown as
        /// "Zoom: 100%".
        /// </summary>
        private void ApplyNewZoomValue()
        {
            if (this.Notifier.ZoomValue <= 0)
            {
                this.Notifier.ZoomValue = 100;
            }
            TxtZoom.Text = string.Format("Zoom: {0}%", this.Notifier.ZoomValue.ToString());
            this.Notifier.UpdateZoomValue(this.Notifier.ZoomValue);
            double zoomValue = this.Notifier.ZoomValue;
            // The value is divided by LmoConstant.ValueHundred and used for both axes, so the
            // content keeps its proportions.
            zoomValue = zoomValue / LmoConstant.ValueHundred;
            this.ContentGrid.LayoutTransform = new ScaleTransform(zoomValue, zoomValue);
        }

        #endregion Events

        /// <summary>
        /// Shows the search image's tool tip while it has keyboard focus. An existing ToolTip
        /// object is reused, while any other tip content is wrapped in a new ToolTip that closes by
        /// itself; either way it is placed just below the image.
        /// </summary>
        private void SearchGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var selectedItem = sender as Image;

            if (selectedItem.ToolTip is ToolTip)
            {
                _toolTip = (ToolTip)selectedItem.ToolTip;

            }
            else
            {
                _toolTip = new ToolTip();
                _toolTip.Content = selectedItem.ToolTip;
                _toolTip.StaysOpen = false;
            }

            _toolTip.PlacementTarget = sender as UIElement;
            _toolTip.PlacementRectangle = new Rect(0, (selectedItem).Height, 0, 0);
            _toolTip.IsOpen = selectedItem.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// Closes the tip opened by SearchGotKeyboardFocus and drops it, so the next focus builds
        /// or fetches it again.
        /// </summary>
        private void SearchLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            _toolTip.IsOpen = false;
            _toolTip = null;
        }

        /// <summary>
        /// Same as SearchGotKeyboardFocus, but for the clear button.
        /// </summary>
        private void ClearSearchTextGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var selectedItem = sender as Button;

            if (selectedItem.ToolTip is ToolTip)
            {
                _toolTip = (ToolTip)selectedItem.ToolTip;

            }
            else
            {
                _toolTip = new ToolTip();
                _toolTip.Content = selectedItem.ToolTip;
                _toolTip.StaysOpen = false;
            }

            _toolTip.PlacementTarget = sender as UIElement;
            _toolTip.PlacementRectangle = new Rect(0, (selectedItem).Height, 0, 0);
            _toolTip.IsOpen = selectedItem.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// Closes and drops the clear button's tip opened by ClearSearchTextGotKeyboardFocus.
        /// </summary>
        private void ClearSearchTextLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _toolTip.IsOpen = false;
            _toolTip = null;
        }
    }
}
