/*
 * Tests sign-in through the login form and the ribbon, first bringing the shared add-in to a
 * signed-out state where needed. Each check reads counts from the helper's log before acting, so
 * that entries from earlier tests are not mistaken for new ones. The captcha case signs in on a
 * second Outlook, which leaves the fixture's own account untouched.
 */
using System.Windows.Forms;
using Xunit;

namespace QuataVik.Tests
{
    [Collection("host")]
    public class SignInTests
    {
        private readonly HostFixture _fixture;

        public SignInTests(HostFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Signing out only when signed in, because tests sharing the fixture may leave it either
        /// way.
        /// </summary>
        private void SignedOut()
        {
            if (_fixture.AddIn.GlobalData.Logined)
            {
                _fixture.SignOut();
            }
        }

        [Fact]
        public void LoginProcessFormSignsInAndTheRibbonFollows()
        {
            SignedOut();
            int subscriptions = HostFixture.Count(_fixture.HelperLog, "> SubUserSessionExpired");
            // The form is built and shown on the host's UI thread, and ShowDialog's result comes
            // back through Invoke.
            var result = (DialogResult)_fixture.Host.Explorer.Invoke(new System.Func<DialogResult>(() =>
            {
                using (var form = new LoginProcessForm(HostFixture.Account, "alice-pass", "", ""))
                {
                    return form.ShowDialog();
                }
            }));

            Assert.Equal(DialogResult.OK, result);
            Assert.True(_fixture.AddIn.GlobalData.Logined);
            string ribbon = _fixture.Host.Run("ribbon");
            Assert.Contains("buttonLogin \"Sign In\" disabled", ribbon);
            Assert.DoesNotContain("buttonSuggest \"Feedback\" disabled", ribbon);
            // A new subscription line in the helper's log shows that signing in started the
            // synchronizer.
            HostFixture.WaitFor(() => HostFixture.Count(_fixture.HelperLog, "> SubUserSessionExpired") > subscriptions, "the synchronizer to start");
        }

        [Fact]
        public void WrongPasswordShowsTheHelpersMessageAndStaysSignedOut()
        {
            SignedOut();
            _fixture.Host.Run("click buttonLogin");
            _fixture.Host.Run("set textBoxPassword wrong");
            _fixture.Host.Run("press buttonOK");
            // After the helper's error is dismissed, the sign-in dialog must still be open, so
            // cancel closes it.
            _fixture.WaitForDialog("The account or password is wrong.");
            _fixture.Host.Run("press OK");
            _fixture.WaitForDialog("Sign in to Minono");
            _fixture.Host.Run("press buttonCancel");

            Assert.False(_fixture.AddIn.GlobalData.Logined);
            // Removing "\r" lets the "\n" straight after the label match, which proves the button
            // is not marked disabled.
            Assert.Contains("buttonLogin \"Sign In\"\n", _fixture.Host.Run("ribbon").Replace("\r", ""));
        }

        [Fact]
        public void EmptyPasswordIsRefusedBeforeAnythingIsSent()
        {
            SignedOut();
            int logins = HostFixture.Count(_fixture.HelperLog, "> Login");
            _fixture.Host.Run("click buttonLogin");
            _fixture.Host.Run("press buttonOK");
            _fixture.WaitForDialog("Please enter your account and password.");
            _fixture.Host.Run("press OK");
            _fixture.WaitForDialog("Sign in to Minono");
            _fixture.Host.Run("press buttonCancel");
            // An unchanged count of login lines proves the empty password was refused locally.
            Assert.Equal(logins, HostFixture.Count(_fixture.HelperLog, "> Login"));
        }

        [Fact]
        public void CaptchaAccountSignsInWithTheRightCodeOnly()
        {
            // bob's own Outlook, so that the add-in here keeps its account
            int captchas = HostFixture.Count(_fixture.HelperLog, "> GetCaptcha");
            using (var outlook = new OtherOutlook(_fixture, "bob@minono.example", ""))
            {
                outlook.Say("click buttonLogin");
                outlook.Say("set textBoxPassword bob-pass");
                outlook.Say("press buttonOK");
                // The first attempt without a code brings the prompt, and then the picture must
                // appear.
                outlook.WaitForDialog("Please enter the code shown in the picture.");
                outlook.Say("press OK");
                outlook.WaitForDialog("PictureBox pictureBoxCaptcha: image");

                outlook.Say("set textBoxCaptcha AAAA");
                outlook.Say("press buttonOK");
                outlook.WaitForDialog("The code is wrong.");
                outlook.Say("press OK");
                // the picture is drawn again for the next session
                HostFixture.WaitFor(() => HostFixture.Count(_fixture.HelperLog, "> GetCaptcha") == captchas + 2, "the next captcha");

                outlook.Say("set textBoxCaptcha K7PX");
                outlook.Say("press buttonOK");
                HostFixture.WaitFor(() => outlook.Say("ribbon").Contains("buttonLogin \"Sign In\" disabled"), "bob's sign-in");
            }
            // The helper's data names the second Outlook's account as the one signed in.
            Assert.Equal("bob@minono.example", (string)_fixture.HelperData["signedIn"]);
        }
    }
}
