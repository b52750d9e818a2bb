using System;
using System.Globalization;
using System.Windows.Data;
using Telbeno.Lmo.Helper;

namespace Telbeno.Lmo.Gadgets.Common
{
    /// <summary>
    /// Shows an icon of the page definitions, which carry them as base64
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImagingFunctions.DecodeBase64Image(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
