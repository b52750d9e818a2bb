/*
 * Fills a WPF combo box with the "contenttype" elements read from a fixed XML file path, and
 * copies the selected element's "title" attribute into a text box. Load and selection errors are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
namespace Telbeno.Lmo.Gadgets.Gadgets
{
    /// <summary>
    /// Interaction logic for DropdownGadget.xaml
    /// </summary> 
    public partial class DropdownGadget
    {
        public DropdownGadget()
        {
            try
            {
                InitializeComponent();
                LoadCombobox();
            }
            catch (Exception x)
            {
                AddInTrace.WriteException(x);
            }
        }
        /// <summary>
        /// Gets the jurisdiction.
        /// </summary>
        /// <value>
        /// The content type.
        /// </value>
        public IEnumerable<string> Jurisdictions
        {
            get
            {
                // The file is loaded again on every get, and the titles are produced lazily as the
                // sequence is enumerated.
                XDocument doc = XDocument.Load("C:\\config\\Jur.xml");
                return doc.Descendants("contenttype").Select(element => element.Attribute("title").Value);
            }
        }

        public void LoadCombobox()
        {
            try
            {
                XDocument doc = XDocument.Load("C:\\config\\Jur.xml");
                // The items are the XElements themselves, so the selection handler can read their
                // attributes.
                cmbContentType.ItemsSource = doc.Descendants("contenttype");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void btn_Test(object sender, RoutedEventArgs e)
        {
        }

        private void cmbJurisdiction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var element = cmbContentType.SelectedValue as XElement;
                // With no selection the element is null, and the resulting exception is logged
                // instead of being thrown.
                txtTitle.Text = element.Attribute("title").Value;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
