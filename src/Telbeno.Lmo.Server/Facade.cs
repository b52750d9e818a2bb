using Telbeno.Lmo.Preferences;

namespace Telbeno.Lmo.Server
{
    /// <summary>
    /// What the screens of the pane reach of the user's data and session
    /// </summary>
    public class Facade
    {
        private static readonly Facade _current = new Facade();

        private readonly IUserStorageAreaProvider m_userStorageArea = new UserStorageArea();

        public static Facade Current
        {
            get { return _current; }
        }

        public IUserStorageAreaProvider UserStorageArea
        {
            get { return m_userStorageArea; }
        }

        /// <summary>
        /// Checks the user's session with the research service, signing the user in when it has none
        /// </summary>
        /// <returns>whether the user is signed in</returns>
        public bool ExecuteValidateAndOpenForms(bool showPreferences)
        {
            return PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(showPreferences);
        }
    }
}
