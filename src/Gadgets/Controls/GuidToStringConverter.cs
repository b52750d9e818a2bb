namespace Telbeno.Lmo.Gadgets
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Diagnostics.CodeAnalysis;
    using Telbeno.Lmo.Logger;

    /// <summary>
    /// Converter class to convert Guid to String
    /// </summary>
    public class GuidToStringConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Overrides Convert method
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">object</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // This unboxing succeeds only for a boxed Guid. Null or any other type throws, and
                // that is caught below, so the binding receives null.
                Guid thumbPrintGuid = (Guid)value;
                // This uses the default format: 32 hex digits in hyphenated groups of 8-4-4-4-12,
                // 36 characters in all. The culture argument is ignored.
                return thumbPrintGuid.ToString();
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }

        /// <summary>
        /// Not implemented ConvertBack method
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">object</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Every call logs an exception and yields null.
                throw new NotImplementedException();
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }
        #endregion
    }
}
