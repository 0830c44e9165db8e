using System.IO;
using System.Linq;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Common;
using UnityEngine;
using Xunit;

namespace ProjectTests.Cloud
{
    /// <summary>Accounts (A13) through the profile menu and ProfileController against the cloud stand-in.</summary>
    [Collection("Engine")]
    public class AccountTests
    {
        private const string Email = "diver@example.org";
        private readonly string _folder = ConsoleProcess.TempFolder();

        [Fact]
        public void RegisterResendVerificationVerifyAndSignIn()
        {
            using (var cloud = new CloudStandIn())
            using (var app = new CloudApp(_folder))
            {
                app.View.DesktopProfileMenuController.Open();
                app.LoginPanel.EmailInputField.text = "Diver@Example.org";
                app.LoginPanel.RegisterButton.onClick.Invoke();
                var register = app.LoginPanel.RegisterPanelController;
                Assert.True(register.gameObject.activeSelf);
                register.PasswordInputField.text = "secret";
                register.ConfirmPasswordInputField.text = "secret";
                register.RegisterButton.onClick.Invoke();
                app.Alert(RegisterPanelController.REGISTERED_TITLE_STRING);
                Assert.True(app.LoginPanel.gameObject.activeSelf);
                Assert.Equal(Email, app.LoginPanel.EmailInputField.text);

                // Not verified yet: the panel offers to send the mail again.
                app.SignIn(Email, "secret");
                app.Alert("Not yet verified").AffirmativeButtonClicked();
                app.Alert("Email Sent");
                Assert.Equal(2, cloud.MailCount("verification mail to " + Email));

                cloud.Verify(Email);
                app.SignIn(Email, "secret");
                Assert.Equal("Successfully logged in.", app.LoginPanel.FeedbackTextForUser.text);
                var profile = app.UserProfiles.GetLastActiveUser();
                Assert.Equal(Email, profile.Username);
                Assert.True(profile.IsWorkingOnline);
                Assert.False(string.IsNullOrEmpty(profile.IdentityId));
                Assert.Equal(profile.Token, PlayerPrefs.GetString("savedAuthToken_" + Email));
                Assert.True(File.Exists(Path.Combine(_folder, Email, "TordefenDesktop.db")));
                app.Until(() => app.View.UsernameText.text == Email);
                app.Until(() => app.View.DesktopProfileMenuController.LoggedInProfilePanel.gameObject.activeSelf);
            }
        }
    }
}
