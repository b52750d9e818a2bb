/*
 * Finds the icon Windows shows for a file extension and caches it per extension, ignoring case, so
 * ".DOCX" and ".docx" share one entry. ReadIcon follows the registry under HKEY_CLASSES_ROOT. The
 * extension's default value names a ProgId, and that ProgId's DefaultIcon value gives a file and
 * an optional icon index. The icon is turned into a frozen WPF bitmap. A missing key, value or
 * file, or any exception, gives null.
 */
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
                // Null results are stored too, so an extension with no icon is looked up in the
                // registry only once.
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
                        // A value such as "\"C:\\Tools\\app.exe\",1" splits into the quoted path
                        // and "1". The quotes are trimmed and environment variables in the path
                        // expanded.
                        string[] parts = location == null ? null : location.Split(',');
                        string file = parts == null ? null : Environment.ExpandEnvironmentVariables(parts[0].Trim('"'));
                        if (file == null || !File.Exists(file))
                        {
                            return null;
                        }
                        // a library holds many icons: the type's own is the one of the index after the comma
                        IntPtr[] indexed = new IntPtr[1];
                        int index;
                        // The && chain sets index before it is used. When there is no index, it
                        // does not parse, or no icon is extracted, the icon associated with the
                        // file itself is used instead.
                        bool fromLibrary = parts.Length > 1 && int.TryParse(parts[1].Trim(), out index) && Helper.NativeMethods.ExtractIconEx(file, index, indexed, null, 1) > 0 && indexed[0] != IntPtr.Zero;
                        try
                        {
                            using (Icon fileIcon = fromLibrary ? Icon.FromHandle(indexed[0]) : Icon.ExtractAssociatedIcon(file))
                            {
                                BitmapSource image = Imaging.CreateBitmapSourceFromHIcon(fileIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                                // A frozen bitmap can be used from any thread and shared from the
                                // cache.
                                image.Freeze();
                                return image;
                            }
                        }
                        finally
                        {
                            // Icon.FromHandle does not own the handle from ExtractIconEx, so it is
                            // destroyed here once the bitmap has been made.
                            if (fromLibrary)
                            {
                                Helper.NativeMethods.DestroyIcon(indexed[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged; null goes into the cache like any missing icon.
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
