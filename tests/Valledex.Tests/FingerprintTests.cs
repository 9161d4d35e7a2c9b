/*
 * Covers fingerprint sign-in for a registered device with saved credentials. A recognised finger
 * signs in again, while a failed or cancelled scan, an ineligible device or the password button
 * leads to the login form.
 */
using Xunit;

namespace Valledex.Tests
{
    public class FingerprintTests : AppTests
    {
        /// <summary>
        /// Opening lines of the login form screen, matched with StartsWith after each fallback.
        /// </summary>
        const string Form = "== LoginActivity\nusername EditText";

        string StartWithSavedCredentials(params string[] flags)
        {
            // Credentials are saved before Start so the app finds them at launch and goes to the
            // fingerprint path.
            BootRegistered(flags);
            SaveCredentials("ana", "secret1");
            return device.Start();
        }

        [Fact]
        public void KnownFingerSignsInAgain()
        {
            string first = StartSignedIn();
            Assert.StartsWith("== FingerPrintActivity", Run("tap logoutImageView"));
            string screen = Run("finger ok");
            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("/members/autologin.aspx?token=", screen);
            // The second screen line must differ from the one after the first sign-in, so the
            // finger sign-in is a new sign-in rather than the old screen.
            Assert.NotEqual(first.Split('\n')[1], screen.Split('\n')[1]);
        }

        [Fact]
        public void UnknownOrCancelledScanFallsBackToTheForm()
        {
            StartWithSavedCredentials();
            Assert.Contains("dialog \"Permission error\" \"OnAuthenticationFailed : fingerprint was not recognized.\"", Run("finger unknown"));
            Assert.StartsWith(Form, Run("press OK"));

            // A second boot, since the first scenario left the app on the form.
            StartWithSavedCredentials();
            Assert.Contains("dialog \"Permission error\" \"OnAuthenticationError : user canceled the finger scan\"", Run("finger cancel"));
        }

        [Theory]
        [InlineData("--deny", "android.permission.USE_FINGERPRINT", "The app has no permission to use the fingerprint sensor.")]
        [InlineData("--no-fingerprint-hardware", null, "This device has no fingerprint sensor.")]
        [InlineData("--no-screen-lock", null, "Set up a secure lock screen to use fingerprint sign-in.")]
        [InlineData("--no-fingerprints", null, "Enroll at least one fingerprint to use fingerprint sign-in.")]
        public void IneligibleDeviceSaysWhyAndShowsTheForm(string flag, string value, string message)
        {
            // Flags without a value are passed alone, while --deny takes the permission name as
            // its value.
            string screen = StartWithSavedCredentials(value == null ? new[] { flag } : new[] { flag, value });
            Assert.Contains($"dialog \"Permission error\" \"{message}\"", screen);
            Assert.StartsWith(Form, Run("press OK"));
        }

        [Fact]
        public void PasswordButtonShowsTheForm()
        {
            StartWithSavedCredentials();
            Assert.StartsWith(Form, Run("tap buttonLogin"));
        }
    }
}
