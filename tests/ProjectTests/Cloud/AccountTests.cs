/*
 * Covers account flows through the app's profile panels against a CloudStandIn, an HTTP server
 * whose Address a test also posts to. Each test opens one with a CloudApp on a temp folder, works
 * panel fields and buttons directly, and reads results from alerts, panel texts, the active
 * profile and files. CloudApp's helpers wait for asynchronous answers (Until, Alert) and run
 * sign-up and sign-in, while the cloud counts and returns sent mail and marks accounts verified.
 * Apps started on the same folder share it, so a later app sees the profiles, saved tokens and
 * dive stores that an earlier one wrote.
 */
using System.IO;
using Assets.Scripts.Persistence.LocalCache;
using System.Linq;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Common;
using UnityEngine;
using Xunit;
using ProjectTests.LocalStore;

namespace ProjectTests.Cloud
{
    /// <summary>Accounts (A13) through the profile menu and ProfileController against the cloud stand-in.</summary>
    [Collection("Engine")]
    public class AccountTests
    {
        private const string Email = "diver@example.org";
        /// <summary>
        /// xUnit makes a new instance per test, so the apps of one test share this folder and other
        /// tests use their own.
        /// </summary>
        private readonly string _folder = ConsoleProcess.TempFolder();

        [Fact]
        public void RegisterResendVerificationVerifyAndSignIn()
        {
            using (var cloud = new CloudStandIn())
            using (var app = new CloudApp(_folder))
            {
                app.View.DesktopProfileMenuController.Open();
                // The address is typed in mixed case, and the login field later holds the
                // lowercase Email, so registration lowercases it.
                app.LoginPanel.EmailInputField.text = "Diver@Example.org";
                app.LoginPanel.RegisterButton.onClick.Invoke();
                var register = app.LoginPanel.RegisterPanelController;
                Assert.True(register.gameObject.activeSelf);
                register.PasswordInputField.text = "secret";
                register.ConfirmPasswordInputField.text = "secret";
                // Both password fields match, so registration goes through and the panel returns
                // to login.
                register.RegisterButton.onClick.Invoke();
                app.Alert(RegisterPanelController.REGISTERED_TITLE_STRING);
                Assert.True(app.LoginPanel.gameObject.activeSelf);
                Assert.Equal(Email, app.LoginPanel.EmailInputField.text);

                // Not verified yet: the panel offers to send the mail again.
                app.SignIn(Email, "secret");
                // Signing in before verification gives a Not yet verified alert. Affirming it
                // resends the mail, so two verification mails count: the one from registration and
                // the resend.
                app.Alert("Not yet verified").AffirmativeButtonClicked();
                app.Alert("Email Sent");
                Assert.Equal(2, cloud.MailCount("verification mail to " + Email));

                // Verify marks the account verified at the cloud, so the same sign-in now
                // succeeds.
                cloud.Verify(Email);
                app.SignIn(Email, "secret");
                Assert.Equal("Successfully logged in.", app.LoginPanel.FeedbackTextForUser.text);
                var profile = app.UserProfiles.GetLastActiveUser();
                Assert.Equal(Email, profile.Username);
                Assert.True(profile.IsWorkingOnline);
                Assert.False(string.IsNullOrEmpty(profile.IdentityId));
                // The session token is saved in PlayerPrefs under savedAuthToken_ plus the
                // address, and the profile's store is created in a folder named by the address.
                Assert.Equal(profile.Token, PlayerPrefs.GetString("savedAuthToken_" + Email));
                Assert.True(File.Exists(Path.Combine(_folder, Email, "TordefenDesktop.db")));
                // The header and the logged-in panel update later, so they are polled.
                app.Until(() => app.View.UsernameText.text == Email);
                app.Until(() => app.View.DesktopProfileMenuController.LoggedInProfilePanel.gameObject.activeSelf);
            }
        }
    

        [Fact]
        public void WrongPasswordAndUnknownUserGetTheirMessages()
        {
            using (var cloud = new CloudStandIn())
            using (var app = new CloudApp(_folder))
            {
                app.SignUp(cloud, Email, "secret");
                app.SignIn(Email, "wrong");
                // A wrong password gets the error 2 message and an unknown address the error 1
                // message; neither sign-in leaves the guest.
                Assert.Contains("[Error: 2] I'm sorry, but the password you entered is incorrect.", app.LoginPanel.FeedbackTextForUser.text);
                app.SignIn("nobody@example.org", "secret");
                Assert.Contains("[Error: 1] I'm sorry, but the email entered was not found.", app.LoginPanel.FeedbackTextForUser.text);
                Assert.True(app.UserProfiles.GetLastActiveUser().IsGuest);
            }
        }

