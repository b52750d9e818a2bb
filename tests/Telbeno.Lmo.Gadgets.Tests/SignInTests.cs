/*
 * Tests sign-in through the remember cookie stored for the configured cookie domain. Tokens reads
 * that cookie and splits it: index 2 holds the session id and index 3 the user name. The test
 * removes the cookie file, signs in twice, and checks that the first sign-in creates a session and
 * raises OnUserChanged once. The second sign-in reuses the same session.
 */
using System;
using System.IO;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Preferences;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class SignInTests
    {
        private static string[] Tokens()
        {
            return CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(
                new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
        }

        [Fact]
        public void AUserWithoutASessionIsSignedInOnceAndKeepsTheSession()
        {
            // Deleting the cookie file leaves no saved session, so the sign-in below has to create
            // one.
            File.Delete(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "Cookies.txt");
            Assert.Equal("", Tokens()[2]);
            int changes = 0;
            // Counts how many times the user changes across both sign-ins. One change means the
            // second call did not sign in again.
            EventHandler<EventArgs> changed = (s, e) => changes++;
            PreferencesDialogHelper.Current.OnUserChanged += changed;
            try
            {
                Assert.True(PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false));
                string session = Tokens()[2];
                Assert.NotEqual("", session);
                Assert.Equal(session, Lmo.Helper.Preferences.Current.LNSessionId);
                Assert.Equal(Environment.UserName, Tokens()[3]);

                Assert.True(PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false));
                Assert.Equal(session, Tokens()[2]);
                Assert.Equal(1, changes);
                Assert.Equal("1000522", CommonFunctions.GetLPATokens(string.Join("|", Tokens()))[0]);
            }
            finally
            {
                // The helper is a shared singleton, so the handler is removed even when an
                // assertion fails. Otherwise it would keep counting during other tests.
                PreferencesDialogHelper.Current.OnUserChanged -= changed;
            }
        }
    }
}
