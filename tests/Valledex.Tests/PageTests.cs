/*
 * Exercises the main web view after a portal link opens the app. It checks which URLs stay in the
 * view, open in an outside app or redirect, how loading toggles visibility, and how downloads, the
 * file chooser and geolocation requests are handled. Most tests start from Deeplink and then feed
 * link, resource, download, choose or geo commands, reading the screen that results.
 */
using Android.Content;
using Android.Webkit;
using Xunit;

namespace Valledex.Tests
{
    public class PageTests : AppTests
    {
        /// <summary>
        /// The tracker page the app returns to after a tracker connection.
        /// </summary>
        const string Tracker = Portal + "/components/tracker/index.aspx?connect=true";

        [Fact]
        public void PortalLinkOpensTheAppAndRegistersTheDevice()
        {
            string screen = Deeplink();
            Assert.Contains($"webview WebView {Portal}/members/autologin.aspx?token=abc visible", screen);
            Assert.Contains("homeImageView Button \"Home\"\n", screen);
            Assert.Contains("toast Logging Out...", Run("tap logoutImageView"));
        }

        [Theory]
        [InlineData("http://www.syrotro.example/members/autologin.aspx?token=abc")]
        [InlineData("https://www.elsewhere.example/members/autologin.aspx?token=abc")]
        public void IntentToMainActivityWithAForeignUrlIsDropped(string url)
        {
            Boot();
            // An intent whose URL is not the https portal is ignored, so a fresh device lands on
            // registration; the plain-http portal URL counts as foreign too.
            Assert.StartsWith("== RegisterActivity", device.Start(new Intent(null, typeof(MainActivity)).SetData(Android.Net.Uri.Parse(url))));
        }

        [Fact]
        public void PageLinksGoWhereTheyBelong()
        {
            Deeplink();
            // Loads a page first, so later assertions can show which links leave it in place.
            Run("link " + Portal + "/members/default.aspx");
            // A PDF link opens outside the app with its MIME type.
            Assert.Contains("outside VIEW https://x.example/a.pdf application/pdf", Run("link https://x.example/a.pdf"));
            string screen = Run("link https://x.example/b?externalcontent=y");
            // An externalcontent link opens outside while the view keeps the page loaded before
            // it.
            Assert.Contains("outside VIEW https://x.example/b?externalcontent=y", screen);
            Assert.Contains($"webview WebView {Portal}/members/default.aspx visible", screen);
            Assert.Contains("outside VIEW tel:5551234", Run("link tel:5551234"));
            // A link with an unknown scheme is not followed, and the view keeps showing the
            // autologin page.
            Assert.Contains($"webview WebView {Portal}/members/autologin.aspx?token=abc visible", Run("link foo://bar"));
            // This close URL sends the view to the tracker page instead of loading the link.
            Assert.Contains($"webview WebView {Tracker} visible", Run("link https://user.humanapi.co/x/close"));
            Assert.Contains("webview WebView https://a.example/sso?provider_id=55dcac1ba2a64df204e3d5a0 visible", Run("link https://a.example/sso?provider_id=55dcac1ba2a64df204e3d5a0"));
            Run("link https://b.example/page");
            // After the sign-in error URL the view goes back to the provider_id page, not the
            // b.example page loaded in between.
            Assert.Contains("provider_id=55dcac1ba2a64df204e3d5a0 visible", Run("link https://accounts.google.com/signin/oauth/error?authError=x"));
            // Ordinary links load normally again afterwards.
            Assert.Contains("webview WebView https://b.example/next visible", Run("link https://b.example/next"));

            MainActivity.trackUrl = Tracker;
            Run("link " + Portal + "/members/more.aspx");
            // With trackUrl set, the same kind of externalcontent link as before returns the view
            // to the tracker.
            Assert.Contains($"webview WebView {Tracker} visible", Run("link https://x.example/c?externalcontent=y"));
        }

