/*
 * Screen where a user types a code to register a device. The code is put into a registration URL,
 * and that URL is handed to MainActivity. If the connectivity check fails, only an error dialog is
 * shown and no input handlers are attached. NoHistory together with the empty OnBackPressed means
 * the screen is neither kept on the back stack nor left with the back key.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Android.Content;
using Plugin.SecureStorage;

namespace Valledex
{
    [Activity(Label = "Better Lives", MainLauncher = false, NoHistory = true)]
    public class RegisterActivity : Activity
    {
        /// <summary>
        /// Left empty so the back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        /// <summary>
        /// "##" marks where the environment name goes, and "{code}" is filled in with the escaped
        /// code when Register is clicked.
        /// </summary>
        protected string registrationUrl = "https://www##.syrotro.example/accounts/{code}/register?device=1";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_register);

            string targetServer = GetString(Resource.String.API_ENVIRONMENT);

            if (!Connectivity.IsConnected(this))
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                AlertDialog alert = builder.Create();
                alert.SetTitle("Error");
                alert.SetMessage("Server is not reachable! Please check your internet connection.");
                alert.SetButton("OK", (c, ev) =>
                {
                    // Only hides the dialog. The screen stays without working buttons because the
                    // handlers are attached only in the connected branch.
                    alert.Hide();
                });
                alert.Show();
            }
            else
            {
                #region client input data & action button
                EditText gCode = FindViewById<EditText>(Resource.Id.g_code);
                Button btnRegister = FindViewById<Button>(Resource.Id.buttonRegister);
                // Register starts disabled and is enabled by the TextChanged handler once the code
                // has any non-whitespace text.
                btnRegister.Enabled = false;
                Button btnDriverLogin = FindViewById<Button>(Resource.Id.buttonDriverLogin);
                ProgressBar pbar = FindViewById<ProgressBar>(Resource.Id.progressBar1);
                pbar.Visibility = ViewStates.Gone;
                #endregion

                #region set event

                gCode.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
                {
                    if (gCode.Text.Trim() == "")
                    {
                        btnRegister.Enabled = false;
                    }
                    else
                    {
                        btnRegister.Enabled = true;
                    }
                };

                btnRegister.Click += (object sender, EventArgs e) =>
                    {
                        // For "prod" in any case the marker is removed, giving a host that starts
                        // with plain "www". For any other value, such as "test", it gives
                        // "wwwtest".
                        string link = (targetServer.ToLower() == "prod") ? registrationUrl.Replace("##", "") : registrationUrl.Replace("##", targetServer);
                        Toast.MakeText(this, "Loading...", ToastLength.Short).Show();
                        // Trimmed and escaped, so the code stays one path segment of the URL.
                        GotoWebView(link.Replace("{code}", Uri.EscapeDataString(gCode.Text.Trim())));
                    };

                btnDriverLogin.Click += (object sender, EventArgs e) =>
                {
                    Toast.MakeText(this, "Loading...", ToastLength.Short).Show();

                    var intent = new Intent(this, typeof(LoginActivity));
                    this.StartActivity(intent);
                };
                #endregion
            }
        }


        /// <summary>
        /// Clears MainActivity.AutologinUrl before passing the URL as the "autoLoginUrl" extra.
        /// Finish then removes this screen.
        /// </summary>
        private void GotoWebView(string autoLoginUrl)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            MainActivity.AutologinUrl = string.Empty;
            intent.PutExtra("autoLoginUrl", autoLoginUrl);
            this.StartActivity(intent);
            Finish();
        }

    }
}
