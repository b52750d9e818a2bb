/*
 * Shows an element only when the bound value is a positive double; null gives Collapsed, and a
 * value that is not a boxed double fails the cast, is logged, and yields null.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telbeno.Lmo.Gadgets
{
    public class ScrollBarForFarLeftConverter : IValueConverter
    {
        #region Interface IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return Visibility.Collapsed;
                }

                return ((double)value) > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Conversion back yields null for every input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
