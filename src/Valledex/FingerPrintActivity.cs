/*
 * Runs a fingerprint check before login and always ends by sending the user to LoginActivity.
 * OnCreate first checks the fingerprint permission, then CheckFingerprintEligibility, which sets
 * the shared canScan flag. If scanning is possible it builds a crypto object and starts
 * authentication with the nested callback. Otherwise it shows the failure text in a dialog. On
 * success the callback runs the returned cipher over a fixed byte array, marks
 * LoginActivity.pwdInPrefrence as "fingerprintOK" and opens LoginActivity. Every failure path
 * shows a dialog whose OK button opens LoginActivity.
 */
using System.Diagnostics;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Hardware.Fingerprint;
using System;
using Javax.Crypto;
using AndroidX.Core.OS;
using Plugin.SecureStorage;

namespace Valledex
{
    [Activity(Label = "FingerPrintActivity")]
    public class FingerPrintActivity : Activity
    {
        /// <summary>
        /// Log tag built as "X:" plus the class name; it is static, so the nested callback class
        /// logs under the same tag.
        /// </summary>
        private static readonly string TAG = "X:" + typeof(FingerPrintActivity).Name;
        private bool ScanForFingerprintsInOnResume { get; set; } = true;

        public static string permission = "";
        /// <summary>
        /// Set by OnCreate and CheckFingerprintEligibility; OnCreate reads it to choose between
        /// starting a scan and showing the failure dialog.
        /// </summary>
        bool canScan = true;
        private FingerprintManagerCompat fingerPrintManager;

        private CryptoObjectHelper CryptObjectHelper { get; set; }

        public void Init(bool startScanning = true)
        {
            ScanForFingerprintsInOnResume = startScanning;
        }
        /// <summary>
        /// Runs three checks in a fixed order (hardware, secure lock screen, enrolled fingerprints)
        /// and returns the localized message of the first one that fails, after logging it. It
        /// returns an empty string when all pass. canScan is reset to true first so each call
        /// starts fresh. Example: hardware present but no secure lock screen gives the not-enabled
        /// message with canScan false, and the enrolled check is never reached.
        /// </summary>
        public string CheckFingerprintEligibility()
        {
            canScan = true;
            if (!fingerPrintManager.IsHardwareDetected)
            {
                canScan = false;
                string Fingerprint_library_error = this.Resources.GetString(Resource.String.Fingerprint_library_error);
                Log.Warn(TAG, Fingerprint_library_error);
                return Fingerprint_library_error;
            }

            // Fingerprint authentication needs a secure keyguard (PIN, pattern or password), so an
            // unsecured device is rejected here.
            var keyguardManager = (KeyguardManager)GetSystemService(KeyguardService);
            if (!keyguardManager.IsKeyguardSecure)
            {
                string Fingerprint_authentication_not_enabled = this.Resources.GetString(Resource.String.Fingerprint_authentication_not_enabled);
                canScan = false;
                Log.Warn(TAG, Fingerprint_authentication_not_enabled);
                return Fingerprint_authentication_not_enabled;
            }
            if (!fingerPrintManager.HasEnrolledFingerprints)
            {
                canScan = false;
                string Fingerprint_fingerprint_not_paired = this.Resources.GetString(Resource.String.Fingerprint_fingerprint_not_paired);
                Log.Warn(TAG, Fingerprint_fingerprint_not_paired);
                return Fingerprint_fingerprint_not_paired;
            }
            return string.Empty;
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_FingerPrint);
            TextView txtPermission = FindViewById<TextView>(Resource.Id.PermissionLabel);
            Button btnLogin = FindViewById<Button>(Resource.Id.buttonLogin);
            string canScanMsg = "";

            // Must be assigned before CheckFingerprintEligibility runs, because that method
            // dereferences fingerPrintManager.
            fingerPrintManager = FingerprintManagerCompat.From(this);
            var permissionResult = ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.UseFingerprint);

            // Without the UseFingerprint permission the eligibility checks are skipped and only
            // the no-permission message is shown.
            if (permissionResult == Android.Content.PM.Permission.Granted)
            {
                Init();
                canScanMsg = CheckFingerprintEligibility();
            }
            else
            {
                canScan = false;
                canScanMsg = this.Resources.GetString(Resource.String.Fingerprint_no_permission);
            }

            #region Finger print

