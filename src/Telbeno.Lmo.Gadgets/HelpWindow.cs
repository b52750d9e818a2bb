/*
 * Opens a centred 640 by 480 WPF window whose whole content is a browser that loads the help
 * address it is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Shows a help page of the research site
    /// </summary>
    public class HelpWindow : Window
    {
        public HelpWindow(string helpUrl)
        {
            Title = CommonFunctions.GetFromResource("TelbenoNexisCaption");
            Width = 640;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var browser = new WebBrowser();
            Content = browser;
            // An address that cannot be parsed into a Uri throws here; the error is logged and the
            // window still opens, with an empty browser.
            try
            {
                browser.Navigate(new Uri(helpUrl));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
