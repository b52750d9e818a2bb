/*
 * Dialog for picking the pane zoom percentage. The constructor reads the current value from the
 * notifier into ScaleControl and checks the matching preset radio button, and the preset handlers
 * write 75, 100 or 200 into ScaleControl. Save validates the value, passes it to the notifier,
 * stores it as a gadgetzoom element in the user preferences XML and saves that XML before closing.
 * WindowExtensions removes the minimize and maximize buttons once the window handle exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using Telbeno.LMO.Manager.Client;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction Logic For ZoomControl.xaml
    /// </summary>
    public partial class ZoomControl : Window
    {
        private IRightPaneNotifier _notifier;
        /// <summary>
        /// Initializes the zoom window with the current zoom value of the pane
        /// </summary>
        /// <param name="notifier">notifier</param>
        public ZoomControl(IRightPaneNotifier notifier)
        {
            
            InitializeComponent();
            // WindowInteropHelper only has a window handle once SourceInitialized has fired, so
            // the style change cannot run directly in the constructor.
            SourceInitialized += (x, y) =>
                                 this.HideMinimizeAndMaximizeButtons();
            this._notifier = notifier;
            // Without a notifier the scale stays int.MinValue, which matches no preset; any value
            // other than 75, 100 or 200 leaves every radio button unchecked.
            int scale = int.MinValue;
            if (this._notifier != null)
            {
                scale = this._notifier.ZoomValue;
            }

            this.ScaleControl.Value = scale;
            switch (scale)
            {
                case 75:
                    this.rbn75.IsChecked = true;
                    break;

                case 200:
                    this.rbn200.IsChecked = true;
                    break;

                case 100:
                    this.rbn100.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// btnSave_Click Description
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var manager = new UserPreferenceManager();
                // The accepted range is 50 to 200 inclusive; a value outside it shows a warning
                // and keeps the dialog open without saving anything.
                if (this.ScaleControl.Value < 50 || this.ScaleControl.Value > 200)
                {
                    System.Windows.MessageBox.Show("Zoom percent should be between 50 and 200", CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
                else
                {
                    // The notifier holds the new value before the preference is written, so it
                    // keeps that value even if the later save throws and is only logged.
                    this._notifier.ZoomValue = this.ScaleControl.Value;
                    XElement preferenceValue = Telbeno.Lmo.Helper.Preferences.Current.UserPreferencesElement;
                    // Element removes only the first gadgetzoom child, which the new element added
                    // below then takes the place of.
                    if (preferenceValue.Elements("gadgetzoom").Any())
                    {
                        preferenceValue.Element("gadgetzoom").Remove();
                    }

                    XElement saveZoom = new XElement("gadgetzoom", new XAttribute("value", this.ScaleControl.Value));
                    preferenceValue.Add(saveZoom);
                    // The whole preferences document is serialized and saved, not only the zoom
                    // entry.
                    manager.SaveUserPreferenceToDb(preferenceValue.ToString());
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// btnCancel_Click Description
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// rbn200_Checked Description
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void rbn200_Checked(object sender, RoutedEventArgs e)
        {
            this.ScaleControl.Value = 200;
        }

        /// <summary>
        /// rbn100_Checked Description
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void rbn100_Checked(object sender, RoutedEventArgs e)
        {
            this.ScaleControl.Value = 100;
        }

        /// <summary>
        /// rbn75_Checked Description
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void rbn75_Checked(object sender, RoutedEventArgs e)
        {
            this.ScaleControl.Value = 75;
        }

    }

    /// <summary>
    /// Extends functions of System.Windows.Window
    /// </summary>
    internal static class WindowExtensions
    {
        /// <summary>
        /// GWL_STYLE selects the window style value for GetWindowLong and SetWindowLong, and the
        /// two flags are the Win32 style bits for the maximize and minimize boxes.
        /// </summary>
        private const int GWL_STYLE = -16, WS_MAXIMIZEBOX = 0x10000, WS_MINIMIZEBOX = 0x20000;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            // A null window is rejected with InvalidOperationException rather than
            // ArgumentNullException.
            if (window == null)
            {
                throw new InvalidOperationException(
                    "The Zoom window has not yet completely initialized");
            }

            var windowHelper = new WindowInteropHelper(window);

            var currentStyle = GetWindowLong(windowHelper.Handle, GWL_STYLE);

            // Both bits are cleared with AND NOT so all other style bits are kept, e.g. a style
            // with both boxes set loses exactly 0x30000.
            SetWindowLong(windowHelper.Handle, GWL_STYLE, currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}
