using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Functions shared by the gadgets
    /// </summary>
    public static class CommonFunctions
    {
        private static readonly ResourceManager s_resources = new ResourceManager("Telbeno.Lmo.Gadgets.Properties.Resources", typeof(CommonFunctions).Assembly);

        // The key and vector with which the installer encrypts the service keys kept in the configuration
        private static readonly byte[] s_key = Encoding.ASCII.GetBytes("Telbeno.Lmo.Gadgets.Settings.Key");
        private static readonly byte[] s_vector = Encoding.ASCII.GetBytes("Telbeno.Lmo.IV16");

        /// <summary>
        /// The cookie in which the research service keeps the user's sign-in
        /// </summary>
        public const string RememberCookieName = "LNRememberMe";

        // The request id the research service takes for the practical guidance (LPA) pages
        private const string GeneralRequestId = "1000516";
        private const string LpaRequestId = "1000522";

        /// <summary>
        /// The value of the sign-in cookie among the cookies of the research service, or empty when the user is not signed in
        /// </summary>
        public static string GetRememberCookie(CookieContainer cookies)
        {
            Uri domain = new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl"));
            Cookie cookie = cookies == null ? null : cookies.GetCookies(domain)[RememberCookieName];
            return cookie == null ? string.Empty : Uri.UnescapeDataString(cookie.Value);
        }

        /// <summary>
        /// The parts of the sign-in: request id, application id, session id, user id and add-in version
        /// (empty strings when the user is not signed in)
        /// </summary>
        public static string[] GetTokens(string rememberCookie)
        {
            string[] tokens = (rememberCookie ?? string.Empty).Split('|');
            return tokens.Concat(Enumerable.Repeat(string.Empty, Math.Max(0, 5 - tokens.Length))).ToArray();
        }

        /// <summary>
        /// The parts of the sign-in, with the request id of the practical guidance pages
        /// </summary>
        public static string[] GetLPATokens(string rememberCookie)
        {
            string[] tokens = GetTokens(rememberCookie);
            tokens[0] = tokens[0].Replace(GeneralRequestId, LpaRequestId);
            return tokens;
        }

        /// <summary>
        /// Decrypts a value of the configuration, stored as base64 of its AES encryption
        /// </summary>
        /// <exception cref="CryptographicException">the value was not encrypted with the configuration's key</exception>
        public static string Decrypt(string encrypted)
        {
            byte[] cipher;
            try
            {
                cipher = Convert.FromBase64String(encrypted);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("The value is not encrypted.", ex);
            }
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(s_key, s_vector))
            using (var stream = new CryptoStream(new MemoryStream(cipher), decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets a string of the add-in's resources, or the name itself when there is none
        /// </summary>
        public static string GetFromResource(string name)
        {
            try
            {
                return s_resources.GetString(name) ?? name;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return name;
            }
        }
    }
}
