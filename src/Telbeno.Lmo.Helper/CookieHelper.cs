using System;
using System.IO;
using System.Linq;
using System.Net;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The cookies the research service set for the user (its sign-in among them), kept in Cookies.txt in the user's folder
    /// </summary>
    public static class CookieHelper
    {
        private const string FileName = "Cookies.txt";
        private static readonly object _lock = new object();

        /// <summary>
        /// The cookies that go with requests to the address
        /// </summary>
        public static CookieContainer GetUriCookieContainer(Uri uri)
        {
            var container = new CookieContainer();
            lock (_lock)
            {
                foreach (string line in File.Exists(Path) ? File.ReadAllLines(Path) : new string[0])
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3 && Uri.Compare(new Uri(parts[0]), uri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        container.Add(uri, new Cookie(parts[1], parts[2]));
                    }
                }
            }
            return container;
        }

        /// <summary>
        /// Keeps a cookie for the server of the address, replacing one of the same name
        /// </summary>
        public static void SetCookie(Uri uri, string name, string value)
        {
            try
            {
                lock (_lock)
                {
                    string server = uri.GetLeftPart(UriPartial.Authority);
                    var lines = (File.Exists(Path) ? File.ReadAllLines(Path) : new string[0])
                        .Where(l => !l.StartsWith(server + "\t" + name + "\t", StringComparison.OrdinalIgnoreCase))
                        .Concat(new[] { server + "\t" + name + "\t" + value });
                    File.WriteAllLines(Path, lines);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private static string Path
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + FileName; }
        }
    }
}
