/*
 * Lets the user tick items of the view model's SelectedPod and submit them as one AndPostFilters
 * group. Select All and Clear All rebuild Selectedpoditems from the pod's full poditems
 * collection, with every IsSelected set to true or false. Submit turns the ticked items into
 * FilterDetail display/value pairs and sets OrFilterSelected. It then appends the group, titled
 * from the pod, to AndPostFiltersList and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Gadgets.ViewModels;
using Telbeno.Lmo.Logger;


namespace Telbeno.Lmo.Gadgets.Gadgets
{
    /// <summary>
    /// Interaction logic for LsaMultipleFilter.xaml
    /// </summary>
    public partial class LsaMultipleFilter : Window
    {
        private LsaSearchGadgetViewModel _viewModel;
        /// <summary>
        /// The view model is shared with the calling gadget, so Submit, Select All and Clear All
        /// change that caller's state directly.
        /// </summary>
        public LsaMultipleFilter(LsaSearchGadgetViewModel viewModel)
        {
            try
            {
                InitializeComponent();
                this.DataContext = viewModel;
                _viewModel = this.DataContext as LsaSearchGadgetViewModel;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);
                DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Only items whose IsSelected is exactly true are collected, and their order in
        /// Selectedpoditems is kept.
        /// </summary>
        private void btnSubmit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
             List<FilterDetail> filterDetails = new List<FilterDetail>();
             foreach (Poditem item in _viewModel.Selectedpoditems)
             {
                 if (item.IsSelected == true)
                 {
                     FilterDetail filterDetail= new FilterDetail();
                     filterDetail.FilterDetailDisplay = item.props.display;
                     filterDetail.FilterDetailValue = item.props.value;
                     filterDetails.Add(filterDetail);
                 }
             }
             // When nothing is ticked, the view model is left unchanged and the dialog stays open.
             if (filterDetails.Count>0)
             {
                 _viewModel.OrFilterSelected = true;
                 AndPostFilters filters = new AndPostFilters();
                 filters.FilterTitle = _viewModel.SelectedPod.props.title;
                 filters.FilterTitleValue = _viewModel.SelectedPod.props.value;
                 filters.FilterDetailList = filterDetails;
                 if (_viewModel.AndPostFiltersList == null)
                 {
                     // The filter list is created the first time a group is submitted.
                     _viewModel.AndPostFiltersList = new ObservableCollection<AndPostFilters>();
                 }
                 // Contains relies on AndPostFilters equality to avoid adding the same group
                 // twice.
                 if (!_viewModel.AndPostFiltersList.Contains(filters))
                 {
                     _viewModel.AndPostFiltersList.Add(filters);
                 }  
                this.Close();
             }
        }

        private void btnClearAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
         // Clearing and refilling from SelectedPod means that afterwards the list holds exactly
         // the pod's items, all unticked, whatever it held before.
         _viewModel.Selectedpoditems.Clear();
            foreach (Poditem item in _viewModel.SelectedPod.collections.poditems)
            {
                    item.IsSelected = false;
                    _viewModel.Selectedpoditems.Add(item);
            }
        }
        /// <summary>
        /// This mirrors Clear All, except that every item of the pod ends up ticked.
        /// </summary>
        private void btnSelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel.Selectedpoditems.Clear();
            foreach (var item in _viewModel.SelectedPod.collections.poditems)
            {
                item.IsSelected = true;
                _viewModel.Selectedpoditems.Add(item);
            }
        }
    }
}
