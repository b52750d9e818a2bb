/*
 * A WPF toolbar gadget that drives paging and filtering of a citation browser: it holds the start,
 * end and total counters of an embedded navigator control and three combo boxes (citation view,
 * analysis, narrow-by, sorting). Load reads the linked browser name and calls InvokeGadget, which
 * fills the controls from a NavigatorReturnDtoEventArgs with the selection handlers detached. User
 * actions (next/previous, combo changes) each build a fresh NavigatorReturnDtoEventArgs, fill it
 * through GetComboValues, and send it out through UpdateBrowser, which raises
 * OnGadgetEventHandler. Most of these actions are gated by PreferencesDialogHelper validation, and
 * several also adjust the visibility of a delivery gadget.
 */
namespace Telbeno.Lmo.Gadgets
{
    using Telbeno.Lmo.Common;
    using Telbeno.Lmo.Logger;
    using Telbeno.Lmo.Preferences;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Xml.Linq;

    public partial class NavigatorGadget : BaseGadget
    {
        /// <summary>
        /// Static, so the value is shared by every NavigatorGadget instance; written by
        /// cmbBoxNarrowBy_SelectionChanged through NarrowbySelectedIndex.
        /// </summary>
        public static int narrowbySelectedIndex;
        /// <summary>
        /// Static and shared by every instance; set by cmbBoxSorting_SelectionChanged to true when
        /// sorting index 1 is chosen.
        /// </summary>
        public static bool isCmbSortingAlphabetical;
        /// <summary>
        /// Name of the gadget that SetGcdDeliveryVisibility looks up bottom-up; taken from the
        /// refBrowserName attribute in Load.
        /// </summary>
        private string m_refBrowserName;

