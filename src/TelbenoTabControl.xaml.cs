/*
 * A WPF tab strip for a page container: it adds, inserts and removes TelbenoTabItem pages, offers
 * commands for closing tabs and scrolling the strip, and handles a tab context menu for new,
 * refresh, refresh-all, close and close-others. PreviewMouseDown records the index of the pressed
 * tab in m_LastTabIndex, and SelectionChanged then forces SelectedIndex back to that stored index,
 * so every method that selects a page sets m_LastTabIndex first. Border_ContextMenuOpening stores
 * the right-clicked tab's border in TabBorder, which the menu click handlers later read to find
 * their target tab. Selection changes are reported to the nearest PageContainer ancestor, and in
 * the LN adaptation they also toggle a help link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Helper;
using System.Drawing;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for TelbenoTabControl.xaml
    /// </summary>
    public partial class TelbenoTabControl : TabControl, System.ComponentModel.INotifyPropertyChanged
    {
        // ICommand promporty for close tab item
        private ICommand m_closeBtnClickCommand;
        private ICommand m_RepeatRightBtnClickCommand;
        private ICommand m_RepeatLeftBtnClickCommand;

        //Width of the tabcontrol borders that is taken into account currently    
        public static double RepeatButtonWidth = 16.0d;
        /// <summary>
        /// These widths and flags are static, so every TelbenoTabControl instance shares the same
        /// values.
        /// </summary>
        public static double TabItemMenuWidth = 13.0d;
        public static double AddButtonWidth = 0.0d;
        public static bool RightShiftVisible = false;
        public static double AvailableWidth = 0.0d;
        public static double AverageWidth = 0.0d;
        Border m_tabBorder;

        /// <summary>
        /// Filled from the enclosing PageContainer's ViewerType in the Loaded handler; before
        /// Loaded it holds the enum's default value.
        /// </summary>
        private Lmo.Common.ApplicationType m_TabOfficeType;
        /// <summary>
        /// Index that the SelectionChanged handler forces the selection back to; it is written by
        /// PreviewMouseDown, UpdatePage, AddPage and RemoveTabItem.
        /// </summary>
        private int m_LastTabIndex;
        /// <summary>
        /// Original source of the last mouse press, used by SelectionChanged to decide whether a
        /// selection came from a tab header press.
        /// </summary>
        private Object m_lastOriginalSource;
        #region GetterSetter        

        

        /// <summary>
        /// To not change the SelectedIndex of TelbenoTabControl in SelectionChanged Event
        /// </summary>
        public bool ShouldNotChangeLastTabIndex { get; set; }

        public ICommand CloseBtnClickCommand
        {
            get
            {
                // The constructor normally assigns this field already; the null-coalescing branch
                // only builds a command if the constructor failed before that assignment, for
                // instance when InitializeComponent threw.
                return m_closeBtnClickCommand ?? (m_closeBtnClickCommand = new ClickCommand(
                       new Action<object>
                       (
                           param => CloseTab_Execute(param)
                       ), param => CloseTab_CanExecute(param)
                   ));
            }
        }

        /// <summary>
        /// Set by Border_ContextMenuOpening to the border of the right-clicked tab. OnClickRefresh,
        /// OnClickClose and OnClickCloseOthers take its TemplatedParent as their target tab, so
        /// they depend on the menu having opened first.
        /// </summary>
        public Border TabBorder
        {
            get { return m_tabBorder; }
            set { m_tabBorder = value; }
        }

        public ICommand RepeatRightBtnClickCommand
        {
            get
            {
                return m_RepeatRightBtnClickCommand ?? (m_RepeatRightBtnClickCommand = new ClickCommand(
                       new Action<object>
                       (
                           param => RepeatRightBtnClick_Execute(param)
                       ), param => RepeatRightBtnClick_CanExecute(param)
                   ));
            }
        }

        public ICommand RepeatLeftBtnClickCommand
        {
            get
            {
                return m_RepeatLeftBtnClickCommand ?? (m_RepeatLeftBtnClickCommand = new ClickCommand(
                       new Action<object>
                       (
                           param => RepeatLeftBtnClick_Execute(param)
                       ), param => RepeatLeftBtnClick_CanExecute(param)
                   ));
            }
        }

        public Lmo.Common.ApplicationType ClientApplicationType
        {
            get
            {
                return m_TabOfficeType;
            }
        }
        #endregion GetterSetter

        /// <summary>
        /// Contructor for TelbenoTabControl
        /// </summary>
        public TelbenoTabControl()
        {
            try
            {
                InitializeComponent();
                m_closeBtnClickCommand = new ClickCommand(param => CloseTab_Execute(param), param => CloseTab_CanExecute(param));
                m_RepeatRightBtnClickCommand = new ClickCommand(param => RepeatRightBtnClick_Execute(param), param => RepeatRightBtnClick_CanExecute(param));
                m_RepeatLeftBtnClickCommand = new ClickCommand(param => RepeatLeftBtnClick_Execute(param), param => RepeatLeftBtnClick_CanExecute(param));
                Loaded +=new RoutedEventHandler(TelbenoTabControl_Loaded);
                SelectionChanged +=new SelectionChangedEventHandler(TelbenoTabControl_SelectionChanged);
                PreviewMouseDown +=new MouseButtonEventHandler(TelbenoTabControl_PreviewMouseDown);
                // With DataContext set to the control itself, bindings in its XAML resolve against
                // this control's properties, and OnPropertyChanged keeps them current.
                DataContext = this;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs before the selection changes on a mouse press. It records the press's original
        /// source and, when the press lands on a tab that is not already selected, that tab's
        /// position in Items, so the following SelectionChanged selects it.
        /// </summary>
        void TelbenoTabControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TelbenoTabItem selectedTabItem = e.Source as TelbenoTabItem;
                m_lastOriginalSource = e.OriginalSource;
                // A press inside page content rather than on a tab leaves m_LastTabIndex
                // unchanged, though the original source has already been recorded.
                if (selectedTabItem == null)
                {
                    return;
                }
                if ((sender as TelbenoTabControl).SelectedItem == e.Source)
                {
                    return;
                }
                // Tabs are matched by TabId, and the loop does not stop at a hit, so with
                // duplicate ids the last match wins; for ids A, B, B, pressing either B stores
                // index 2.
                for (int i = 0; i < Items.Count; i++)
                {
                    if (((TelbenoTabItem)Items[i]).TabId == selectedTabItem.TabId)
                    {                       
                        m_LastTabIndex = i;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets Parent of the control
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="control"></param>
        /// <returns></returns>
        private T FindParent<T>(DependencyObject control) where T : DependencyObject
        {
            // Walks up the visual tree starting at the control's parent and recurses until an
            // ancestor of type T is found. The control itself is never tested, and null comes back
            // once the root is passed without a match.
            DependencyObject parent = VisualTreeHelper.GetParent(control);
            if (parent == null)
            {
                return null;
            }
            else
            {
                T result = parent as T;
                return result ?? this.FindParent<T>(parent);
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // check and call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {             
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Event Handler for SelectionChanged Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoTabControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // a list or combo box of a page changed its own selection, not the tab's
                if (e.OriginalSource != this)
                {
                    return;
                }
                // The nearest PageContainer ancestor receives the tab change below; without one,
                // the notifier call throws, and the exception is only logged.
                PageContainer pgContainer = this.FindParent<PageContainer>(this);
                // Before any mouse press the stored source is null. Substituting this control
                // makes it a non-TextBlock, so the else branch resets the index.
                if (m_lastOriginalSource == null)
                {
                    m_lastOriginalSource = e.OriginalSource;
                }
                // A press on a TextBlock resets the selection only when that text belongs to a
                // TelbenoTabItem template, that is, a tab header; text elsewhere keeps whatever
                // the control selected. Any other press source resets it too, and both branches
                // honour ShouldNotChangeLastTabIndex.
                if (m_lastOriginalSource.GetType() == typeof(TextBlock))
                {
                    if ((((TextBlock)m_lastOriginalSource).TemplatedParent != null) && (((TextBlock)m_lastOriginalSource).TemplatedParent.GetType() == typeof(TelbenoTabItem)))
                    {
                        if (ShouldNotChangeLastTabIndex == false)
                        {
                            // Assigning the stored index reselects the tab recorded by
                            // PreviewMouseDown or the page methods; when it already equals
                            // SelectedIndex, the value does not change.
                            SelectedIndex = m_LastTabIndex;
                        }
                    }
                }
                else
                {
                    if (ShouldNotChangeLastTabIndex == false)
                    {
                        SelectedIndex = m_LastTabIndex;
                    }
                }
                if (SelectedItem != null)
                {
                    // Reports the selected tab's URL and id to the container's notifier for each
                    // selection change of this control that leaves an item selected.
                    pgContainer.Notifier.TabChanged((SelectedItem as TelbenoTabItem).TabUrl, (SelectedItem as TelbenoTabItem).TabId);
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LN)
                    {
                        // Only a tab whose header text is exactly "Validation" shows the help
                        // link; every other tab hides it.
                        if (SelectedItem is TelbenoTabItem && (SelectedItem as TelbenoTabItem).Header != null && (SelectedItem as TelbenoTabItem).Header.ToString() == "Validation")
                        {
                            GCDHelpVisibility = Visibility.Visible;
                        }
                        else
                        {
                            GCDHelpVisibility = Visibility.Collapsed;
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
        /// Backing value for GCDHelpVisibility; it only takes effect when the adaptation is LN.
        /// </summary>
        private Visibility gcdHelpVisibility = Visibility.Collapsed;

        public Visibility GCDHelpVisibility
        {
            get
            {
                // Outside the LN adaptation the getter reports Collapsed whatever was stored, so
                // assigning Visible there shows nothing.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LN)
                {
                    return gcdHelpVisibility;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            set
            {
                gcdHelpVisibility = value;
                // Raised on every assignment, even when the value is unchanged, so bindings
                // re-read the getter each time.
                OnPropertyChanged("GCDHelpVisibility");
            }
        }

        public void GCDHelpLinkEnable()
        {
            // In LN this shows the link regardless of the selected tab, unlike the selection
            // handler, which shows it only for the Validation tab.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LN)
            {
                GCDHelpVisibility = Visibility.Visible;
            }
            else
            {
                GCDHelpVisibility = Visibility.Collapsed;
            }                                
        }



        /// <summary>
        /// Event Handler for Loaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelbenoTabControl_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                // The lookup waits for Loaded because visual ancestors are not connected during
                // construction. A missing container throws here and is logged, which leaves
                // ClientApplicationType at its default.
                PageContainer pgContainer = this.FindParent<PageContainer>(this);                
                this.m_TabOfficeType = pgContainer.ViewerType;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region RightClickCommands

        /// <summary>
        /// Event Handler for CloseTab Event
        /// </summary>
        /// <param name="parameter"></param>
        private void CloseTab_Execute(Object parameter)
        {
            try
            {
                // The command parameter is expected to be the tab item; any other value becomes
                // null, and RemoveTabItem then returns without doing anything.
                TelbenoTabItem tabItem = parameter as TelbenoTabItem;
                RemoveTabItem(tabItem);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event Handler for CanExecute event
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private Boolean CloseTab_CanExecute(Object parameter)
        {

            try
            {
                // Closing is always allowed here; a TabItemClosing handler can still cancel it
                // inside RemoveTabItem.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }

        }

        /// <summary>
        /// Event Handler for RightRepeat Event
        /// </summary>
        /// <param name="parameter"></param>
        private void RepeatRightBtnClick_Execute(Object parameter)
        {
            try
            {
                // The parameter must be the strip's ScrollViewer; LineRight scrolls its content
                // one line to the right, and any other parameter is ignored.
                ScrollViewer scrollbar = parameter as ScrollViewer;
                if (scrollbar != null)
                {
                    scrollbar.LineRight();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event Handler for RightRepeat_CanExecute Event
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private Boolean RepeatRightBtnClick_CanExecute(Object parameter)
        {

            try
            {
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Event Handler for LeftRepeat Event
        /// </summary>
        /// <param name="parameter"></param>
        private void RepeatLeftBtnClick_Execute(Object parameter)
        {
            try
            {
                // Mirror of the right button: LineLeft scrolls one line back toward the first tab.
                ScrollViewer scrollbar = parameter as ScrollViewer;
                if (scrollbar != null)
                {
                    scrollbar.LineLeft();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event Handler for LeftRepeat_CanExecute event
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private Boolean RepeatLeftBtnClick_CanExecute(Object parameter)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Event Handler for ContextMenuOpening Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_ContextMenuOpening(Object sender, ContextMenuEventArgs e)
        {
            try
            {
                PageContainer container = this.FindParent<PageContainer>(this);
                // A right-click on the border itself stores that border directly.
                if (e.OriginalSource.GetType() == typeof(Border))
                {
                    TabBorder = e.OriginalSource as Border;
                }
                if (e.OriginalSource.GetType() == typeof(TextBlock))
                {
                    // A right-click on header text climbs from TextBlock to DockPanel to Grid to
                    // reach the Border; a template nested differently makes this cast throw, and
                    // the exception is only logged.
                    Grid g = ((((DockPanel)((e.OriginalSource as TextBlock).Parent)).Parent) as Grid);
                    TabBorder = g.Parent as Border;
                }
                // For any other source, TabBorder keeps the border from an earlier opening, and
                // that border's menu is the one adjusted.
                ContextMenu tabContextMenu = TabBorder.ContextMenu;
                // A right-click on the tab's image closes the menu and skips the enabling logic
                // below.
                if (e.OriginalSource.GetType() == typeof(System.Windows.Controls.Image))
                {
                    if (tabContextMenu != null)
                    {
                        tabContextMenu.IsOpen = false;
                    }
                    return;
                }
                //If only one page is present then disable the Close and CloseOtherTabs menu items
                TelbenoTabControl mainTabControl = container.MainTabControl;
                if (tabContextMenu != null)
                {
                    int menuItems = tabContextMenu.Items.Count;
                    // With a single tab in the main tab control, the MenuItems named
                    // CloseOtherTabs, RefreshAll and Close are disabled and every other MenuItem
                    // is enabled. Matching goes by each item's Name, not its header.
                    if (mainTabControl != null && mainTabControl.Items.Count == 1)
                    {
                        int i = 0;
                        // The loop counts the total down while i walks up, so each entry is
                        // visited once; entries that are not plain MenuItem are left as they are.
                        while (menuItems > 0)
                        {
                            if (tabContextMenu.Items[i].GetType() == typeof(MenuItem))
                            {
                                MenuItem subMenu = tabContextMenu.Items[i] as MenuItem;
                                if (subMenu.Name.Equals("CloseOtherTabs") || subMenu.Name.Equals("RefreshAll") || subMenu.Name.Equals("Close"))
                                {
                                    subMenu.IsEnabled = false;
                                }
                                else
                                {
                                    subMenu.IsEnabled = true;
                                }
                            }
                            i++;
                            menuItems--;
                        }
                    }
                    else
                    {
                        // With several tabs every MenuItem is enabled again, undoing the changes
                        // from an earlier single-tab opening.
                        int i = 0;
                        while (menuItems > 0)
                        {
                            if (tabContextMenu.Items[i].GetType() == typeof(MenuItem))
                            {
                                (tabContextMenu.Items[i] as MenuItem).IsEnabled = true;
                            }
                            i++;
                            menuItems--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion RightClickCommands

        #region TabOperations
        #region UpdatePage

        /// <summary>
        /// updating an existing page with details
        /// </summary>
        /// <param name="tabItemToUpdate"></param>
        /// <param name="selectedIndex"></param>
        public void UpdatePage(TelbenoTabItem tabItemToUpdate, Int32 selectedIndex = -1)
        {
            if (tabItemToUpdate == null)
            {
                return;
            }
            try
            {
                // A negative index, including the default of -1, appends the tab. Otherwise the
                // tab is inserted at that position; index 1 in a list of three puts it second and
                // shifts the rest right.
                if (selectedIndex > -1)
                {
                    Items.Insert(selectedIndex, tabItemToUpdate);
                }
                else
                {
                    Items.Add(tabItemToUpdate);
                }

                // the selection handler goes back to the last index: it is the page's own
                m_LastTabIndex = Items.IndexOf(tabItemToUpdate);
                SelectedItem = tabItemToUpdate;
                tabItemToUpdate.Focus();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }
        #endregion UpdatePage

        #region RemoveTabItem

        /// <summary>
        /// Removes the selected tabItem
        /// </summary>
        /// <param name="tabItemToClose"></param>
        public void RemoveTabItem(TelbenoTabItem tabItemToClose)
        {
            if (tabItemToClose == null)
            {
                return;
            }
            try
            {

                // The cancelable closing event goes out first, with the tab item itself as sender.
                // A handler that sets Cancel stops the removal before TabItemClosed fires.
                TelbenoTabItemCancelEventArgs e = new TelbenoTabItemCancelEventArgs(tabItemToClose);
                if (TabItemClosing != null)
                {
                    TabItemClosing(tabItemToClose, e);
                }
                if (e.Cancel)
                {
                    return;
                }

                // TabItemClosed is raised before the item leaves Items, so its handlers still see
                // the tab in the control.
                if (TabItemClosed != null)
                {
                    TabItemClosed(this, new TelbenoTabItemEventArgs(tabItemToClose));
                }

                if (Items.Contains(tabItemToClose))
                {
                    // The removed tab's old index becomes the selection target, so the selection
                    // handler lands on the neighbour that slides into that slot; removing index 1
                    // of A, B, C stores 1, and after removal C sits at index 1.
                    m_LastTabIndex = Items.IndexOf(tabItemToClose);

                    if (Items.Count == 1)
                    {
                        m_LastTabIndex = 0;
                    }
                    if (m_LastTabIndex < 0)
                    {
                        m_LastTabIndex = 0;
                    }
                    Items.Remove(tabItemToClose);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion RemoveTabItem

        #region AddPage

        /// <summary>
        /// Adds the page with the specified header and content.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="content"></param>
        /// <param name="encodedBase64Image"></param>
        /// <returns></returns>
        public TelbenoTabItem AddPage(string header, object content, string encodedBase64Image)
        {
            TelbenoTabItem newTabItem = null;
            try
            {
                // The header doubles as the tooltip, which the tab wraps in a ToolTip when it
                // gains keyboard focus.
                newTabItem = new TelbenoTabItem
                {
                    Header = header,
                    ToolTip = header,
                    Content = content
                };
                SetTabHeaderIcon(newTabItem, encodedBase64Image);
                AddPage(newTabItem);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            // Returns null only when building the item throws. Failures while setting the icon or
            // adding the tab are logged inside those calls, so the item is still returned in those
            // cases.
            return newTabItem;
        }

        /// <summary>
        /// Adds the page with the specified TabItem
        /// </summary>
        /// <param name="newTabItem"></param>
        public void AddPage(TelbenoTabItem newTabItem)
        {
            if (newTabItem == null)
            {
                return;
            }
            try
            {
                Items.Add(newTabItem);
                // the selection handler goes back to the last index: it is the new page's
                m_LastTabIndex = Items.Count - 1;
                SelectedItem = newTabItem;
                newTabItem.Focus();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion AddPage
        #endregion TabOperations

        #region Events

        /// <summary>
        /// TabItemClosing is sent with the tab item as sender, while TabItemClosed is sent with
        /// this control as sender.
        /// </summary>
        public event EventHandler<TelbenoTabItemCancelEventArgs> TabItemClosing;
        public event EventHandler<TelbenoTabItemEventArgs> TabItemClosed;

        #endregion Events       

        /// <summary>
        /// Click Event for Add new tab from context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickAddNewTab(Object sender, RoutedEventArgs e)
        {
            try
            {
                PageContainer container = this.FindParent<PageContainer>(this);

                // Requests a blank page of the container's viewer type; the container, not this
                // control, creates and adds the new tab.
                BrowserGadgetEventArgs browserGadgetEventArgs = new BrowserGadgetEventArgs();
                browserGadgetEventArgs.TabLink = "about:blank";
                browserGadgetEventArgs.SearchText = "Blank Page";
                browserGadgetEventArgs.ViewerType = container.ViewerType;
                container.ContainerAddNewPageToContainer(browserGadgetEventArgs);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Click event for refresh from context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickRefresh(Object sender, RoutedEventArgs e)
        {
            try
            {
                List<BrowserGadget> browserGadget = null;
                PageContainer pageContainer = this.FindParent<PageContainer>(this);
                // The target is the tab that was right-clicked, taken from the border stored when
                // the context menu opened, not the selected tab.
                TelbenoTabItem itemOfCurrentTab = (TelbenoTabItem)TabBorder.TemplatedParent;
                // Finds the container page whose PageTab is that tab. GetChildGadgets then fills
                // the list with the page's BrowserGadget children, and each one is refreshed in
                // turn.
                PageControl page = pageContainer.GetAllPages.Find(
                                                          delegate(PageControl pageControl)
                                                          {
                                                              return pageControl.PageTab == itemOfCurrentTab;
                                                          });
                pageContainer.GetChildGadgets<BrowserGadget>(page, ref browserGadget);
                foreach (BrowserGadget gadget in browserGadget)
                {
                    gadget.Refresh();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Click event for RefreshAll from context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickRefreshAll(Object sender, RoutedEventArgs e)
        {
            try
            {
                List<BrowserGadget> browserGadget = null;
                PageContainer pageContainer = this.FindParent<PageContainer>(this);
                // Every page in the container is visited in turn and its browser gadgets are
                // refreshed, with the same list variable passed by reference for each page.
                foreach (var page in pageContainer.GetAllPages)
                {
                    pageContainer.GetChildGadgets<BrowserGadget>(page, ref browserGadget);
                    foreach (BrowserGadget gadget in browserGadget)
                    {
                        gadget.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Click Event for Close from context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickClose(Object sender, RoutedEventArgs e)
        {
            try
            {
                PageContainer container = this.FindParent<PageContainer>(this);
                // Closes the right-clicked tab through RemoveTabItem, so the closing events and
                // their cancel still apply.
                TelbenoTabItem selectedTabItem = (TelbenoTabItem)TabBorder.TemplatedParent;
                RemoveTabItem(selectedTabItem);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Click Event for CloseOther Tab from context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnClickCloseOthers(Object sender, RoutedEventArgs e)
        {
            try
            {
                TelbenoTabControl mainTabControl = this.FindParent<PageContainer>(this).MainTabControl;
                TelbenoTabItem selectedTabItem = (TelbenoTabItem)TabBorder.TemplatedParent;
                // The loop walks backwards, so removing a tab never shifts the ones still to be
                // visited; with three tabs and the second one kept, it removes index 2, keeps
                // index 1, then removes index 0.
                for (int i = mainTabControl.Items.Count; i != 0; i--)
                {
                    TelbenoTabItem tab = (TelbenoTabItem)mainTabControl.Items[(i) - 1];
                    if (selectedTabItem != tab)
                    {
                        RemoveTabItem(tab);
                    }
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Assigns the tab header icon.
        /// </summary>
        /// <param name="tabItem"></param>
        /// <param name="encodedBase64Image"></param>
        public void SetTabHeaderIcon(TelbenoTabItem tabItem, string encodedBase64Image)
        {
            try
            {
                // A null tab is ignored; decoding errors are logged inside the tab item's own
                // method.
                if (tabItem != null)
                {
                    tabItem.SetTabHeaderIcon(encodedBase64Image);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void imgHelp_MouseLeftButtonDown(object sender,MouseButtonEventArgs e)
        {
            // The help URL is a format string read from configuration and filled with the current
            // user's entitlement mapping. It opens in a new non-modal HelpWindow.
            HelpWindow helpWindow = new HelpWindow(string.Format(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GCDHelpURL"), string.Format(Helper.Preferences.Current.GetEntitlementMappingForCurrentUser())));
            helpWindow.Show();                            
        }


    }

    /// <summary>
    /// TelbenoTabItem Event
    /// </summary>
    public class TelbenoTabItemEventArgs : EventArgs
    {
        /// <summary>
        /// get property for TelbenoTabItem
        /// </summary>
        public TelbenoTabItem TabItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Construcotr for TelbenoTabItemEventArgs
        /// </summary>
        /// <param name="item"></param>
        public TelbenoTabItemEventArgs(TelbenoTabItem item)
        {
            try
            {
                TabItem = item;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }

    /// <summary>
    /// TelbenoTabItem
    /// </summary>
    public class TelbenoTabItem : TabItem
    {

        // This is the image and there
        // is nothing special about this particular property.
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(TelbenoTabItem), new UIPropertyMetadata(null));

        /// <summary>
        /// Wrapper over ImageProperty, which defaults to null, so a tab holds no image until
        /// SetTabHeaderIcon decodes one.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return (ImageSource)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// Sets the tab header icon with the base64 encoded image
        /// </summary>
        /// <param name="encodedBase64Image"></param>
        public void SetTabHeaderIcon(string encodedBase64Image)
        {
            try
            {
                // If decoding throws, the error is logged and the previous image stays in place.
                Image = ImagingFunctions.DecodeBase64Image(encodedBase64Image);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// TabId is the key PreviewMouseDown uses to find a pressed tab's index, and it is sent
        /// with TabUrl to the container's notifier on selection.
        /// </summary>
        public Guid TabId { get; set; }
        public String TabUrl { get; set; }
        /// <summary>
        /// When true, gaining keyboard focus does not open the tooltip.
        /// </summary>
        public bool ToolTipVisible { get; set; }
        /// <summary>
        /// Holds the ToolTip built around non-ToolTip content, so that losing focus can close it.
        /// </summary>
        private ToolTip _toolTip;

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    // The parent chain expects the tab to sit in a TelbenoTabControl nested in two
                    // Grids inside a PageContainer, and any other nesting throws and is logged.
                    // For the OutlookWindow viewer type, the border's context menu is hidden on
                    // right-click.
                    if (((((this.Parent as TelbenoTabControl).Parent as Grid).Parent as Grid).Parent as PageContainer).ViewerType == Lmo.Common.ApplicationType.OutlookWindow)
                    {
                        Border tabBorder = this.Template.FindName("tabBorder", this) as Border;
                        if (tabBorder != null)
                        {
                            tabBorder.ContextMenu.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (!ToolTipVisible)
            {
                if (ToolTip != null)
                {
                    // A ToolTip instance is opened directly. Any other content, such as the header
                    // string set by AddPage, is wrapped in a new ToolTip that replaces the one
                    // from the previous focus.
                    if (ToolTip is ToolTip)
                    {
                        ((ToolTip)ToolTip).IsOpen = true;
                    }
                    else
                    {
                        _toolTip = new ToolTip { Content = ToolTip };
                        if (IsKeyboardFocused && _toolTip != null)
                        {
                            _toolTip.IsOpen = true;
                        }
                    }
                }
            }
        }
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Closes whichever tooltip the focus handler opened; this also runs when
            // ToolTipVisible is set.
            if (ToolTip is ToolTip)
            {
                ((ToolTip)ToolTip).IsOpen = false;
            }
            else
            {
                if (_toolTip != null)
                {
                    _toolTip.IsOpen = false;
                }
            }
        }
    }

    /// <summary>
    /// TelbenoTabItem Cancel Event
    /// </summary>
    public class TelbenoTabItemCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// get property for TelbenoTabItem
        /// </summary>
        public TelbenoTabItem TabItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Construcotr for TelbenoTabItemCancelEventArgs
        /// </summary>
        /// <param name="item"></param>
        public TelbenoTabItemCancelEventArgs(TelbenoTabItem item)
        {
            try
            {
                TabItem = item;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
