namespace Telbeno.Lmo.Common.LmoConstants
{
    /// <summary>
    /// Numbers the browser's zoom works with
    /// </summary>
    public static class LmoConstant
    {
        /// <summary>
        /// The zoom of the pane in percent that shows text at its normal size
        /// </summary>
        public const double ValueHundred = 100;

        /// <summary>
        /// The browser's text size for the normal zoom, from 0 (smallest) to 4 (largest)
        /// </summary>
        public const double Two = 2;
    }
}