        public NavigatorGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage) : base(parentGadget, gadgetContainer, gadgetPage)
        {
            try
            {
                // A failure while building the XAML tree is logged rather than thrown, so the
                // gadget may exist with missing controls.
                this.InitializeComponent();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Raised only from UpdateBrowser, carrying the NavigatorReturnDtoEventArgs that describes
        /// the page or filter the browser should show.
        /// </summary>
        public override event Action<object, EventArgs> OnGadgetEventHandler;

        /// <summary>
        /// Start, End and Total do not keep their own state; they read and write the counters of
        /// navControl, so setting them updates what the navigator displays.
        /// </summary>
        public int Start
        {
            get
            {
                return this.navControl.NavigatorStart;
            }
            set
            {
                this.navControl.NavigatorStart = value;
            }
        }

        public static int NarrowbySelectedIndex
        {
            get
            {
                return narrowbySelectedIndex;
            }
            set
            {
                narrowbySelectedIndex = value;
            }
        }

        public static bool IsCmbSortingAlphabetical
        {
            get { return isCmbSortingAlphabetical; }
            set { isCmbSortingAlphabetical = value; }
        }

        public int End
        {
            get
            {
                return this.navControl.NavigatorEnd;
            }
            set
            {
                this.navControl.NavigatorEnd = value;
            }
        }

        public int Total
        {
            get
            {
                return this.navControl.NavigatorTotal;
            }
            set
            {
                this.navControl.NavigatorTotal = value;
            }
        }

        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                BrowserGadget.checkBoxState.Clear();
                // The check box dictionary is cleared before the base load so that a newly loaded
                // gadget starts with no remembered selections.
                base.Load(gadgetNode, parameters);
                // the delivery bar is found by the browser's name when the gadget is invoked
                this.m_refBrowserName = gadgetNode.Attribute("refBrowserName").Value;
                this.InvokeGadget(this, parameters);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                // All four selection handlers are detached so that the SelectedIndex and
                // ItemsSource assignments below do not fire user-change logic and trigger extra
                // browser requests; they are reattached at the end of the method.
                this.cmbAnalysis.SelectionChanged -= new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                this.cmbCiteView.SelectionChanged -= new SelectionChangedEventHandler(this.cmbCiteView_SelectionChanged);
                this.cmbBoxSorting.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);
                this.cmbBoxNarrowBy.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);
                string a = string.Empty;
                if (parameters is NavigatorReturnDtoEventArgs)
                {
                    NavigatorReturnDtoEventArgs args = (NavigatorReturnDtoEventArgs)parameters;
                    // The analysis list is only replaced when the incoming view is non-empty;
                    // otherwise the existing ItemsSource is kept.
                    if ((args.NavigationView != null) && (args.NavigationView.Count > 0))
                    {
                        this.cmbAnalysis.ItemsSource = args.NavigationView;
                        this.Start = args.Start;
                        this.End = args.End;
                        this.Total = args.TotalNumber;
                    }
                    // UpdateBrowser runs before the combo indices are restored from args, so it
                    // reads the analysis index that cmbAnalysis holds at that moment and writes it
                    // back into args.CurrentAnalysisIndex.
                    this.UpdateBrowser(args, false, false);
                    this.Start = args.Start;
                    this.End = args.End;
                    this.Total = args.TotalNumber;
                    this.cmbAnalysis.SelectedIndex = args.CurrentAnalysisIndex;
                    this.cmbBoxNarrowBy.SelectedIndex = args.CurrentNarrowByIndex;
                    // Sorting index 1 means alphabetical, matching the test used by the sorting
                    // and narrow-by handlers.
                    this.cmbBoxSorting.SelectedIndex = args.isAlphabetical ? 1 : 0;
                    CitationAnalysis analysis = this.cmbAnalysis.SelectedItem as CitationAnalysis;
                    // The tooltip shows the citation type name of the selected analysis, or is
                    // cleared when nothing is selected.
                    this.cmbAnalysis.ToolTip = analysis == null ? null : analysis.NameOfCitationType;
                    // Kept as a string so that the view can be mapped to a combo index after the
                    // base invocation; it stays empty when parameters is not a
                    // NavigatorReturnDtoEventArgs, which selects index 0.
                    a = args.CurrentCitationView.ToString();
                }
                base.InvokeGadget(sender, parameters);
                // Citation view is mapped to combo position: CitationsList to 1,
                // CitationsInContext to 2, anything else to 0.
                if (a == CitationViewType.CitationsList.ToString())
                {
                    this.cmbCiteView.SelectedIndex = 1;
                    // The label text is changed only for the LBENEC and UKTOC adaptations; other
                    // adaptations keep the label's existing content.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.LBENEC)
                    {
                        this.lblAnalysis.Content = "Filter By Treatment";
                    }
                    else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.UKTOC)
                    {
                        this.lblAnalysis.Content = "Filter By Treatment";
                    }
                }
                else if (a == CitationViewType.CitationsInContext.ToString())
                {
                    this.cmbCiteView.SelectedIndex = 2;
                }
                else
                {
                    this.cmbCiteView.SelectedIndex = 0;
                }
                // Both visibility updates depend on the cite view index just chosen, so they must
                // run after it is set.
                this.SetGcdVisibility();
                this.SetGcdDeliveryVisibility();
                if (((this.cmbCiteView.SelectedIndex == 0) && (this.navControl != null)) && (this.navControl.Visibility == Visibility.Hidden))
                {
                    this.navControl.Visibility = Visibility.Visible;
                    this.lblNarrow.Visibility = Visibility.Collapsed;
                    this.cmbBoxNarrowBy.Visibility = Visibility.Collapsed;
                    this.lblSorting.Visibility = Visibility.Collapsed;
                    this.cmbBoxSorting.Visibility = Visibility.Collapsed;
                }

                // Handlers are reattached only after every programmatic selection above, so only
                // later user changes reach them.
                this.cmbCiteView.SelectionChanged += new SelectionChangedEventHandler(this.cmbCiteView_SelectionChanged);
                this.cmbAnalysis.SelectionChanged += new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                this.cmbBoxSorting.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);
                this.cmbBoxNarrowBy.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void NavigatorControl_NextButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Paging is refused when the preferences validation returns false.
                if (PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    NavigatorReturnDtoEventArgs e2 = new NavigatorReturnDtoEventArgs();
                    e2.Start = this.Start;
                    e2.TotalNumber = this.Total;
                    // Index 0 pages one record at a time; the other views page in blocks of ten
                    // and only when End is non-zero.
                    if (this.cmbCiteView.SelectedIndex != 0)
                    {
                        if (this.End != 0)
                        {
                            e2.End = this.End;
                            int num = 10;
                            // Example: Start 1, Total 25 gives 1/10 + 1 = 1, then 2; (2 - 1) * 10
                            // = 10 is not above 25, so the request asks for Start 2. With Total 8
                            // the check 10 > 8 stops paging.
                            int num2 = (this.Start / num) + 1;
                            num2++;
                            if (((num2 - 1) * num) > this.Total)
                            {
                                return;
                            }
                            // When End is 0 this branch is skipped and the request goes out with
                            // the current Start unchanged.
                            e2.Start = num2;
                        }
                    }
                    else
                    {
                        // At the last record (Start equal to or past Total) nothing is sent.
                        if (e2.Start >= e2.TotalNumber)
                        {
                            return;
                        }
                        e2.Start++;

                    }
                    e2.InstrumentationCategory = InstrumentationCategory.BarToolbarBtn.ToString();
                    e2.InstrumentationFunctionality = InstrumentationFunctionality.BtnClickedBarToolbarNavigatorNextBtnClicked.ToString();
                    e2.IsInstrumentDataSet = true;
                    // Fills the view, signal id and story type from the combos so that the request
                    // reflects the current filters.
                    GetComboValues(e2);
                    this.UpdateBrowser(e2, false, false);
                    // The navigator counters are updated from the request itself, so the displayed
                    // numbers advance even before any reply.
                    this.UpdateNavigatorNumbers(e2);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void NavigatorControl_PreviousButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    int num;
                    NavigatorReturnDtoEventArgs e2 = new NavigatorReturnDtoEventArgs();
                    e2.Start = this.Start;
                    e2.TotalNumber = this.Total;
                    if (this.cmbCiteView.SelectedIndex != 0)
                    {
                        if (this.End != 0)
                        {
                            e2.End = this.End;
                            num = 10;
                            // Example: Start 25 gives 25/10 + 1 = 3, then 2, so Start 2 is
                            // requested; Start 1 through 9 gives 0, which is below 1, so nothing
                            // is sent.
                            int num2 = (this.Start / num) + 1;
                            num2--;
                            if (num2 < 1)
                            {
                                return;
                            }
                            e2.Start = num2;
                        }
                    }
                    else
                    {
                        // At the first record nothing is sent; otherwise Start moves back by one.
                        if (e2.Start <= 1)
                        {
                            return;
                        }
                        e2.Start--;

                    }
                    // Uses the BarToolbar category, whereas the next button uses BarToolbarBtn.
                    e2.InstrumentationCategory = InstrumentationCategory.BarToolbar.ToString();
                    e2.InstrumentationFunctionality = InstrumentationFunctionality.BtnClickedBarToolbarNavigatorPreviousBtnClicked.ToString();
                    e2.IsInstrumentDataSet = true;
                    GetComboValues(e2);
                    this.UpdateBrowser(e2, false, false);
                    this.UpdateNavigatorNumbers(e2);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void UpdateBrowser(NavigatorReturnDtoEventArgs navReturnObject, bool firstTimeLoad = false, bool clearSelectedCitation = false)
        {
            try
            {
                // If no analysis is selected but items exist, the first one is selected; only when
                // a selection already exists is its index copied into the request.
                if ((this.cmbAnalysis.SelectedIndex == -1) && (this.cmbAnalysis.Items.Count > 0))
                {
                    this.cmbAnalysis.SelectedIndex = 0;
                }
                else
                {
                    navReturnObject.CurrentAnalysisIndex = this.cmbAnalysis.SelectedIndex;
                }
                // A URL supplied by the caller is kept; only an empty one is built by the
                // container, which receives clearSelectedCitation.
                if (string.IsNullOrEmpty(navReturnObject.Url))
                {
                    navReturnObject.Url = base.GadgetContainer.ContainerGetUpdatedNavigatorURL(navReturnObject, clearSelectedCitation);
                }
                // HTML data is carried only for the citations list view; every other view sends it
                // empty.
                if (navReturnObject.CurrentCitationView != CitationViewType.CitationsList)
                {
                    navReturnObject.HtmlData = string.Empty;
                }
                // Nothing is sent when no subscriber is attached.
                if (this.OnGadgetEventHandler != null)
                {
                    this.OnGadgetEventHandler(this, navReturnObject);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void cmbCiteView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When validation fails the previous item is put back with the handler detached,
                // so the revert does not re-enter this method; RemovedItems[0] assumes there was a
                // previous selection.
                if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    this.cmbCiteView.SelectionChanged -= new SelectionChangedEventHandler(this.cmbCiteView_SelectionChanged);
                    this.cmbCiteView.SelectedItem = e.RemovedItems[0];
                    this.cmbCiteView.SelectionChanged += new SelectionChangedEventHandler(this.cmbCiteView_SelectionChanged);
                }
                else
                {
                    CitationAnalysis selectedItem = (CitationAnalysis)this.cmbAnalysis.SelectedItem;
                    this.cmbBoxNarrowBy.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);
                    // Narrow-by and sorting are reset to their first entries silently, so a view
                    // change never triggers their refresh handlers.
                    this.cmbBoxNarrowBy.SelectedIndex = 0;
                    this.cmbBoxNarrowBy.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);

                    this.cmbBoxSorting.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);
                    this.cmbBoxSorting.SelectedIndex = 0;
                    this.cmbBoxSorting.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);

                    this.SetGcdVisibility();
                    // In view 2, an analysis flagged as body, footer or header story type is
                    // replaced by the first analysis. Because the analysis handler is attached,
                    // that change (if the index actually moves) raises
                    // cmbAnalysis_SelectionChanged, which performs the refresh instead of this
                    // method.
                    if ((this.cmbCiteView.SelectedIndex == 2) && (selectedItem.BodyStoryType || selectedItem.FooterStoryType || selectedItem.HeaderStoryType))
                    {
                        this.cmbAnalysis.SelectedIndex = 0;
                    }
                    else
                    {
                        NavigatorReturnDtoEventArgs navReturnObj = new NavigatorReturnDtoEventArgs();

                        // Set Default teh start record set to 1 when user changes the Context Type Combo box to Full Text or Citation List
                        navReturnObj.Start = 1;
                        // Instrumentation is recorded only when a previous item was removed, that
                        // is for a real change rather than a first selection.
                        if (e.RemovedItems.Count != 0)
                        {
                            navReturnObj.InstrumentationFunctionality = InstrumentationFunctionality.GoToItem.ToString();
                            navReturnObj.InstrumentationCategory = InstrumentationCategory.NavigatorCiteView.ToString();
                            navReturnObj.IsInstrumentDataSet = true;
                        }
                        GetComboValues(navReturnObj);
                        this.UpdateBrowser(navReturnObj, false, false);
                        this.UpdateNavigatorNumbers(navReturnObj);
                        this.SetGcdDeliveryVisibility();
                        // GadgetParent is cast to PageControl; every child named brwDelivery is
                        // told the new view's selected value.
                        foreach (IGadget child in ((PageControl)GadgetParent).ChildGadgets)
                        {
                            if (child.GadgetName.Equals("brwDelivery"))
                                ((DeliveryGadget)child.FindGadget("brwDelivery")).changeVisibility_ForDeliveryGadget(cmbCiteView.SelectedValue.ToString());
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void SetGcdVisibility()
        {
            // The navigator is Hidden rather than Collapsed in views 1 and 2, so it keeps its
            // layout space.
            if (this.cmbCiteView.SelectedIndex == 2 || this.cmbCiteView.SelectedIndex == 1)
            {
                this.navControl.Visibility = Visibility.Hidden;
            }
            else
            {
                this.navControl.Visibility = Visibility.Visible;
            }


            // Narrow-by and sorting controls are shown only in view 1 and collapsed in every other
            // view.
            if (this.cmbCiteView.SelectedIndex.Equals(1))
            {
                this.lblNarrow.Visibility = Visibility.Visible;
                this.cmbBoxNarrowBy.Visibility = Visibility.Visible;
                this.lblSorting.Visibility = Visibility.Visible;
                this.cmbBoxSorting.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblNarrow.Visibility = Visibility.Collapsed;
                this.cmbBoxNarrowBy.Visibility = Visibility.Collapsed;
                this.lblSorting.Visibility = Visibility.Collapsed;
                this.cmbBoxSorting.Visibility = Visibility.Collapsed;
            }
        }

        private void SetGcdDeliveryVisibility()
        {
            // Nothing happens when no DeliveryGadget with the referenced browser name is found.
            DeliveryGadget childByName = base.FindGadgetByBottomUp(this.m_refBrowserName) as DeliveryGadget;
            if (childByName != null)
            {
                // Assumes the cite view items are ComboBoxItem; their content text is what the
                // delivery gadget receives.
                childByName.SetVisibilityOfControls(((ComboBoxItem)this.cmbCiteView.SelectedItem).Content.ToString());
            }
        }

        private void cmbAnalysis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Disable the delivery gadget icons when the analysis is changed
                foreach (IGadget gadget in ((PageControl)GadgetParent).ChildGadgets)
                {
                    // Icon disabling and the check box clear below happen before validation, so
                    // they take effect even if the change is then reverted.
                    if (gadget.GadgetName.Equals("brwDelivery"))
                    {

                        ((DeliveryGadget)gadget.FindGadget("brwDelivery")).DisableDeliveryGadgetIcons();
                    }
                }
                // Clear the check box dictionary when a new analysis is chosen from the drop down list
                BrowserGadget.checkBoxState.Clear();
                if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                {
                    this.cmbAnalysis.SelectionChanged -= new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                    // Reverts to the previous analysis with the handler detached, so the revert
                    // does not recurse.
                    this.cmbAnalysis.SelectedItem = e.RemovedItems[0];
                    this.cmbAnalysis.SelectionChanged += new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                }
                else
                {
                    // Set the narrow by values to its default value
                    this.cmbBoxNarrowBy.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);
                    this.cmbBoxNarrowBy.SelectedIndex = 0;
                    this.cmbBoxNarrowBy.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxNarrowBy_SelectionChanged);
                    // Set the sorting values to its default value
                    this.cmbBoxSorting.SelectionChanged -= new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);
                    this.cmbBoxSorting.SelectedIndex = 0;
                    this.cmbBoxSorting.SelectionChanged += new SelectionChangedEventHandler(this.cmbBoxSorting_SelectionChanged);

                    CitationAnalysis selectedItem = (CitationAnalysis)this.cmbAnalysis.SelectedItem;

                    // In view 2 a story-type analysis switches the cite view to 0 instead; that
                    // raises cmbCiteView_SelectionChanged, which does the refresh.
                    if ((this.cmbCiteView.SelectedIndex == 2) && (selectedItem.BodyStoryType || selectedItem.FooterStoryType || selectedItem.HeaderStoryType))
                    {
                        this.cmbCiteView.SelectedIndex = 0;
                    }
                    else
                    {
                        this.cmbAnalysis.ToolTip = selectedItem.NameOfCitationType;
                        NavigatorReturnDtoEventArgs navReturnObj = new NavigatorReturnDtoEventArgs();
                        // Set Default teh start record set to 1 when user changes the noteup or down
                        Start = 1;
                        this.GetComboValues(navReturnObj);
                        navReturnObj.Start = this.Start;
                        if (e.RemovedItems.Count != 0)
                        {
                            navReturnObj.InstrumentationFunctionality = InstrumentationFunctionality.GoToItem.ToString();
                            navReturnObj.InstrumentationCategory = InstrumentationCategory.Navigator.ToString();
                            navReturnObj.IsInstrumentDataSet = true;
                        }

                        // Passes clearSelectedCitation true, which reaches
                        // ContainerGetUpdatedNavigatorURL when the request has no URL.
                        this.UpdateBrowser(navReturnObj, false, true);
                        this.UpdateNavigatorNumbers(navReturnObj);
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void UpdateNavigatorNumbers(NavigatorReturnDtoEventArgs navDTO)
        {
            try
            {
                // Copies all three counters from the request into navControl, so any field the
                // caller left at its default is displayed as that default.
                this.Start = navDTO.Start;
                this.Total = navDTO.TotalNumber;
                this.End = navDTO.End;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void GetComboValues(NavigatorReturnDtoEventArgs navDTO)
        {
            try
            {
                // The view is the combo index cast to CitationViewType, so the order of cite view
                // items must follow that enumeration.
                navDTO.CurrentCitationView = (CitationViewType)this.cmbCiteView.SelectedIndex;
                // If no analysis is selected the cast yields null and this line throws; the
                // exception is logged and SignalId, StoryType and the stored id are left unset.
                navDTO.SignalId = ((CitationAnalysis)this.cmbAnalysis.SelectedItem).SignalId;
                navDTO.StoryType = ((CitationAnalysis)this.cmbAnalysis.SelectedItem).StoryType;
                // Store the signal id, this is used in navigator to maintain the view as it is in case of study trail as home page.
                SelectedcmbAnalysisSignalId = ((CitationAnalysis)this.cmbAnalysis.SelectedItem).SignalId;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void cmbBoxSorting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The analysis combo is reset to its first item with its handler detached, so no
                // separate analysis refresh is issued.
                this.cmbAnalysis.SelectionChanged -= new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                this.cmbAnalysis.SelectedIndex = 0;
                this.cmbAnalysis.SelectionChanged += new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                NavigatorReturnDtoEventArgs navReturnObj = new NavigatorReturnDtoEventArgs();
                // Set Default teh start record set to 1 when user changes the Sorting Type Combo
                navReturnObj.Start = 1;
                if (e.RemovedItems.Count != 0)
                {
                    navReturnObj.InstrumentationFunctionality = InstrumentationFunctionality.GoToItem.ToString();
                    navReturnObj.InstrumentationCategory = InstrumentationCategory.NavigatorSorting.ToString();
                    navReturnObj.IsInstrumentDataSet = true;
                }
                // Index 1 is alphabetical; the result goes both into the request and into the
                // shared static flag.
                navReturnObj.isAlphabetical = this.cmbBoxSorting.SelectedIndex.Equals(1);
                IsCmbSortingAlphabetical = this.cmbBoxSorting.SelectedIndex.Equals(1);
                navReturnObj.CurrentNarrowByIndex = this.cmbBoxNarrowBy.SelectedIndex;
                GetComboValues(navReturnObj);
                this.UpdateBrowser(navReturnObj, false, false);
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private void cmbBoxNarrowBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.cmbAnalysis.SelectionChanged -= new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                this.cmbAnalysis.SelectedIndex = 0;
                this.cmbAnalysis.SelectionChanged += new SelectionChangedEventHandler(this.cmbAnalysis_SelectionChanged);
                NavigatorReturnDtoEventArgs navReturnObj = new NavigatorReturnDtoEventArgs();
                // As with an analysis change, Start is reset to 1 on navControl and then copied
                // into the request after GetComboValues.
                this.Start = 1;
                GetComboValues(navReturnObj);
                navReturnObj.Start = this.Start;
                if (e.RemovedItems.Count != 0)
                {
                    navReturnObj.InstrumentationFunctionality = InstrumentationFunctionality.GoToItem.ToString();
                    navReturnObj.InstrumentationCategory = InstrumentationCategory.NavigatorNarrowBy.ToString();
                    navReturnObj.IsInstrumentDataSet = true;
                }
                navReturnObj.isAlphabetical = this.cmbBoxSorting.SelectedIndex.Equals(1);
                navReturnObj.CurrentNarrowByIndex = this.cmbBoxNarrowBy.SelectedIndex;
                // The chosen narrow-by index is kept in the shared static field as well as sent in
                // the request.
                NarrowbySelectedIndex = this.cmbBoxNarrowBy.SelectedIndex;
                this.UpdateBrowser(navReturnObj, false, false);
                // Delivery gadget visibility is refreshed after the request, using the current
                // cite view text.
                this.SetGcdDeliveryVisibility();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
    }
}
