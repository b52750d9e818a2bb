using System.Collections.Specialized;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;

namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// Saves the user's preferences with the service, and in the user's folder for the next start
    /// </summary>
    public class UserPreferenceManager
    {
        public void SaveUserPreferenceToDb(string preferences)
        {
            XDocument.Parse(preferences).Save(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + Preferences.FileName);
            ServiceRequest.Post("preferences", new NameValueCollection { { "preferences", preferences } });
        }
    }
}
