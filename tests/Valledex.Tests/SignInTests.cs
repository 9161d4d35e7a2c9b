/*
 * Tests sign-in through the login form: the autologin page and badge counts after success, the
 * server's reason on refusal, an unreachable portal, a Login button kept disabled by empty fields,
 * the bar buttons, landing pages that grey the bar out, and logout.
 */
using Android.Webkit;
using Xunit;

namespace Valledex.Tests
{
    public class SignInTests : AppTests
    {
        [Fact]
        public void SignInLoadsTheAutologinPageWithTheAccountsCounts()
        {
            string screen = StartSignedIn();
            // The token is 32 uppercase hex characters, followed by a non-empty device token.
            Assert.Matches($"webview WebView {Portal}/members/autologin.aspx\\?token=[0-9A-F]{{32}}&devicetoken=\\w+ visible", screen);
            Assert.Contains("homeImageView Button \"Home\"\n", screen);
            // The notification count of 3 is shown, while a message count of 0 hides its badge.
            Assert.Contains("badgeNotification TextView \"3\"\n", screen);
            Assert.Contains("badgeMessage TextView \"0\" gone", screen);
            // No line starting with anr may appear, so the sign-in did not leave the app not
            // responding.
            Assert.DoesNotContain("\nanr ", screen);

            // Signing in from an unregistered device through the registration screen's login
            // button gives a greyed, disabled Home and a hidden badge, unlike the registered case
            // above.
            Boot().Start();
            Run("tap buttonDriverLogin");
            screen = SignIn("ana", "secret1");
            Assert.Contains("/members/autologin.aspx?token=", screen);
            Assert.Contains("homeImageView Button \"Home\" gray disabled", screen);
            Assert.Contains("logoutImageView Button \"Exit\"", screen);
            Assert.Contains("badgeNotification TextView \"3\" gone", screen);
        }

        [Theory]
        [InlineData("ana", "wrong", "dialog \"invalid_grant\" \"The user name or password is incorrect.\"")]
        [InlineData("ben", "secret2", "dialog \"Login Problem\" \"Mobile LogIn Not Supported.\"")]
        [InlineData("cleo", "secret3", "dialog \"Warning\" \"In order to log in")]
        public void RefusedSignInShowsTheServersReason(string username, string password, string dialog)
        {
            BootRegistered().Start();
            string screen = SignIn(username, password);
            Assert.Contains(dialog, screen);
            // On refusal the web view is left empty but visible, and OK returns to the form.
            Assert.Contains("webview WebView  visible", screen);
            Assert.StartsWith("== LoginActivity", Run("press OK"));
        }

        [Fact]
        public void SignInWithoutThePortalShowsLoginError()
        {
            // A loopback port with no server makes sign-in fail with the generic login error.
            BootAgainst(FreeUrl()).Start();
            Run("tap buttonDriverLogin");
            string screen = SignIn("ana", "secret1");
            Assert.Contains("dialog \"Login error\" \"Please Check your credential and try again.\"", screen);
            Assert.Contains("webview WebView  visible", screen);
            Assert.StartsWith("== LoginActivity", Run("press OK"));
        }

        [Fact]
        public void EmptyFieldKeepsLoginDisabled()
        {
            BootRegistered().Start();
            // A blank or whitespace-only field keeps Login disabled, whichever field is filled
            // first.
            Assert.Contains("\"Login\" disabled", Run("type username ana", "type password  "));
            Assert.Contains("\"Login\" disabled", Run("type password secret1", "type username "));
        }

        [Fact]
        public void BarButtonsLoadTheirPagesAndFetchTheCountsAgain()
        {
            StartSignedIn();
            foreach (var (button, path) in new[] { ("homeImageView", "/members/default.aspx"), ("messageImageView", "/components/messagecenter/index.aspx"),
                ("notificationImageView", "/components/notifications/index.aspx"), ("moreImageView", "/members/more.aspx") })
            {
                // Marking the token expired before each tap shows that the page still loads, while
                // the counts come back empty and the badge is hidden.
                MainActivity.AccessToken = "expired";
                string screen = Run("tap " + button);
                Assert.Contains($"webview WebView {Portal}{path} visible", screen);
                Assert.Contains("badgeNotification TextView \"\" gone", screen);
            }
        }

        [Theory]
        [InlineData("12272E779BF85292CB45FA5B740D88FB")]
        [InlineData("4D8EB7A1E09569C09126E2726BDDC622")]
        public void LandingPagesGreyTheBarOut(string page)
        {
            // These f values select landing pages on which More is greyed and disabled while Exit
            // stays available.
            string screen = Deeplink(Portal + "/members/autologin.aspx?f=" + page);
            Assert.Contains("moreImageView Button \"More\" gray disabled", screen);
            Assert.Contains("logoutImageView Button \"Exit\"", screen);
        }

        [Fact]
        public void LogoutClearsTheSessionAndLeadsToSignIn()
        {
            Deeplink();
            CookieManager.Instance.SetCookie(Portal, "session=1");
            string screen = Run("tap logoutImageView");
            Assert.StartsWith("== LoginActivity", screen);
            Assert.Contains("toast Logging Out...", screen);
            // Logout clears the cache and the portal's cookies, and resuming the app afterwards
            // stays on the login screen.
            Assert.Contains("cache cleared", screen);
            Assert.Null(CookieManager.Instance.GetCookie(Portal));
            Assert.StartsWith("== LoginActivity", Run("home", "resume"));
        }
    }
}
