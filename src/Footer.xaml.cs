/*
 * Footer control whose hyperlinks open their targets outside the application.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Documents;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for Footer.xaml
    /// </summary>
    public partial class Footer : UserControl
    {
        public Footer()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Click handler for footer hyperlinks: it passes the NavigateUri text to Process.Start and
        /// marks the routed event handled; a non-Hyperlink sender, a missing URI or a start failure
        /// is logged instead.
        /// </summary>
        private void HandleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink link = (Hyperlink)sender;
                Process.Start(new ProcessStartInfo(link.NavigateUri.ToString()));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
