/*
 * Shared base for the app's tests. On first use the lazy field starts one portal server on a free
 * loopback port and keeps it for the whole run. Every test boots a new Device whose API_URL points
 * at that server, after resetting the app's static fields by hand. Those statics and the
 * preference and secure-storage stores are process-wide, so the assembly attribute turns off
 * parallel test runs. A test calls Boot, BootRegistered, BootAgainst or Deeplink first, then Start
 * or Run commands, and each command returns the screen text that the assertions match.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Preferences;
using Plugin.SecureStorage;
using StandIn;
using Valledex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valledex.Tests
{
    /// <summary>
    /// Drives the app on the stand-in device in-process, against the portal replacement on loopback.
    /// </summary>
    public abstract class AppTests
    {
        /// <summary>
        /// Lazy, so the server is built and started once, on the first Boot, and shared by every
        /// test class; Wait blocks until StartAsync completes.
        /// </summary>
        static readonly Lazy<string> portal = new Lazy<string>(() =>
        {
            string url = "http://127.0.0.1:" + FreePort();
            global::Portal.Build("--urls", url).StartAsync().Wait();
            return url;
        });

        protected const string Portal = "https://www.syrotro.example";
        protected Device device;

        static int FreePort()
        {
            // Binding to port 0 makes the OS choose an unused port, which is read back and
            // released so the caller can use it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A fresh device: the app's statics as at process start, and the flags given.</summary>
        protected Device Boot(params string[] flags) => BootAgainst(portal.Value, flags);

        protected Device BootAgainst(string apiUrl, params string[] flags)
        {
            // These statics outlive a Device, so without this reset a token, URL or location from
            // an earlier test would carry into the next boot.
            MainActivity.AutologinUrl = MainActivity.AccessToken = MainActivity.trackUrl = "";
            MainActivity.GeoLat = MainActivity.GeoLon = null;
            LoginActivity.loginViewMode = LoginActivity.pwdInPrefrence = LoginActivity.DeviceToken = LoginActivity.endpoint_notification = "";
            // The API_URL string is appended after the caller's flags, so tests can pass extra
            // flags without repeating it.
            return device = new Device(typeof(MainActivity).Assembly, flags.Concat(new[] { "--string", "API_URL=" + apiUrl }).ToArray());
        }

        protected Device BootRegistered(params string[] flags)
        {
            Boot(flags);
            // This preference marks the device as registered, so Start goes on to sign-in instead
            // of the registration screen.
            PreferenceManager.GetDefaultSharedPreferences(null).Edit().PutBoolean("betterlives_registered", true).Apply();
            return device;
        }

        /// <summary>
        /// A loopback URL on a port with no listener, used to make the portal unreachable.
        /// </summary>
        protected static string FreeUrl() => "http://127.0.0.1:" + FreePort();

        protected static void SaveCredentials(string username, string password)
        {
            CrossSecureStorage.Current.SetValue("username", username);
            CrossSecureStorage.Current.SetValue("password", password);
        }

        /// <summary>Runs the commands and gives the screen after the last one.</summary>
        protected string Run(params string[] commands)
        {
            // Stays null when no command is given.
            string screen = null;
            foreach (string command in commands)
            {
                screen = device.Run(command);
            }
            return screen;
        }

        protected string SignIn(string username, string password) =>
            Run("type username " + username, "type password " + password, "tap buttonLogin");

        protected string StartSignedIn()
        {
            // Signs in with the credentials the tests treat as valid and returns the screen after
            // the Login tap.
            BootRegistered();
            device.Start();
            return SignIn("ana", "secret1");
        }

        /// <summary>A tapped portal link on a fresh device.</summary>
        protected string Deeplink(string url = Portal + "/members/autologin.aspx?token=abc", params string[] flags)
        {
            // Boots a fresh device and opens the URL as if a link were tapped, without calling
            // Start first.
            Boot(flags);
            return Run("open " + url);
        }
    }
}
