using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Gadgets.Gadgets;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Gadgets.ViewModels;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Common.LmoConstants;
using Telbeno.Lmo.Logger;


namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for LsaSearchGadget.xaml
    /// </summary>
    public partial class LsaSearchGadget : BaseGadget
    {
        #region Fields & Properties

        private ProgressIndicatorManager _progressMan = ProgressIndicatorManager.Instance;
        private LsaSearchGadgetViewModel _viewModel;
        private WaitControl _waitControl;
        private BackgroundWorker _worker;

        /// <summary>
        /// To check whether the Gadget is visited
        /// </summary>
        public bool IsVisited { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor only builds the visual tree: _viewModel stays null and no zoom
        /// subscription is made.
        /// </summary>
        public LsaSearchGadget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LsaSearchGadget"/> class.
        /// </summary>
        /// <param name="parentGadget">The parent gadget.</param>
        /// <param name="gadgetContainer">The gadget container.</param>
        /// <param name="gadgetPage">The gadget page.</param>
        public LsaSearchGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage) :
            base(parentGadget, gadgetContainer, gadgetPage)
        {
            _progressMan = ProgressIndicatorManager.Instance;
            InitializeComponent();
            // The DataContext is read after InitializeComponent has built the element tree. If it
            // is not an LsaSearchGadgetViewModel, _viewModel is null and every handler that uses
            // it fails.
            _viewModel = this.DataContext as LsaSearchGadgetViewModel;
            // Subscribed after InitializeComponent and after _viewModel is assigned, so a
            // selection applied while the markup loads does not start a search.
            cmbBoxSorting.SelectionChanged += cmbBoxSorting_SelectionChanged;
            GadgetContainer.Notifier.OnZoomChangeEventHandler += new Action<object>(UpdateZoomValue);
        }

        /// <summary>
        /// Updates the zoom value.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void UpdateZoomValue(object obj)
        {
            try
            {
                double zoomValue = GadgetContainer.Notifier.ZoomValue;
                // The zoom value is divided by LmoConstant.ValueHundred to get the scale factor;
                // with a divisor of 100, a zoom of 125 scales by 1.25.
                zoomValue /= LmoConstant.ValueHundred;
                // A LayoutTransform is used so that surrounding layout is measured at the scaled
                // size. The same factor on both axes keeps proportions.
                LsaSearchGrid.LayoutTransform = new ScaleTransform(zoomValue, zoomValue);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// RunWorkerCompleted is raised on the thread that called RunWorkerAsync, so the UI can be
        /// touched here. PrepareLsaResultList swallows its own exceptions, so this handler always
        /// runs and binds whatever the view model holds. The wait control is removed before binding
        /// so that LsaSearchGrid is visible again when the results are shown.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RemoveProgressControl();
            BindListAndGrid();
            AsyncUtilities.ClearBackgroundWorker(ref _worker);
        }

        /// <summary>
        /// Runs on a worker thread; the search and citation service calls stay off the UI thread,
        /// and the controls are updated only in worker_RunWorkerCompleted.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            PrepareLsaResultList();
        }

        /// <summary>
        /// Handles the Click event of the btnNarrowBy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNarrowBy_Click(object sender, RoutedEventArgs e)
        {
            // The Narrow By panel toggles only while results are shown or filters are active. With
            // no documents and no filters it is forced closed, because there is nothing to narrow
            // and no filter to remove.
            _viewModel.ShowNarrowBy = (LsaNodocumentGrid.Visibility == Visibility.Collapsed ||
                                       _viewModel.AndPostFiltersList.Count > 0)
                ? !_viewModel.ShowNarrowBy
                : false;
        }

        /// <summary>
        /// Load the default search query and Gadget information when document content is loading.
        /// </summary>
        /// <param name="gadgetNode">The gadget node</param>
        /// <param name="parameters">The Gadget parameter for Lsa Search results.</param>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                // A parameter of any other type throws here. base.Load and the start time are then
                // skipped, and the exception is only traced.
                BrowserGadgetEventArgs args = (BrowserGadgetEventArgs)parameters;
                _viewModel.SelectedQuery = args.LsaQueryText;
                base.Load(gadgetNode, parameters);
                Telbeno.Lmo.Helper.InstrumentationHelper.startTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Invokes when the Gadget get visited.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="parameters">The parameter for the Gadget.</param>
        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                base.InvokeGadget(sender, parameters);
                // Only the first visit starts a search; later visits keep the results already
                // bound. IsVisited is set last, so if an earlier step throws, the flag stays false
                // and the next visit tries again.
                if (!IsVisited)
                {
                    /// Set CurrentPage to start Lsa search result.
                    _viewModel.StartNumber = 1;
                    _progressMan.Register(this);
                    AddProgressControl();
                    InitializeBackgroundWorker();
                    IsVisited = true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Every search request (first visit, sort, filter, paging) goes through here. The handlers
        /// are attached before RunWorkerAsync so that completion cannot be missed.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            try
            {
                AsyncUtilities.CreateNewBackgroundWorker(ref _worker);
                _worker.DoWork += worker_DoWork;
                _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                _worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Prepare Lsa search result list
        /// </summary>
        private void PrepareLsaResultList()
        {
            try
            {
                string query = string.Empty;

                //set query based on ViewModel query else from GadgetPage component search query
                if (_viewModel.SelectedQuery != null && _viewModel.SelectedQuery.Length > 0)
                    query = _viewModel.SelectedQuery;
                else
                    query = GadgetPage.SearchText;

                //TelbenoAdvance Local Search Service Call to get resulted Document Information.
                LocalLSASearchDocumentResponse localLsaResponse = Telbeno.Lmo.ClientProxy.LocalLSAIntegrationMgr.GetLocalLSASearchResult(query, _viewModel.StartNumber,
                    _viewModel.ItemsPerPage, _viewModel.SortBy, _viewModel.AndPostFiltersList);
                //Get search result single document details
                _viewModel.GetSearchResults(localLsaResponse);

                //Check the List density and fetch the LSA Citation information
                if (_viewModel.LsaSearchList.Count > 0)
                {
                    Collection<string> docIds = _viewModel.DocIds;
                    //TelbenoAdvance Local Search Service Call to get resulted Document citation information.
                    LocalLSACiteScorecardList localLsaCitationList = GetLocalLSACitationScorecard(docIds);
                    _viewModel.GetSearchResultsWithScoreCard(localLsaCitationList);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Get LSA Citation list
        /// </summary>
        /// <param name="docIds">document collections</param>
        /// <returns>LocalLSACiteScorecardList object</returns>
        private LocalLSACiteScorecardList GetLocalLSACitationScorecard(Collection<string> docIds)
        {
            //make a call to proxy method to get citation information.
            return LocalLSAIntegrationMgr.GetLocalLsaCitationScorecard(docIds);
        }

        /// <summary>
        /// Bind the Narrow by options and search result list with pagination.
        /// </summary>
        private void BindListAndGrid()
        {
            try
            {
                // A null list leaves the visibility of every panel unchanged. Only the page
                // scroller setting below is applied.
                if (_viewModel.LsaSearchList != null)
                {
                    /// Check the Search result documents walk true documents
                    if (_viewModel.LsaSearchList.Count > 0)
                    {
                        LsaNodocumentGrid.Visibility = Visibility.Collapsed;
                        GridLSASearchList.Visibility = Visibility.Visible;
                        PaginationPanel.Visibility = Visibility.Visible;
                        btnLSAPrint.IsEnabled = true;
                        sortbyPanel.IsEnabled = true;

                        // Pagination is rebuilt from the new results before the list is bound.
                        _viewModel.BuildPagination();

                        GridLSASearchList.ItemsSource = _viewModel.LsaSearchList;
                        // Items[0] exists because Count > 0. Each new page selects and scrolls to
                        // its first row.
                        GridLSASearchList.SelectedItem = GridLSASearchList.Items[0];
                        GridLSASearchList.ScrollIntoView(GridLSASearchList.Items[0]);
                    }
                    else
                    {
                        LsaNodocumentGrid.Visibility = Visibility.Visible;
                        GridLSASearchList.Visibility = Visibility.Collapsed;
                        PaginationPanel.Visibility = Visibility.Collapsed;
                        btnLSAPrint.IsEnabled = false;
                        sortbyPanel.IsEnabled = false;
                        // An empty result closes the Narrow By panel so it does not stay open over
                        // the no-document view.
                        _viewModel.ShowNarrowBy = false;
                    }
                }
                // Applied on every bind, including when the list is null.
                GadgetPage.SvrPageScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds the progress control.
        /// </summary>
        private void AddProgressControl()
        {
            try
            {
                // The wait control is added only while LsaSearchGrid is a child of LsaFirmGrid.
                // Otherwise the results grid stays visible and _waitControl is left unchanged.
                if (LsaFirmGrid.Children.Contains(LsaSearchGrid))
                {
                    _waitControl = new WaitControl();
                    _waitControl.InitializeControl();
                    LsaSearchGrid.Visibility = Visibility.Collapsed;
                    LsaFirmGrid.Children.Add(_waitControl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the progress control.
        /// </summary>
        private void RemoveProgressControl()
        {
            try
            {
                // The Contains check makes removal a no-op when no wait control was added.
                // Clearing the reference afterwards makes a second call do nothing.
                if (LsaFirmGrid.Children.Contains(_waitControl))
                {
                    LsaFirmGrid.Children.Remove(_waitControl);
                    LsaSearchGrid.Visibility = Visibility.Visible;
                    _waitControl.Cleanup();
                    _waitControl = null;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when the user clicks narrow by criteria.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        protected void GridLSANarrowByDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The sender must be a DataGrid whose DataContext is a Pod and whose current item
                // is a Poditem; anything else throws and is only traced.
                DataGrid dg = (DataGrid)sender;
                Pod selPod = (Pod)dg.DataContext;
                Poditem selPoditem = (Poditem)dg.CurrentItem;
                if (_viewModel.AndPostFiltersList == null)
                    _viewModel.AndPostFiltersList = new ObservableCollection<AndPostFilters>();
                // A filter already present with the same pod value and item display is not added
                // again and does not start a new search.
                if (!_viewModel.AndPostFiltersList.Any(x => x.FilterTitleValue.Equals(selPod.props.value) && x.FilterDetails.Equals(selPoditem.props.display)))
                {
                    AndPostFilters andFilter = new AndPostFilters();
                    andFilter.FilterTitle = selPod.props.title;
                    andFilter.FilterTitleValue = selPod.props.value;
                    FilterDetail filterDetail = new FilterDetail();
                    filterDetail.FilterDetailDisplay = selPoditem.props.display;
                    filterDetail.FilterDetailValue = selPoditem.props.value;
                    andFilter.FilterDetailList = new List<FilterDetail>();
                    andFilter.FilterDetailList.Add(filterDetail);
                    _viewModel.AndPostFiltersList.Add(andFilter);
                    // Any change to the filters changes the result set, so paging restarts at the
                    // first item.
                    _viewModel.StartNumber = 1;
                    AddProgressControl();
                    InitializeBackgroundWorker();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user selects sorting criteria.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        protected void cmbBoxSorting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox combo = (ComboBox)sender;
                // A null SelectedValue throws and is only traced, so no search starts.
                _viewModel.SortBy = combo.SelectedValue.ToString();
                // A new sort order restarts paging at the first item.
                _viewModel.StartNumber = 1;
                AddProgressControl();
                InitializeBackgroundWorker();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when click on previous button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves back only when not on the first page. With 10 per page, StartNumber 21
                // becomes 11, and any StartNumber from 1 to 10 is left unchanged.
                if (_viewModel.StartNumber > _viewModel.ItemsPerPage)
                {
                    _viewModel.StartNumber = _viewModel.StartNumber - _viewModel.ItemsPerPage;
                    AddProgressControl();
                    InitializeBackgroundWorker();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when click on next button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves forward only if the next page starts within the total. With 10 per page
                // and StartNumber 11, a total of 20 stops here (21 > 20), but a total of 21
                // advances to 21.
                if (_viewModel.StartNumber + _viewModel.ItemsPerPage <= _viewModel.DocTotalCount)
                {
                    _viewModel.StartNumber = _viewModel.StartNumber + _viewModel.ItemsPerPage;
                    AddProgressControl();
                    InitializeBackgroundWorker();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Current page pagination event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CurrentPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int currentPage = 0;

                /// Parse the button content to integer and use the start for search service call
                if (int.TryParse(((Button)sender).Content.ToString(), out currentPage))
                {
                    // StartNumber is 1-based. Page 3 with 10 items per page gives (3 - 1) * 10 + 1
                    // = 21. Buttons whose content is not a number are ignored.
                    _viewModel.StartNumber = ((currentPage - 1) * _viewModel.ItemsPerPage) + 1;
                    AddProgressControl();
                    InitializeBackgroundWorker();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Hyperlinks the request navigate.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Handled is set only after the process starts, so if the launch throws, the
                // navigation is left unhandled.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user clicks on citation icon, show the citation details.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CitationGroupClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink cicGrp = (Hyperlink)sender;
                // Tag carries the document id and TargetName carries the citation name; both are
                // needed to open the dialog.
                if (cicGrp.Tag != null)
                {
                    string docId = cicGrp.Tag.ToString();
                    LsaSearchViewModel result = _viewModel.LsaSearchList.Where(lsaSearch => docId == lsaSearch.DocId).FirstOrDefault();
                    string citeName = cicGrp.TargetName != null ? cicGrp.TargetName : null;

                    if (citeName != null)
                    {
                        // Names are compared case-insensitively. SelectedCitation is null when no
                        // citation with that name exists.
                        _viewModel.SelectedCitation = result.CitationList.Where(citeList => citeList.Name.ToLower() == citeName.ToLower()).FirstOrDefault();
                        _viewModel.SelectedCitationName = citeName;
                        _viewModel.SelectedTitle = result.Title;
                        // The image resource name is "lsa" followed by the citation name, so every
                        // citation name needs a matching png under Images.
                        _viewModel.SelectedCitationImage = @"/Telbeno.Lmo.Gadgets;component/Images/lsa" + citeName + ".png";

                        /// Construct the LSACitationDialog and pass the ViewModel Instance.
                        LSACitationDialog lSACitationDialog = new LSACitationDialog(_viewModel);

                        /// Show the LSACitationDialog
                        lSACitationDialog.ShowDialog();

                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when click on print button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLSAPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The print uses the displayed text of the sort choice, while the query uses
                // SelectedValue.
                _viewModel.SortByText = cmbBoxSorting.SelectionBoxItem.ToString();
                DeliveryReportHelper.ReportPrint(_viewModel, DocumentOperation.LsaPrint);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user clicks on client hyperlink and it opens a new search tab for the specific client.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ClientClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink client = (Hyperlink)sender;
                // Tag carries the query for the new tab and TargetName its display text. Both must
                // be set or the click is ignored.
                if (client.Tag != null)
                {
                    string targetName = client.TargetName != null ? client.TargetName : null;
                    if (targetName != null)
                    {
                        BrowserGadgetEventArgs gadgetParameters = new BrowserGadgetEventArgs();
                        gadgetParameters.LsaQueryText = client.Tag.ToString();
                        // The search opens in a new tab instead of replacing the results in this
                        // gadget.
                        gadgetParameters.LsaSearchInNewTab = true;
                        gadgetParameters.SearchText = targetName;
                        this.GadgetContainer.ContainerAddNewPageToContainer(gadgetParameters);
                        // The last argument records which kind of link was clicked.
                        Instrumentation.Current.InstrumentLog(Telbeno.Lmo.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LocalLSAMatterClick.ToString(), "My Firm", GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.Word.ToString()) ? OfficeAppType.PowerPoint.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(), null, null, null, null, "ClientClicked"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user clicks on matter hyperlink and it opens a new search tab for the specific matter.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MatterClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink matter = (Hyperlink)sender;
                // Same contract as ClientClick: Tag is the query, TargetName the tab text.
                if (matter.Tag != null)
                {
                    string targetName = matter.TargetName != null ? matter.TargetName : null;
                    if (targetName != null)
                    {
                        BrowserGadgetEventArgs gadgetParameters = new BrowserGadgetEventArgs();
                        gadgetParameters.LsaQueryText = matter.Tag.ToString();
                        gadgetParameters.LsaSearchInNewTab = true;
                        gadgetParameters.SearchText = targetName;
                        this.GadgetContainer.ContainerAddNewPageToContainer(gadgetParameters);
                        Instrumentation.Current.InstrumentLog(Telbeno.Lmo.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LocalLSAMatterClick.ToString(), "My Firm", GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.Word.ToString()) ? OfficeAppType.PowerPoint.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(), null, null, null, null, "MatterClicked"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user clicks on doc type hyperlink and it opens a new search tab for the specific type of doc.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void TypeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink type = (Hyperlink)sender;
                // Same contract as ClientClick: Tag is the query, TargetName the tab text.
                if (type.Tag != null)
                {
                    string targetName = type.TargetName != null ? type.TargetName : null;
                    if (targetName != null)
                    {
                        BrowserGadgetEventArgs gadgetParameters = new BrowserGadgetEventArgs();
                        gadgetParameters.LsaQueryText = type.Tag.ToString();
                        gadgetParameters.LsaSearchInNewTab = true;
                        gadgetParameters.SearchText = targetName;
                        this.GadgetContainer.ContainerAddNewPageToContainer(gadgetParameters);
                        Instrumentation.Current.InstrumentLog(Telbeno.Lmo.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LocalLSAMatterClick.ToString(), "My Firm", GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.Word.ToString()) ? OfficeAppType.PowerPoint.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(),null,null,null,null, "TypeClicked"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Event handles when user clicks on author hyperlink and it opens a new search tab for the specific author.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AuthorClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink author = (Hyperlink)sender;
                // Same contract as ClientClick: Tag is the query, TargetName the tab text.
                if (author.Tag != null)
                {
                    string targetName = author.TargetName != null ? author.TargetName : null;
                    if (targetName != null)
                    {
                        BrowserGadgetEventArgs gadgetParameters = new BrowserGadgetEventArgs();
                        gadgetParameters.LsaQueryText = author.Tag.ToString();
                        gadgetParameters.LsaSearchInNewTab = true;
                        gadgetParameters.SearchText = targetName;
                        this.GadgetContainer.ContainerAddNewPageToContainer(gadgetParameters);
                        Instrumentation.Current.InstrumentLog(Telbeno.Lmo.Helper.InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.LocalLSAMatterClick.ToString(), "My Firm", GadgetContainer.Notifier.DocProperties.AppType.ToString().Equals(OfficeAppType.Word.ToString()) ? OfficeAppType.PowerPoint.ToString() : GadgetContainer.Notifier.DocProperties.AppType.ToString(), null, null, null, null, "AuthorClicked"));
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion
        
        /// <summary>
        /// Handles the Click event of the btnPostFilterClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnPostFilterClose_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            object dataContext = clickedButton.DataContext;
            AndPostFilters andFilters = dataContext as AndPostFilters;
            // Only a button bound to an AndPostFilters entry removes a filter; removing one
            // restarts paging at the first item.
            if (dataContext != null && andFilters != null)
            {
                _viewModel.AndPostFiltersList.Remove(andFilters);
                _viewModel.StartNumber = 1;
                AddProgressControl();
                InitializeBackgroundWorker();
            }
        }
        /// <summary>
        /// Handles the Click event of the btnPostFilterClearAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnPostFilterClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing all filters reruns the search from the first item.
            _viewModel.AndPostFiltersList.Clear();
            _viewModel.StartNumber = 1;
            AddProgressControl();
            InitializeBackgroundWorker();
        }

        /// <summary>
        /// Handles the Click event of the btnLessOrMore control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLessOrMore_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Handles the Click event of the btnMultipleSelect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMultipleSelect_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            object dataContext = clickedButton.DataContext;
            Pod selectedPod = dataContext as Pod;
            if (dataContext != null && selectedPod != null)
            {
                _viewModel.SelectedPod = selectedPod;
                // The multiple-select dialog opens only for pods with more than one item;
                // single-item pods are handled by the grid selection instead.
                if (_viewModel.SelectedPod.collections.poditems.Count > 1)
                {
                    // The selection list is refilled with every item of the chosen pod, so the
                    // dialog always starts from the full set.
                    _viewModel.Selectedpoditems.Clear();
                    foreach (Poditem item in _viewModel.SelectedPod.collections.poditems)
                    {
                        _viewModel.Selectedpoditems.Add(item);
                    }
                    // Reset before the dialog opens, so only a choice made in this dialog can
                    // trigger the search below.
                    _viewModel.OrFilterSelected = false;
                    /// Construct the LSAMultipleFilter and pass the ViewModel Instance.
                    LsaMultipleFilter lSAMultipleFilter = new LsaMultipleFilter(_viewModel);

                    /// Show the LSAMultipleFilter
                    lSAMultipleFilter.ShowDialog();
                    // The search reruns only if the dialog set OrFilterSelected; closing it
                    // otherwise leaves the current results.
                    if(_viewModel.OrFilterSelected)
                    {
                        _viewModel.StartNumber = 1;
                        AddProgressControl();
                        InitializeBackgroundWorker();
                    }
                }
            }
        }
    }
}