        [Fact]
        public void ForgottenPasswordIsResetAndTheOldSessionExpires()
        {
            using (var cloud = new CloudStandIn())
            {
                using (var app = new CloudApp(_folder))
                {
                    app.SignUp(cloud, Email, "secret");
                    app.SignIn(Email, "secret");
                    Assert.True(app.UserProfiles.GetLastActiveUser().IsWorkingOnline);
                }

                // Another device: the user, not signed in there, has forgotten the password.
                using (var app = new CloudApp(ConsoleProcess.TempFolder()))
                {
                    // A new folder has no saved profile, so this app is not signed in. The
                    // recovery panel takes the address from the login field.
                    app.View.DesktopProfileMenuController.Open();
                    app.LoginPanel.EmailInputField.text = Email;
                    app.LoginPanel.ForgotPasswordButton.onClick.Invoke();
                    var recover = app.LoginPanel.RecoverPasswordPanelController;
                    Assert.Equal(Email, recover.EmailInputField.text);
                    recover.SendButton.onClick.Invoke();
                    app.Alert(RecoverPasswordPanelController.RECOVER_SENT_TITLE_STRING);
                    // The reset code is the last space-separated word of the mail.
                    var code = cloud.Mail("password reset mail to " + Email).Split(' ').Last();
                    using (var http = new System.Net.Http.HttpClient())
                    {
                        var body = new System.Net.Http.StringContent("{\"email\":\"" + Email + "\",\"code\":\"" + code + "\",\"password\":\"new secret\"}", System.Text.Encoding.UTF8, "application/json");
                        // The reset is posted straight to the cloud's /auth/reset.
                        // EnsureSuccessStatusCode throws on a non-success status, which fails the
                        // test.
                        http.PostAsync(cloud.Address + "/auth/reset", body).Result.EnsureSuccessStatusCode();
                    }
                }

                // The first device's next start refreshes the saved session, which the reset ended.
                using (var app = new CloudApp(_folder))
                {
                    // failure starts at 0 and takes the code passed to the failure callback. Code
                    // 3 comes with the session-expired panel and a profile marked to log in again.
                    int failure = 0;
                    app.Profiles.DetermineActiveUser(profile => { }, (code, reason) => failure = code);
                    app.Until(() => failure != 0);
                    var expired = app.View.DesktopProfileMenuController.SessionExpiredPanelController;
                    app.Until(() => expired.gameObject.activeSelf);
                    Assert.Equal(3, failure);
                    Assert.True(app.UserProfiles.GetLastActiveUser().RequiresLoggingInAgain);
                    Assert.Equal(SessionExpiredPanelController.SESSION_EXPIRED_STRING, expired.FeedbackTextForUser.text);

                    // Signing in on the expired panel with the new password restores online work
                    // and clears that mark.
                    expired.PasswordInputField.text = "new secret";
                    expired.SignInButton.onClick.Invoke();
                    app.Until(() => app.View.DesktopProfileMenuController.LoggedInProfilePanel.gameObject.activeSelf);
                    Assert.True(app.UserProfiles.GetLastActiveUser().IsWorkingOnline);
                    Assert.False(app.UserProfiles.GetLastActiveUser().RequiresLoggingInAgain);
                }
            }
        }

        [Fact]
        public void LogOutToTheGuestThenSignInOfflineFromTheSavedProfile()
        {
            using (var cloud = new CloudStandIn())
            using (var app = new CloudApp(_folder))
            {
                app.SignUp(cloud, Email, "secret");
                app.SignIn(Email, "secret");
                var loggedIn = app.View.DesktopProfileMenuController.LoggedInProfilePanel;
                app.Until(() => loggedIn.gameObject.activeSelf);
                // Logging out switches to the guest but keeps the address in the login field.
                loggedIn.LogOutButton.onClick.Invoke();
                app.Until(() => app.LoginPanel.gameObject.activeSelf);
                Assert.True(app.UserProfiles.GetLastActiveUser().IsGuest);
                Assert.Equal(Email, app.LoginPanel.EmailInputField.text);
                Assert.Equal("guest", app.View.UsernameText.text);

                // The cloud stops before the offline sign-in, and the using block disposes it
                // again at the end.
                cloud.Dispose();
                // The scene's offline toggle (the panel treats an unassigned one as always online).
                app.LoginPanel.WorkOfflineToggle = new GameObject("offline").AddComponent<UnityEngine.UI.Toggle>();
                // An empty password signs in offline from the saved profile: the user is the
                // address, it is not working online, and the logged-in panel offers Go Online.
                app.SignIn(Email, "", online: false);
                var profile = app.UserProfiles.GetLastActiveUser();
                Assert.Equal(Email, profile.Username);
                Assert.False(profile.IsWorkingOnline);
                app.Until(() => loggedIn.gameObject.activeSelf && loggedIn.GoOnlineButton.gameObject.activeSelf);
            }
        }

        [Fact]
        public void GuestDivesAreImportedIntoTheSignedInProfile()
        {
            using (var cloud = new CloudStandIn())
            using (var app = new CloudApp(_folder))
            {
                // The guest's store gets one dive before sign-up, so sign-in offers to import it.
                var log = LocalStoreTests.Parse(42, new System.DateTime(2026, 1, 1, 9, 30, 0, System.DateTimeKind.Utc), new[] { 100, 250, 120 });
                app.LocalCache.AddOrUpdate(log);
                app.SignUp(cloud, Email, "secret");
                app.SignIn(Email, "secret");

                // Affirming the offer imports the dive. The completion alert counts one dive, and
                // the new profile's store holds exactly that dive.
                app.Alert(ProfileDialogues.IMPORT_DIVES_FROM_GUEST_TITLE).AffirmativeButtonClicked();
                var done = app.Alert(ProfileDialogues.IMPORT_DIVES_FROM_GUEST_COMPLETE_TITLE);
                Assert.Equal("1 dives were added/updated", done.bodyText.text);
                Assert.Equal(log.DiveID, app.LocalCache.GetDiveLogList().Single().DiveID);
                // The guest's store, read through GetDiveLogsWithNoRaw, is empty afterwards, so
                // the dive is taken out of the guest rather than copied.
                Assert.Empty(new DataService(ProfileDirectory.GetDataServicePath("guest")).GetDiveLogsWithNoRaw());
            }
        }
    }
}
