/*
 * Builds shared gadget helpers: a small vertical separator line, a lookup of the Office colour
 * theme, and a usage-instrumentation call. GetOfficeTheme first reads the current-user "Theme"
 * value under the 14.0 and then the 12.0 Common keys. If neither holds a usable theme, it falls
 * back to the caller's version string, or to one read from the machine's uninstall entries by
 * GetOfficeVersionFromRegistry. GetOfficeThemeFromOfficeVersion then maps that string to a Theme.
 * Every public helper writes failures to AddInTrace and returns null, Default or nothing instead
 * of throwing.
 */
#pragma warning disable 1591

using System;
using System.Windows;
using System.Windows.Shapes;
using System.Globalization;
using Telbeno.Lmo.Common;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets.Common
{
    /// <summary>
    /// Helper class for Gadgets
    /// </summary>
    public static class GadgetHelper
    {


        /// <summary>
        /// Each call returns a new 16-unit-tall vertical line, running from Y -8 to 8 at X 0,
        /// left-aligned with 10 units of space on each side and 8 on top. It returns null if any
        /// step throws, so a caller that adds it to a panel must allow for null.
        /// </summary>
        public static Line Separator ()
        {
            try
            {
                Line separator = new Line();
                separator.StrokeThickness = 1;
                // A resource reference is looked up dynamically, so the stroke brush follows later
                // changes to that resource key instead of being fixed when the line is built.
                separator.SetResourceReference(Line.StrokeProperty, "LmoGadgets:GadgetResourceKeys.SeparatorForeground");
                separator.X1 = 0;
                separator.Y1 = -8;
                separator.X2 = 0;
                separator.Y2 = 8;
                separator.HorizontalAlignment = HorizontalAlignment.Left;
                separator.VerticalAlignment = VerticalAlignment.Center;
                separator.Margin = new Thickness(10, 8, 10, 0);
              
                return separator;


            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
            
        }
               /// <summary>
        /// This method will return current office theme
        /// </summary>
        /// <param name="officeVersion"> officeVersion without dll extension</param>
        /// <returns></returns>
        public static Theme GetOfficeTheme(ref string officeVersion)
        {
            // This is the starting result. The TryParse calls below write to the same variable, so
            // if an exception is caught later, the returned value is whatever the last parse left
            // there.
            var officeFileVersion = Theme.Default;
            try
            {
              

                // There is a scenario where the Theme is set to NONE deliberately
                // at registry so theme will return as null object and we end up
                // in calling Office2007 theme instead of Office2010 theme
                var objectThemeValue = Registry.GetValue(
                    @"HKEY_CURRENT_USER\Software\Microsoft\Office\14.0\Common", "Theme", Theme.Default);
                // A missing value name gives back the boxed Theme.Default and a missing key gives
                // null, and neither is an int, so both are skipped. A value is used only when it
                // is a DWORD that parses to a Theme other than Default.
                if (objectThemeValue is int && Enum.TryParse<Theme>(objectThemeValue.ToString(), out officeFileVersion) && Theme.Default != officeFileVersion)
                {
                    // officeVersion is passed by ref, so the caller also learns which version key
                    // supplied the theme.
                    officeVersion = "14.0";
                    return officeFileVersion;
                }

   
                // There is a scenario where the Theme is set to NONE deliberately
                // at registry so theme will return as null object and we end up
                // in calling Office2007 theme instead of Office2010 theme
                objectThemeValue = Registry.GetValue(
                    @"HKEY_CURRENT_USER\Software\Microsoft\Office\12.0\Common", "Theme", Theme.Default);
                if (objectThemeValue is int && Enum.TryParse<Theme>(objectThemeValue.ToString(), out officeFileVersion) && Theme.Default != officeFileVersion)
                {
                    officeVersion = "12.0";

                    return officeFileVersion;
                }
                // A version the caller already supplied is kept. Only a null or empty one triggers
                // the uninstall-key lookup, and that lookup can itself return null.
                if (string.IsNullOrEmpty(officeVersion))
                {
                    officeVersion = GetOfficeVersionFromRegistry();
                }

                // If no version was found, this receives null, which maps to Office2010.
                return GetOfficeThemeFromOfficeVersion(officeVersion);
            }
            catch (ArgumentException ae)
            {
              AddInTrace.WriteException(ae);
               
            }
            catch (System.Security.SecurityException se)
            {
              
                AddInTrace.WriteException(se);
            }
            catch (System.IO.IOException ie)
            {
                AddInTrace.WriteException(ie);
            }
            // Reached only after one of the registry exceptions above was caught and traced.
            return officeFileVersion;
        }
        /// <summary>
        /// Maps a version string to a theme: "14.0" gives Office2010, "12.0" gives Office2007, and
        /// any other string, including null, also gives Office2010.
        /// </summary>
        public static Theme GetOfficeThemeFromOfficeVersion(string officeVersion)
        {
            try
            {

                switch (officeVersion)
                {
                    case "14.0":
                        return Theme.Office2010;

                    case "12.0":
                        return Theme.Office2007;

                    default:
                    return Theme.Office2010;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return Theme.Default;
            }
            


        }

        /// <summary>
        /// Sends one instrumentation record built from functionality, category and the host
        /// application's type name. If the container, its Notifier or the Notifier's DocProperties
        /// is null, it traces an error and sends nothing. Exceptions are traced and not rethrown.
        /// </summary>
        public static void InstrumentGadgetLog(string functionality, string category, PageContainer gadgetContainer)
        {
            try
            {
                if (gadgetContainer == null || gadgetContainer.Notifier == null || gadgetContainer.Notifier.DocProperties == null)
                {
                    AddInTrace.WriteError("GadgetHelper::InstrumentGadgetLog - Unable to instrument log since gadget container is null.");
                }
                else
                {
                    string applicationType = null;

                    // viewerType will be none in ELD case. Hence use container directly
                    if (gadgetContainer.ViewerType == ApplicationType.None)
                    {
                        applicationType = gadgetContainer.Notifier.DocProperties.AppType.ToString();
                    }
                    else
                    {
                        applicationType = gadgetContainer.ViewerType.ToString();
                    }

                    // If Application type is OfficeAppType.OfficeApplication then convert it to OfficeAppType.Word
                    // Currently 'Instrumentation Model' won't accept this value.
                    if (applicationType.Equals(OfficeAppType.OfficeApplication.ToString()))
                    {
                        applicationType = OfficeAppType.Word.ToString();
                    }

                    // The application type is passed as an enum name string, after the
                    // OfficeApplication-to-Word substitution above.
                    Instrumentation.Current.InstrumentLog(Helper.InstrumentationHelper.PrepareInstrumentationData(
                        functionality, category, applicationType));
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
          
        }
        /// <summary>
        /// Probes each uninstall key in array order, native view first, and stops at the first one
        /// whose VersionMajor is a DWORD. It then reads VersionMinor from that same key and formats
        /// them, for example 14 and 0 give "14.0". It returns null when no key matches, when the
        /// minor value is missing, or when a registry exception is traced.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private static string GetOfficeVersionFromRegistry()
        {
            var majorVersion = -1;
            var minorVersion = -1;
            string returnVersion = null;
            string registryPath = null;
            object value = null;

            var versionKeyPathOffice32Word = new[]
                    {
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001B-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001B-0409-1000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90120000-001B-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001A-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001A-0409-1000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{90120000-001A-0409-0000-0000000FF1CE}" 
                    };

            var versionKeyPathOffice32Wow6432WordReg = new[]
                    {
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001B-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001B-0409-1000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90120000-001B-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001A-0409-0000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90140000-001A-0409-1000-0000000FF1CE}",
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{90120000-001A-0409-0000-0000000FF1CE}" 
                    };

            try
            {

                foreach (var keyPath in versionKeyPathOffice32Word)
                {
                    // An absent value returns the -1 default and an absent key returns null.
                    // Either way majorVersion stays -1 and the loop moves to the next path.
                    value = Registry.GetValue(keyPath, "VersionMajor", -1);

                    if (value is Int32)
                    {
                        majorVersion = (int)value;
                    }

                    if (majorVersion != -1)
                    {
                        registryPath = keyPath;
                        break;
                    }
                }

                // The Wow6432Node list, the 32-bit registry view on 64-bit Windows, is searched
                // only when the native list found nothing.
                if (majorVersion == -1)
                {
                    foreach (var keyPath in versionKeyPathOffice32Wow6432WordReg)
                    {
                        value = Registry.GetValue(keyPath, "VersionMajor", -1);

                        if (value is Int32)
                        {
                            majorVersion = (int)value;
                        }

                        if (majorVersion != -1)
                        {
                            registryPath = keyPath;
                            break;
                        }

                    }
                }

                if (majorVersion != -1)
                {
                    // registryPath is always set whenever majorVersion is not -1, so the minor
                    // version comes from the same key that gave the major.
                    value = Registry.GetValue(registryPath, "VersionMinor", -1);

                    if (value is Int32)
                    {
                        minorVersion = (int)value;
                    }
                }

                if (majorVersion != -1 && minorVersion != -1)
                {
                    // The dot is literal in the format string and both parts are integers, so the
                    // current culture does not change the output shape.
                    returnVersion = string.Format(CultureInfo.CurrentCulture, "{0}.{1}", majorVersion, minorVersion);
                }
            }
            catch (ArgumentException ae)
            {
                AddInTrace.WriteException(ae);
            }
            catch (System.Security.SecurityException se)
            {
                AddInTrace.WriteException(se);
            }
            catch (System.IO.IOException ie)
            {
                AddInTrace.WriteException(ie);
            }

            return returnVersion;
        }
    }
}
#pragma warning restore 1591
