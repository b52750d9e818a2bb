namespace Telbeno.Lmo.Gadgets
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telbeno.Lmo.Logger;

    /// <summary>
    /// Gridview column with fixed width
    /// </summary>
    public class FixedWidthColumn : GridViewColumn
    {
        #region Fields

        /// <summary>
        /// FixedWidthProperty of the GridViewColumn
        /// </summary>
        public static readonly DependencyProperty FixedWidthProperty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes static members of the FixedWidthColumn class.
        /// </summary>
        static FixedWidthColumn()
        {
            // The default of NaN is what GridViewColumn treats as auto width. A column with no
            // FixedWidth set therefore still sizes to its content.
            FixedWidthProperty = DependencyProperty.Register("FixedWidth", typeof(double), typeof(FixedWidthColumn), new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnFixedWidthChanged)));
            try
            {
                // Any exception here is only logged, so type initialization still succeeds. If the
                // override does not take effect, Width is never coerced to FixedWidth.
                WidthProperty.OverrideMetadata(typeof(FixedWidthColumn), new FrameworkPropertyMetadata(null, new CoerceValueCallback(OnCoerceWidth)));
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets FixedWidth Property of the GridViewColumn
        /// </summary>
        public double FixedWidth
        {
            get
            {
                return (double)this.GetValue(FixedWidthProperty);
            }

            set
            {
                this.SetValue(FixedWidthProperty, value);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method to coerce width.
        /// </summary>
        /// <param name="o">dependency object</param>
        /// <param name="baseValue">object</param>
        /// <returns>object</returns>
        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            try
            {
                FixedWidthColumn c = o as FixedWidthColumn;
                if (c != null)
                {
                    // Every Width assigned to this column, including one from dragging the header,
                    // is replaced by FixedWidth.
                    return c.FixedWidth;
                }

                return baseValue;
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }

        /// <summary>
        /// Method to handle FixedWidthChanged callback
        /// </summary>
        /// <param name="o">dependency object</param>
        /// <param name="e">event arguments</param>
        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FixedWidthColumn c = o as FixedWidthColumn;
                if (c != null)
                {
                    // This forces Width to be coerced again so a new FixedWidth shows at once.
                    // Without it, the change would wait for the next Width assignment.
                    c.CoerceValue(WidthProperty);
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }
        #endregion
    }
}
