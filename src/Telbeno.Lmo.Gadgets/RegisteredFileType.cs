using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// The icons Windows shows for the types of files, as registered
    /// </summary>
    public class RegisteredFileType
    {
        private readonly Dictionary<string, ImageSource> m_icons = new Dictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The icon of the files with the extension (".docx"), or null when none is registered
        /// </summary>
        public ImageSource ShowIcon(string extension)
        {
            ImageSource icon;
            if (!m_icons.TryGetValue(extension, out icon))
            {
                icon = m_icons[extension] = ReadIcon(extension);
            }
            return icon;
        }

        private static ImageSource ReadIcon(string extension)
        {
            try
            {
                using (RegistryKey type = Registry.ClassesRoot.OpenSubKey(extension))
                {
                    string progId = type == null ? null : type.GetValue(string.Empty) as string;
                    using (RegistryKey defaultIcon = progId == null ? null : Registry.ClassesRoot.OpenSubKey(progId + "\\DefaultIcon"))
                    {
                        string location = defaultIcon == null ? null : defaultIcon.GetValue(string.Empty) as string;
                        string file = location == null ? null : Environment.ExpandEnvironmentVariables(location.Split(',')[0].Trim('"'));
                        if (file == null || !File.Exists(file))
                        {
                            return null;
                        }
                        using (Icon fileIcon = Icon.ExtractAssociatedIcon(file))
                        {
                            BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(fileIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                            image.Freeze();
                            return image;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
