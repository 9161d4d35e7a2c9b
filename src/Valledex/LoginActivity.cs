using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.SecureStorage;

namespace Valledex
{
    /// <summary>
    /// Signs in against the portal API. NoHistory keeps this screen off the back stack once another
    /// activity is started from it.
    /// </summary>
    [Activity(Label = "Better Lives", MainLauncher = false, NoHistory = true)]
    public class LoginActivity : Activity
    {
        public static string DeviceToken = "";
        public static string pwdInPrefrence = "";
        public static string loginViewMode = "";
        public static string endpoint_notification = "";

        protected string autologinUrl = "https://www##.syrotro.example/members/autologin.aspx?token={token}&devicetoken={deviceToken}";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_login);

            endpoint_notification = GetString(Resource.String.API_URL) + "/api/notifications/summary";

            #region fingerprint sign-in
            // A recognized finger comes back here with the flag set, and the saved credentials sign in.
            if (pwdInPrefrence == "fingerprintOK")
            {
                pwdInPrefrence = "";
                Login(CrossSecureStorage.Current.GetValue("username"), CrossSecureStorage.Current.GetValue("password"));
                return;
            }
            // Saved credentials offer the fingerprint screen; its fall-backs come back in "fingerprint"
            // mode and get the form.
            if (loginViewMode == "" && CrossSecureStorage.Current.HasKey("username"))
            {
                loginViewMode = "fingerprint";
                StartActivity(new Intent(this, typeof(FingerPrintActivity)));
                return;
            }
            #endregion

            #region client input data & action button
            EditText username = FindViewById<EditText>(Resource.Id.username);
            EditText password = FindViewById<EditText>(Resource.Id.password);
            Button btnLogin = FindViewById<Button>(Resource.Id.buttonLogin);
            // Stays disabled until both fields hold at least one non-whitespace character.
            btnLogin.Enabled = false;
            #endregion

            #region set event
            EventHandler<Android.Text.TextChangedEventArgs> textChanged = (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                btnLogin.Enabled = username.Text.Trim() != "" && password.Text.Trim() != "";
            };
            username.TextChanged += textChanged;
            password.TextChanged += textChanged;

            btnLogin.Click += (object sender, EventArgs e) =>
            {
                Toast.MakeText(this, "Loading...", ToastLength.Short).Show();
                Login(username.Text.Trim(), password.Text);
            };
            #endregion
        }

        /// <summary>
        /// Posts the password grant to the portal API. MainActivity then shows the autologin page, or
        /// the dialog for the error code that it finds in AutologinUrl.
        /// </summary>
        private async void Login(string username, string password)
        {
            string targetServer = GetString(Resource.String.API_ENVIRONMENT);
            LoginItem loginItem = new LoginItem { grant_type = "password", username = username, password = password };
            Intent intent = new Intent(this, typeof(MainActivity));
            try
            {
                var client = new HttpClient();
                var content = new StringContent(JsonConvert.SerializeObject(loginItem), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(GetString(Resource.String.API_URL) + "/token", content);
                var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                if (response.IsSuccessStatusCode)
                {
                    MainActivity.AccessToken = result["access_token"];
                    CrossSecureStorage.Current.SetValue("username", username);
                    CrossSecureStorage.Current.SetValue("password", password);
                    // Lower-casing lets "Prod" or "PROD" also pick the bare host.
                    string link = (targetServer.ToLower() == "prod") ? autologinUrl.Replace("##", "") : autologinUrl.Replace("##", targetServer);
                    // As on registration, the URL goes through the "autoLoginUrl" extra, so that
                    // MainActivity loads the unread counts with it.
                    MainActivity.AutologinUrl = string.Empty;
                    intent.PutExtra("autoLoginUrl", link.Replace("{token}", Uri.EscapeDataString(MainActivity.AccessToken)).Replace("{deviceToken}", Uri.EscapeDataString(DeviceToken)));
                }
                else
                {
                    string error = result.GetValueOrDefault("error", "");
                    if (error == "invalid_grant")
                    {
                        MainActivity.ErrMsgTitleLogin = error;
                        MainActivity.ErrMsgLogin = result.GetValueOrDefault("error_description", "");
                    }
                    MainActivity.AutologinUrl = (error == "invalid_grant" || error == "MobileLogInNotAllowed" || error == "2FAViewRequired") ? error : "LoginError";
                }
            }
            catch (Exception)
            {
                // No answer, or one that is not JSON.
                MainActivity.AutologinUrl = "LoginError";
            }
            StartActivity(intent);
        }
    }
}
