/*
 * Shows the citation list of the view model's SelectedCitation in a grid, in a window that can be
 * dragged with the left mouse button. Clicking a citation hyperlink or an image button builds a
 * URL from the ResearchBrowserHomePage setting, a per-control URL pattern setting and the clicked
 * element's Tag. It opens that URL through the shell and closes the dialog.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.ViewModels;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets.Gadgets
{
    /// <summary>
    /// Interaction logic for LSACitationDialog.xaml
    /// </summary>
    public partial class LSACitationDialog : Window
    {
       
        private LsaSearchGadgetViewModel _viewModel;
        /// <summary>
        /// If viewModel or its SelectedCitation is null, the exception is traced and the dialog
        /// still opens, with an empty grid.
        /// </summary>
        public LSACitationDialog(LsaSearchGadgetViewModel viewModel)
        {
            try
            {
              
                InitializeComponent();
                this.DataContext = viewModel; 
                _viewModel = this.DataContext as LsaSearchGadgetViewModel;
                LsaCiteScorecardGrid.ItemsSource = _viewModel.SelectedCitation.LsaCitationList;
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
                // DragMove throws InvalidOperationException when the left button is not pressed,
                // and that case is traced here instead of crashing the window.
                base.OnMouseLeftButtonDown(e);
                DragMove();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void CitationNameClick(object sender, RoutedEventArgs e)
        {

            var hyperlink = (Hyperlink)sender;
            if (hyperlink.Tag != null)
            {
                var rootUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
                var resolverUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LSACitationLinkurl");
                // The pattern setting is appended to the root, and then the Tag fills its {0}
                // placeholder. For example, root "R", pattern "/c?id={0}" and Tag 7 give
                // "R/c?id=7".
                resolverUrl = rootUrl + resolverUrl;
                resolverUrl = string.Format(resolverUrl, hyperlink.Tag);
                System.Diagnostics.Process.Start(resolverUrl);
                this.Close();
            }
        }

        /// <summary>
        /// This uses the same URL construction as CitationNameClick but a different pattern
        /// setting. With a null Tag nothing happens and the dialog stays open.
        /// </summary>
        private void btnImage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Tag != null)
            {
                var rootUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchBrowserHomePage");
                var resolverUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LSAcitationshepardurl");
                resolverUrl =rootUrl+resolverUrl;
                resolverUrl = string.Format(resolverUrl, button.Tag);
                System.Diagnostics.Process.Start(resolverUrl);
                this.Close();
            }
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

    }

}