        [Fact]
        public void TrackerConnectionReturnsToTheTracker()
        {
            Deeplink();
            string screen = Run("resource https://connect.humanapi.co/embed?clientuserid=7");
            // Loading the connect resource records the tracker URL in the static trackUrl and
            // sends the view through ExternalRedirect.
            Assert.Equal(Tracker, MainActivity.trackUrl);
            Assert.Contains($"webview WebView {Portal}/ExternalRedirect.aspx?lnk=%2Fcomponents%2Ftracker%2Findex.aspx%3Fkomposer%3DE84D5461EFDADACEBFEFE33EF0EC99D8 visible", screen);
            // The OAuth callback then brings the view back to the tracker.
            Assert.Contains($"webview WebView {Tracker} visible", Run("link https://auth.humanapi.co/v2/client/oauth2/callback?code=1"));
        }

        [Fact]
        public void PageStartHidesAndFinishShowsIt()
        {
            Deeplink();
            string screen = Run("link " + Portal + "/members/loginerror/");
            // Starting a page shows a Loading toast and runs a script in it; these two paths are
            // still reported invisible after the link.
            Assert.Contains("toast Loading...", screen);
            Assert.Contains("script javascript:(function() { var meta", screen);
            Assert.Contains("/members/loginerror/ invisible", screen);
            Assert.Contains("/2faviewrequired/ invisible", Run("link " + Portal + "/2faviewrequired/"));

            // With --offline, opening the link yields the unreachable-server dialog.
            Assert.Contains("dialog \"Error\" \"Server is not reachable!", Deeplink(flags: "--offline"));
        }

        [Fact]
        public void DownloadQueuesThePdfWithTheSessionCookie()
        {
            Deeplink();
            // The cookie set for the portal must be carried with the download request.
            CookieManager.Instance.SetCookie(Portal, "session=1");
            string screen = Run("download " + Portal + "/reports/summary.ashx");
            // The file name comes from the URL's last segment with a .pdf extension, e.g.
            // summary.ashx becomes summary.pdf in Download.
            Assert.Contains($"download {Portal}/reports/summary.ashx -> Download/summary.pdf cookie=session=1", screen);
            Assert.Contains("toast Downloading summary.pdf", screen);

            // On SDK 29 with storage permission denied, the app asks for it and queues no
            // download.
            Deeplink(flags: new[] { "--sdk", "29", "--deny", "android.permission.WRITE_EXTERNAL_STORAGE" });
            screen = Run("download " + Portal + "/reports/summary.ashx");
            Assert.Contains("asks android.permission.WRITE_EXTERNAL_STORAGE", screen);
            Assert.DoesNotContain("download", screen);
        }

        [Fact]
        public void FileChooserHandsThePickToThePage()
        {
            Deeplink();
            Assert.Contains("outside CHOOSER \"File Chooser\" image/*", Run("choose"));
            Assert.Contains("upload content://media/1", Run("pick content://media/1"));
            Run("choose");
            // A cancelled pick hands none to the page, and the third round shows a later choose
            // still delivers its pick.
            Assert.Contains("upload none", Run("cancel"));
            Run("choose");
            Assert.Contains("upload content://media/2", Run("pick content://media/2"));
        }

        [Fact]
        public void GeolocationFollowsThePermission()
        {
            Deeplink();
            // With the permission granted the origin is allowed at once.
            Assert.Contains($"geolocation {Portal} allowed", Run("geo " + Portal));

            Deeplink(flags: new[] { "--deny", "android.permission.ACCESS_FINE_LOCATION" });
            string screen = Run("geo " + Portal);
            Assert.Contains("asks android.permission.ACCESS_FINE_LOCATION", screen);
            // When denied, the app asks for the permission and the origin is refused; a repeated
            // request is refused as well.
            Assert.Contains($"geolocation {Portal} refused", screen);
            Assert.Contains($"geolocation {Portal} refused", Run("geo " + Portal));
        }
    }
}
