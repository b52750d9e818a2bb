/*
 * Multi-binding converter that shows an element only while the first two bound numbers, added and
 * rounded to two decimals, are below the third, also rounded. Null inputs or NaN collapse it, and
 * ConvertBack is not supported.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telbeno.Lmo.Gadgets
{
    public class ScrollBarForFarRightConverter : IMultiValueConverter
    {
        #region Interface IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return Visibility.Collapsed;
            }

            if (values[0] == null || values[1] == null || values[2] == null)
            {
                return Visibility.Collapsed;
            }
            if (values[0].Equals(double.NaN) || values[1].Equals(double.NaN) || values[2].Equals(double.NaN))
            {
                return Visibility.Collapsed;
            }

            double firstValue = 0;
            double secondValue = 0;
            double thirdValue = 0;

            // Values are parsed from their ToString text, so numbers and numeric strings both
            // work, and unparsable ones count as 0.
            if (!double.TryParse(values[0].ToString(), out firstValue))
            {
                firstValue = 0;
            }

            if (!double.TryParse(values[1].ToString(), out secondValue))
            {
                secondValue = 0;
            }

            if (!double.TryParse(values[2].ToString(), out thirdValue))
            {
                thirdValue = 0;
            }

            // Rounding absorbs tiny gaps: 100.004 + 200 rounds to 300.00, as does 300.001, so the
            // result is Collapsed.
            return (Math.Round((firstValue + secondValue), 2) < Math.Round(thirdValue, 2)) ? Visibility.Visible : Visibility.Collapsed; 
        }
        #endregion

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
