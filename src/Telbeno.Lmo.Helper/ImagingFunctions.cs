using System;
using System.IO;
using System.Windows.Media.Imaging;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Images of the page definitions, which carry them as base64
    /// </summary>
    public static class ImagingFunctions
    {
        /// <summary>
        /// The image that the base64 text holds, or null when it holds none
        /// </summary>
        public static BitmapSource DecodeBase64Image(string base64)
        {
            if (string.IsNullOrWhiteSpace(base64))
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
