/*
 * Covers the first-run screens on a freshly booted, unregistered device: registration by group
 * code, the login button, starts offline or without Play Services, the back button, and the
 * notification channel and permission prompts that appear once.
 */
using Android.Content;
using Xunit;

namespace Valledex.Tests
{
    public class RegistrationTests : AppTests
    {
        [Fact]
        public void FirstStartShowsRegistrationWithItsButtonDisabled()
        {
            string screen = Boot().Start();
            Assert.StartsWith("== RegisterActivity", screen);
            Assert.Contains("buttonRegister Button \"Register\" disabled", screen);
        }

        [Fact]
        public void GroupCodeOpensTheRegistrationPageWithTheBarGreyedOut()
        {
            Boot("--string", "API_ENVIRONMENT=dev").Start();
            // A whitespace-only code keeps Register disabled, while a code with spaces around it
            // enables it.
            Assert.Contains("\"Register\" disabled", Run("type g_code   "));
            Assert.DoesNotContain("\"Register\" disabled", Run("type g_code AC#ME "));
            string screen = Run("tap buttonRegister");
            Assert.Contains("toast Loading...", screen);
            // In the dev environment the host is wwwdev, and the code is trimmed and escaped, e.g.
            // "AC#ME " becomes AC%23ME.
            Assert.Contains("webview WebView https://wwwdev.syrotro.example/accounts/AC%23ME/register?device=1 visible", screen);
            // On the registration page Home is greyed and disabled, while Exit still goes back to
            // registration.
            Assert.Contains("homeImageView Button \"Home\" gray disabled", screen);
            Assert.Contains("logoutImageView Button \"Exit\"", screen);
            Assert.StartsWith("== RegisterActivity", Run("tap logoutImageView"));
        }

        [Fact]
        public void InvalidCodeLeadsBackToRegistration()
        {
            Boot().Start();
            Run("type g_code ACME", "tap buttonRegister");
            // A register URL with notfound=1 means the portal did not know the code; OK then
            // returns to registration.
            string screen = Run("link " + Portal + "/accounts/ACME/register?notfound=1");
            Assert.Contains("dialog \"Invalid Code\"", screen);
            Assert.Contains("register?device=1 visible", screen);
            Assert.StartsWith("== RegisterActivity", Run("press OK"));
        }

        [Fact]
        public void LoginButtonLeadsToSignIn()
        {
            Boot().Start();
            Assert.StartsWith("== LoginActivity", Run("tap buttonDriverLogin"));
        }

        [Fact]
        public void OfflineOrWithoutPlayServicesTheAppSaysSo()
        {
            Assert.Contains("\"Server is not reachable! Please check your internet connection.\"", Boot("--offline").Start());
            // Offline, the dialog shows on start and the login button does not leave registration.
            Assert.StartsWith("== RegisterActivity", Run("tap buttonDriverLogin"));

            string screen = Boot("--no-play-services").Start();
            // Without Play Services the app still reaches MainActivity but shows an error dialog.
            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("dialog \"Error\" \"No Google Play Services Detected\"", screen);
        }

        [Fact]
        public void BackDoesNothing()
        {
            Boot().Start();
            // Back is ignored on both the registration and the main screen.
            Assert.StartsWith("== RegisterActivity", Run("back"));
            Deeplink();
            Assert.StartsWith("== MainActivity", Run("back"));
        }

        [Fact]
        public void ChannelAndPermissionsAreAskedForOnce()
        {
            // The notification channel is created only from SDK 26.
            Assert.Contains("channel my_notification_channel", Boot("--sdk", "26").Start());
            Assert.DoesNotContain("channel", Boot("--sdk", "25").Start());

            Assert.Contains("asks android.permission.POST_NOTIFICATIONS", Deeplink(flags: new[] { "--deny", "android.permission.POST_NOTIFICATIONS" }));
            // After the permission has been asked once, leaving and resuming the app does not ask
            // again.
            Assert.DoesNotContain("asks", Run("home", "resume"));

            Assert.Contains("asks android.permission.ACCESS_FINE_LOCATION", Deeplink(flags: new[] { "--deny", "android.permission.ACCESS_FINE_LOCATION" }));
            Assert.DoesNotContain("asks", Run("home", "resume"));
            Run("location 1.5 2.5");
            // Without location permission a location update leaves GeoLat unset; with it both
            // coordinates are stored as strings.
            Assert.Null(MainActivity.GeoLat);

            Deeplink();
            Run("location 1.5 2.5");
            Assert.Equal(("1.5", "2.5"), (MainActivity.GeoLat, MainActivity.GeoLon));
        }
    }
}