            // scan finger print
            if (canScan)
            {
                CryptObjectHelper = new CryptoObjectHelper();
                AndroidX.Core.OS.CancellationSignal cancellationSignal = new AndroidX.Core.OS.CancellationSignal();
                FingerPrintActivity.MyAuthCallbackSample myAuthCallbackSample = new FingerPrintActivity.MyAuthCallbackSample(this);
                FingerprintManagerCompat.CryptoObject cryptoObject = CryptObjectHelper.BuildCryptoObject();
                // Passing the crypto object means a successful result carries a cipher back to the
                // callback. Flags are 0 and the handler is null.
                fingerPrintManager.Authenticate(cryptoObject, 0, cancellationSignal, myAuthCallbackSample, null);
            }
            else
            {
                // Any message returned by the checks above ends up here; the dialog's OK button
                // leads to LoginActivity.
                msgbox(canScanMsg);
            }



            #endregion
            #region set event

            // Opens LoginActivity whether or not a scan is in progress.
            btnLogin.Click += (object sender, EventArgs e) =>
            {
                Toast.MakeText(this, "Loading...", ToastLength.Short).Show();

                var intent = new Intent(this, typeof(LoginActivity));
                this.StartActivity(intent);
            };
            #endregion
        }
        /// <summary>
        /// Used for every eligibility failure, including a missing permission, all under the title
        /// "Permission error".
        /// </summary>
        public void msgbox(string canScanMsg)
        {
            var builder = new AlertDialog.Builder(this);
            var alert = builder.Create();
            alert.SetTitle("Permission error");
            alert.SetMessage(canScanMsg);
            alert.SetButton("OK", (c, ev) =>
            {
                var intent = new Intent(this, typeof(LoginActivity));
                this.StartActivity(intent);
            });
            alert.Show();
        }

        /// <summary>
        /// Receives scan results. It keeps the context it was given so it can show dialogs and
        /// start LoginActivity from there.
        /// </summary>
        private class MyAuthCallbackSample : FingerprintManagerCompat.AuthenticationCallback
        {
            private Android.Content.Context context;
            public MyAuthCallbackSample(Android.Content.Context context)
            {
                this.context = context;
            }

            public override void OnAuthenticationSucceeded(FingerprintManagerCompat.AuthenticationResult result)
            {
                // A missing cipher is treated as a failure: a dialog is shown and the login marker
                // is not set.
                if (result.CryptoObject.Cipher != null)
                {
                    try
                    {
                        //文字列　SECRET_BYTES　をバイト配列に暗号化する
                        byte[] bytes = result.CryptoObject.Cipher.DoFinal(SECRET_BYTES);

                        // Runs only after DoFinal returns, so a padding or block-size exception
                        // leaves only a log entry, with no marker and no navigation.
                        LoginActivity.pwdInPrefrence = "fingerprintOK";

                        var intent = new Intent(context, typeof(LoginActivity));
                        context.StartActivity(intent);
                    }
                    catch (BadPaddingException e)
                    {
                        Log.Error(TAG, "Failed to encrypt the data with the generated key." + e);
                    }
                    catch (IllegalBlockSizeException e)
                    {
                        Log.Error(TAG, "Failed to encrypt the data with the generated key." + e);
                    }
                }
                else
                {
                    alertmsg("result.CryptoObject.Cipher == null.");
                }
            }

            /// <summary>
            /// Same dialog as msgbox but built on the stored context, so every callback failure
            /// also falls back to LoginActivity on OK.
            /// </summary>
            void alertmsg(string message)
            {
                var builder = new AlertDialog.Builder(context);
                var alert = builder.Create();
                alert.SetTitle("Permission error");
                alert.SetMessage(message);
                alert.SetButton("OK", (c, ev) =>
                {
                    var intent = new Intent(context, typeof(LoginActivity));
                    context.StartActivity(intent);
                }
                );
                alert.Show();
            }
            /// <summary>
            /// The error code and system text are ignored; the fixed message always reports a user
            /// cancel.
            /// </summary>
            public override void OnAuthenticationError(int errMsgId, Java.Lang.ICharSequence errString)
            {
                alertmsg("OnAuthenticationError : user canceled the finger scan");
            }

            /// <summary>
            /// Raised for each unrecognized finger, so every miss opens its own dialog.
            /// </summary>
            public override void OnAuthenticationFailed()
            {
                alertmsg("OnAuthenticationFailed : fingerprint was not recognized.");
            }

            public override void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString)
            {
                alertmsg("OnAuthenticationHelp : scan failed.");
            }

            /// <summary>
            /// Fixed input passed to DoFinal in OnAuthenticationSucceeded.
            /// </summary>
            private static readonly byte[] SECRET_BYTES = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        }
    }
}
