using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using Android.Net;
using System;
using System.IO;
using Android.Graphics;
using AndroidX.Core.App;
using Android.Util;
using Android.Media;
using Android.Locations;
using Android.Preferences;
using Xamarin.Essentials;
using Android.Gms.Common;
using Firebase.Messaging;
using Android.Gms.Tasks;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valledex
{
    /// <summary>
    /// Handling orientation and size changes here keeps the activity, and its WebView page, alive
    /// across rotation.
    /// </summary>
    [Activity(Label = "Better Lives", MainLauncher = true, Icon = "@drawable/logo", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, AutoVerify = true, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "https", DataPathPrefix = "/members/autologin.aspx", DataHost = "*.syrotro.example")]
	[IntentFilter(new[] { Android.Content.Intent.ActionView }, AutoVerify = false, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "https", DataPathPrefix = "/components/tracker", DataHost = "*.syrotro.example")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, AutoVerify = true, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "https", DataPathPrefix = "/members/autologin.aspx", DataHost = "portal.partnerhealth.example")]
	[IntentFilter(new[] { Android.Content.Intent.ActionView }, AutoVerify = false, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "https", DataPathPrefix = "/components/tracker/", DataHost = "wwwdev.syrotro.example")]
    public class MainActivity : Activity, ILocationListener
    {
        Android.Webkit.IValueCallback message;
        public static string AccessToken = string.Empty;
        public static string trackUrl = "";
        public string[] PermissionsLocation = { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
        public string[] PermissionsDisk = { Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage };
        public string[] PermissionsUpload = { Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage, Manifest.Permission.ReadExternalStorage };
        private static int FILECHOOSER_RESULTCODE = 1;
        private bool registered;
        public IValueCallback mUploadMessage;
        private FileChooserWebChromeClient fileChooserClient;
        public static string AutologinUrl = string.Empty;
        public static string ErrMsgTitleLogin= string.Empty;
        public static string ErrMsgLogin = string.Empty;

        private string domainUrl = "";

        // GeoLocation
        public static string GeoLat;
        public static string GeoLon;
        private Android.Locations.Location currentLocation;
        private LocationManager locationManager;
        private string locationProvider;

        public WebView webview;
        private static readonly string TAG = "MainActivity";
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        // Left empty so the system back key neither closes the portal nor steps back in WebView
        // history.
        public override void OnBackPressed()
        {
            // not allowing the back button
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)//Android 13支援請求允許popup
            {
                if (CheckSelfPermission(Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted)
                {
                    // Asked at most once per activity instance so a refusal does not bring the
                    // prompt back on every start.
                    if (!hasRequestedNotificationPermission)
                    {
                        ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.PostNotifications }, 0);
                        hasRequestedNotificationPermission = true;
                    }
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Location updates start only once fine location is granted; without it a single
            // request is made per instance.
            if (CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                if (!hasRequestedLocPermission)
                {
                    ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.AccessFineLocation }, 0);
                    hasRequestedLocPermission = true;
                }
            }
            else
            {
                try
                {
                    // The providers are listed again, as those allowed before the permission was
                    // granted may be none. Can throw when no provider matched and locationProvider
                    // is empty; the catch keeps resume from crashing.
                    InitializeLocationManager();
                    locationManager.RequestLocationUpdates(locationProvider, 0, 0, this);
                }
                catch (System.Exception ex)
                {
                    System.Console.Write(ex.Message);
                }
            }
        }

        private bool hasRequestedLocPermission;
        private bool hasRequestedNotificationPermission;

        protected override void OnRestart()
        {
            base.OnRestart();
            // An empty AutologinUrl after returning from the background means the session was
            // cleared (for example by logout), so the login screen is shown.
            if (string.IsNullOrEmpty(AutologinUrl))
            {
                    Intent intent = new Intent(this, typeof(LoginActivity));
                    StartActivity(intent);
                return;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Paired with the request in OnResume so updates stop while the activity is not in
            // front.
            locationManager.RemoveUpdates(this);
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void InitializeLocationManager()
        {
            locationManager = (LocationManager)GetSystemService(Context.LocationService);
            Criteria criteriaForLocationService = new Criteria
            {
                Accuracy = Accuracy.Fine
            };
            IList<string> acceptableLocationProviders = locationManager.GetProviders(criteriaForLocationService, true);

            // Only enabled providers meeting fine accuracy are listed; when there are none the
            // provider is empty and requesting updates fails later.
            if (acceptableLocationProviders.Any())
            {
                locationProvider = acceptableLocationProviders.First();
            }
            else
            {
                locationProvider = string.Empty;
            }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Secure flag blocks screenshots and hides the content in the recent-apps preview.
            Window.SetFlags(Android.Views.WindowManagerFlags.Secure, Android.Views.WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.main);
            InitializeLocationManager();
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Without Play Services the setup stops here, so no channel, token, WebView clients or
            // buttons are wired.
            if (resultCode != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    AlertDialog alert = dialog.Create();
                    alert.SetTitle("Error");
                    alert.SetMessage("No Google Play Services Detected");
                    alert.SetButton("OK", (c, ev) =>
                    {
                        alert.Hide();
                    });
                    alert.Show();
                }
                return;
            }

            CreateNotificationChannel();

            FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(new MyOnCompleteListener());

            webview = FindViewById<WebView>(Resource.Id.webview);
            webview.VerticalScrollBarEnabled = false;
            webview.HorizontalScrollBarEnabled = false;
            webview.Download += Webview_Download;
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.SetGeolocationEnabled(true);
            webview.Settings.SetGeolocationDatabasePath(webview.Context.FilesDir.Path);
            webview.Settings.DomStorageEnabled = true;
            webview.Settings.LoadWithOverviewMode = true;
            webview.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            webview.Settings.AllowFileAccess = true;
            webview.Settings.UseWideViewPort = true;
            // Removing "; wv" and "Android" makes the portal see a non-WebView agent string.
            webview.Settings.UserAgentString = webview.Settings.UserAgentString.Replace("; wv", "").Replace("Android", "").Trim();
            webview.Settings.AllowContentAccess = true;
            webview.Settings.SetAppCacheEnabled(true);
            webview.Settings.BuiltInZoomControls = false;
            webview.Settings.SetPluginState(WebSettings.PluginState.On);
            ISharedPreferences preference = PreferenceManager.GetDefaultSharedPreferences(this);
            registered = preference.GetBoolean("betterlives_registered", false);
            Intent intent = Intent;
            var url = intent.Data;
            // Links that are not https or not on a portal host are dropped before any of them
            // could become the page the WebView opens.
            if (!IsPortalUrl(url))
            {
                url = null;
            }
            string extraLoginUrl = intent.GetStringExtra("autoLoginUrl");
            if (extraLoginUrl != null && !IsPortalUrl(Android.Net.Uri.Parse(extraLoginUrl)))
            {
                extraLoginUrl = null;
            }
            // Empty means no session yet; otherwise the static holds either a URL or a login error
            // code set by the login screen.
            if (AutologinUrl == string.Empty)
            {
                if (url != null)
                {
                    AutologinUrl = url.ToString();
                    // Started without awaiting, before AutologinUrl is used, so the badge counts
                    // load alongside the page.
                    loadUnreadMessageCtnAsync();
                    registered = true;
                    ISharedPreferencesEditor editor = preference.Edit();
                    editor.PutBoolean("betterlives_registered", true);
                    editor.Apply();
                }
                else if (!registered)
                {
                    if (extraLoginUrl == null)
                    {
                        Intent intentToLogin = new Intent(this, typeof(RegisterActivity));
                        StartActivity(intentToLogin);
                        return;
                    }
                    loadUnreadMessageCtnAsync();
                    AutologinUrl = extraLoginUrl;
                }
                else
                {
                    if (extraLoginUrl == null)
                    {
                        Intent intentToLogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(intentToLogin);
                        return;
                    }
                    loadUnreadMessageCtnAsync();
                    AutologinUrl = extraLoginUrl;
                }
            }
            else
            {
                // These codes are never URLs, so each branch returns after its dialog is shown.
                if (AutologinUrl == "LoginError")
                {
                    //Login Error Dialog
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    AlertDialog alert = dialog.Create();
                    alert.SetTitle("Login error");
                    alert.SetMessage("Please Check your credential and try again.");
                    alert.SetButton("OK", (c, ev) =>
                    {
                        LoginActivity.loginViewMode = "";
                        Intent intentToLogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(intentToLogin);
                    });
                    alert.Show();
                    return;
                }
                else if (AutologinUrl == "MobileLogInNotAllowed")
                {
                    //Login Error Dialog
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    AlertDialog alert = dialog.Create();
                    alert.SetTitle("Login Problem");
                    alert.SetMessage("Mobile LogIn Not Supported.");
                    alert.SetButton("OK", (c, ev) =>
                    {
                        LoginActivity.loginViewMode = "";
                        Intent intentToLogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(intentToLogin);
                    });
                    alert.Show();
                    return;
                }
                else if (AutologinUrl == "2FAViewRequired")
                {
                    //Login Error Dialog
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    AlertDialog alert = dialog.Create();
                    alert.SetTitle("Warning");
                    alert.SetMessage("In order to log in, you must first set up at least one Two-Factor Authentication verification method in your My Account page on the desktop app.");
                    alert.SetButton("OK", (c, ev) =>
                    {
                        LoginActivity.loginViewMode = "";
                        Intent intentToLogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(intentToLogin);
                    });
                    alert.Show();
                    return;
                }
                else if (AutologinUrl == "invalid_grant")
                {
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    AlertDialog alert = dialog.Create();
                    alert.SetTitle(ErrMsgTitleLogin);
                    alert.SetMessage(ErrMsgLogin);
                    alert.SetButton("OK", (c, ev) =>
                    {
                        LoginActivity.loginViewMode = "";
                        Intent intentToLogin = new Intent(this, typeof(LoginActivity));
                        StartActivity(intentToLogin);
                    });
                    alert.Show();
                    return;
                }
            }
            // Same origin split as in the notification service: the text before the first ".example/"
            // plus ".example" becomes the base for every button URL.
            var arr = System.Text.RegularExpressions.Regex.Split(AutologinUrl, ".example/");
            domainUrl = arr[0] + ".example";

            webview.SetWebViewClient(new HybridWebViewClient(this, domainUrl));

            // Only one upload is tracked at a time; the callback is kept until OnActivityResult
            // hands it the chosen image.
            fileChooserClient = new FileChooserWebChromeClient((uploadMsg, acceptType, capture) =>
            {
                mUploadMessage = uploadMsg;
                Intent imageIntent = new Intent(Android.Content.Intent.ActionGetContent);
                imageIntent.AddCategory(Android.Content.Intent.CategoryOpenable);
                imageIntent.SetType("image/*");
                StartActivityForResult(Android.Content.Intent.CreateChooser(imageIntent, "File Chooser"), FILECHOOSER_RESULTCODE);
            }, this);

            webview.SetWebChromeClient(fileChooserClient);
            webview.LoadUrl(AutologinUrl);

            var homeBtn = FindViewById<Button>(Resource.Id.homeImageView);
            var messageBtn = FindViewById<Button>(Resource.Id.messageImageView);
            var notificationBtn = FindViewById<Button>(Resource.Id.notificationImageView);
            var moreBtn = FindViewById<Button>(Resource.Id.moreImageView);
            var logoutBtn = FindViewById<Button>(Resource.Id.logoutImageView);
            var badgeNotification = FindViewById<TextView>(Resource.Id.badgeNotification);
            var badgeMessage = FindViewById<TextView>(Resource.Id.badgeMessage);

            // On these landing pages, or when unregistered, the navigation is greyed out and the
            // logout button turns into Exit.
            if (!registered || AutologinUrl.Contains("?f=12272E779BF85292CB45FA5B740D88FB") || AutologinUrl.Contains("?f=4D8EB7A1E09569C09126E2726BDDC622")) //"?f=4D8EB7A1E09569C09126E2726BDDC622" -->  careplan landing page
            {
                homeBtn.Enabled = false;
                messageBtn.Enabled = false;
                notificationBtn.Enabled = false;
                moreBtn.Enabled = false;
                logoutBtn.Text = "Exit";
                homeBtn.SetTextColor(Android.Graphics.Color.Gray);
                messageBtn.SetTextColor(Android.Graphics.Color.Gray);
                notificationBtn.SetTextColor(Android.Graphics.Color.Gray);
                moreBtn.SetTextColor(Android.Graphics.Color.Gray);
                badgeNotification.Visibility = Android.Views.ViewStates.Gone;
                badgeMessage.Visibility = Android.Views.ViewStates.Gone;
            }

            string homeUrl = domainUrl + GetString(Resource.String.components_member_loginpage_request_authenticateTokenToHome);
            string messageUrl = domainUrl + GetString(Resource.String.components_member_loginpage_request_authenticateTokenToMessageCenter);
            string notificationUrl = domainUrl + GetString(Resource.String.components_member_loginpage_request_authenticateTokenNotification);
            string moreUrl = domainUrl + GetString(Resource.String.components_member_loginpage_request_more);
            string logoutUrl = domainUrl + GetString(Resource.String.components_member_loginpage_request_logout);

            FindViewById<Button>(Resource.Id.homeImageView).Click += delegate
            {
                loadUnreadMessageCtnAsync();
                webview.LoadUrl(homeUrl);

            };

            FindViewById<Button>(Resource.Id.messageImageView).Click += delegate
            {
                loadUnreadMessageCtnAsync();
                webview.LoadUrl(messageUrl);

            };

            FindViewById<Button>(Resource.Id.notificationImageView).Click += delegate
            {
                loadUnreadMessageCtnAsync();
                webview.LoadUrl(notificationUrl);

            };

            FindViewById<Button>(Resource.Id.moreImageView).Click += delegate
            {
                loadUnreadMessageCtnAsync();
                webview.LoadUrl(moreUrl);
            };

            FindViewById<Button>(Resource.Id.logoutImageView).Click += delegate
            {
                // Cleared before leaving so OnRestart sends the user to the login screen.
                AutologinUrl = string.Empty;
                LoginActivity.loginViewMode = "";
                if (registered) //if the device already been registered, the button would call logout function
                {
                    webview.LoadUrl(logoutUrl);
                }
                else //if device has not been registered with any account
                {
                    Intent intentToRegister = new Intent(this, typeof(RegisterActivity));
                    StartActivity(intentToRegister);
                }
            };
        }

        private static bool IsPortalUrl(Android.Net.Uri uri)
        {
            if (uri == null || uri.Scheme == null || string.IsNullOrEmpty(uri.Host)
                || !uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string host = uri.Host.ToLowerInvariant();
            return host.EndsWith(".syrotro.example") || host == "portal.partnerhealth.example";
        }

        // Runs without being awaited, so the counts may arrive after OnCreate has greyed out the bar;
        // a greyed-out bar keeps its badges hidden, as does an empty count from a failed request.
        private async System.Threading.Tasks.Task loadUnreadMessageCtnAsync()
        {
            TextView badgeNotification = FindViewById<TextView>(Resource.Id.badgeNotification);
            TextView badgeMessage = FindViewById<TextView>(Resource.Id.badgeMessage);

            //get unread message ctn
            var unreadCounts = await GetNotificationSummary(AccessToken, LoginActivity.endpoint_notification);
            bool barEnabled = FindViewById<Button>(Resource.Id.homeImageView).Enabled;
            badgeNotification.Text = unreadCounts.Item1;
            if (barEnabled && badgeNotification.Text != "0" && badgeNotification.Text != "") { badgeNotification.Visibility = Android.Views.ViewStates.Visible; }
            else { badgeNotification.Visibility = Android.Views.ViewStates.Gone; }

            badgeMessage.Text = unreadCounts.Item2;
            if (barEnabled && badgeMessage.Text != "0" && badgeMessage.Text != "") { badgeMessage.Visibility = Android.Views.ViewStates.Visible; }
            else { badgeMessage.Visibility = Android.Views.ViewStates.Gone; }
        }

        // Awaits the network, so the UI thread stays free meanwhile; a missing count key throws
        // KeyNotFoundException.
        public static async System.Threading.Tasks.Task<System.Tuple<string, string>> GetNotificationSummary(string token, string url)
        {
            using var client = new System.Net.Http.HttpClient();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);            
            request.Content = new System.Net.Http.StringContent("", System.Text.Encoding.UTF8, "application/json");
            using var response = await client.SendAsync(request);
            // Only status 200 is parsed; any other status gives two empty strings.
            if (response.StatusCode.ToString() == "OK")
            {
                IDictionary<string, string> result = JsonConvert.DeserializeObject<IDictionary<string, string>>(await response.Content.ReadAsStringAsync());
                return new Tuple<string, string>(result["newNotificationsCount"], result["newMessagesCount"]);
            }
            else return new Tuple<string, string>("","");
        }


        private void Webview_Download(object sender, DownloadEventArgs e)
        {
            string url = e.Url;            
            // A "wwww" host typo is fixed before both the request and the cookie lookup so the
            // session cookie matches.
            var source = Android.Net.Uri.Parse(url.Replace("wwww", "www"));            
            //perform the download
            Android.Webkit.CookieSyncManager.CreateInstance(this);
            Android.Webkit.CookieManager cookieManager = Android.Webkit.CookieManager.Instance;
            cookieManager.SetAcceptCookie(true);
            var request = new DownloadManager.Request(source);
            request.SetMimeType("application/pdf");            
            string cookie = Android.Webkit.CookieManager.Instance.GetCookie(url.Replace("wwww", "www"));
            // The WebView session cookie is copied because the download manager does not share the
            // WebView cookie store.
            request.AddRequestHeader("cookie", cookie);
            request.SetDescription("Downloading File...");
            request.AddRequestHeader("User-Agent", "Android Mozilla/5.0 AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Mobile Safari/534.30");
            // ".ashx" handler names become ".pdf" so the saved file opens as a PDF; the MIME type
            // is forced to PDF the same way.
            request.AddRequestHeader("Content-Disposition", "attachment; filename=" + source.LastPathSegment.Replace(".ashx", ".pdf"));
            request.AllowScanningByMediaScanner();
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, source.LastPathSegment.Replace(".ashx", ".pdf"));
            DownloadManager manager = (DownloadManager)GetSystemService(Context.DownloadService);
            // Below Android 11 writing to public Downloads needs storage permission; without it
            // the download is dropped and the user has to tap again after granting.
            if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted && Build.VERSION.SdkInt < BuildVersionCodes.R)
            {
                ActivityCompat.RequestPermissions(this, PermissionsDisk, 0);
                return;
            }
            manager.Enqueue(request);
            Toast.MakeText(this.ApplicationContext, "Downloading " + source.LastPathSegment.Replace(".ashx", ".pdf"), ToastLength.Long).Show();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent intent)
        {
            if (requestCode == FILECHOOSER_RESULTCODE)
            {
                if (null == mUploadMessage)
                    return;
                // ParseResult returns null for a cancel or empty result; the WebView still has to
                // get a value, or later file choosers stop working.
                mUploadMessage.OnReceiveValue(WebChromeClient.FileChooserParams.ParseResult(Convert.ToInt32(resultCode), intent));
                // Cleared so a late or repeated result cannot reach a callback already used.
                mUploadMessage = null;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // A page that asked for the location before fine location was granted gets its answer now.
            int fineLocation = Array.IndexOf(permissions, Manifest.Permission.AccessFineLocation);
            if (fineLocation >= 0 && fileChooserClient != null)
            {
                fileChooserClient.OnLocationPermissionResult(grantResults[fineLocation] == Permission.Granted);
            }
        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            currentLocation = location;
            if (currentLocation != null)
            {
                GeoLat = currentLocation.Latitude.ToString();
                GeoLon = currentLocation.Longitude.ToString();
            }
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        public class MyOnCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            public void OnComplete(Task task)
            {
                // The FCM token is kept for the login screen; a failed fetch leaves DeviceToken as
                // it was.
                if (task.IsComplete && task.IsSuccessful)
                {
                    LoginActivity.DeviceToken = task.Result.ToString();
                }
            }
        }
    }
}
