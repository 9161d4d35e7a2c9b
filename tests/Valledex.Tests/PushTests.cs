/*
 * Checks push notifications: with a signed-in session tapping one opens the notifications page,
 * and without one the app opens its first screen.
 */
using Xunit;

namespace Valledex.Tests
{
    public class PushTests : AppTests
    {
        [Fact]
        public void NotificationOpensTheNotificationsPage()
        {
            string screen = StartSignedIn();
            // Sign-in must have set a device token and sent it in the autologin URL.
            Assert.NotEqual("", LoginActivity.DeviceToken);
            Assert.Contains("&devicetoken=" + LoginActivity.DeviceToken + " ", screen);
            Assert.Contains("notification \"Appointment\" \"Your visit is tomorrow\"", Run("push Appointment|Your visit is tomorrow"));
            screen = Run("notification");
            Assert.Contains($"webview WebView {Portal}/components/notifications/index.aspx visible", screen);
            // The notification no longer appears once it has been tapped.
            Assert.DoesNotContain("notification \"", screen);
        }

        [Fact]
        public void NotificationWithoutSessionOpensTheFirstScreen()
        {
            Boot().Start();
            Assert.Contains("notification \"Hello\" \"News\"", Run("push Hello|News"));
            Assert.StartsWith("== RegisterActivity", Run("notification"));
        }
    }
}
