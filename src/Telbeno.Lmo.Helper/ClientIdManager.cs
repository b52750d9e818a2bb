namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// The client id the user bills research to, kept in the preferences
    /// </summary>
    public static class ClientIdManager
    {
        /// <summary>
        /// The client id, or empty when the user has given none
        /// </summary>
        public static string RetrieveClientIdValue()
        {
            var element = Preferences.Current.UserPreferencesElement.Element("clientid");
            return element == null ? string.Empty : (string)element.Attribute("value") ?? string.Empty;
        }
    }
}
