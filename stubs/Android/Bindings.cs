// Stand-in for the binding libraries that the app calls (AndroidX.Core, Android.Gms.Common,
// Android.Gms.Tasks, Firebase.Messaging), called members only, and a small working replacement for
// Plugin.SecureStorage, which keeps its values on the stand-in device.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Javax.Crypto;
using StandIn;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        // The user's answer comes back on the UI thread; a denied permission stays denied.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (string permission in permissions)
            {
                Device.Current.Show("asks " + permission);
            }
            Device.Current.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, System.Array.ConvertAll(permissions, activity.CheckSelfPermission)));
        }
    }

    public class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) => notification.ChannelId = channelId;

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetNumber(int number) => this;

            public Builder SetContentTitle(string title) => Set(() => notification.Title = title);
            public Builder SetContentText(string text) => Set(() => notification.Text = text);
            public Builder SetAutoCancel(bool autoCancel) => Set(() => notification.AutoCancel = autoCancel);
            public Builder SetContentIntent(PendingIntent intent) => Set(() => notification.ContentIntent = intent);

            Builder Set(System.Action set)
            {
                set();
                return this;
            }

            public Notification Build() => notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.OS
{
    public class CancellationSignal
    {
    }
}

namespace AndroidX.Core.Hardware.Fingerprint
{
    public class FingerprintManagerCompat
    {
        public static FingerprintManagerCompat From(Context context) => new FingerprintManagerCompat();

        public bool IsHardwareDetected => !Device.Current.NoFingerprintHardware;

        public bool HasEnrolledFingerprints => !Device.Current.NoFingerprints;

        // The sensor listens until a scan succeeds or ends in an error; the device's finger commands
        // answer the callback kept here.
        public void Authenticate(CryptoObject crypto, int flags, AndroidX.Core.OS.CancellationSignal cancel, AuthenticationCallback callback, Handler handler) =>
            Device.Current.Sensor = (crypto, callback);

        public class CryptoObject
        {
            public CryptoObject(Cipher cipher) => Cipher = cipher;

            public Cipher Cipher { get; }
        }

        public class AuthenticationResult
        {
            public CryptoObject CryptoObject { get; internal set; }
        }

        public abstract class AuthenticationCallback
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
            public virtual void OnAuthenticationError(int errMsgId, Java.Lang.ICharSequence errString) { }
            public virtual void OnAuthenticationFailed() { }
            public virtual void OnAuthenticationHelp(int helpMsgId, Java.Lang.ICharSequence helpString) { }
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => Device.Current.NoPlayServices ? ConnectionResult.ServiceMissing : ConnectionResult.Success;

        // The stand-in device has no store to install Play Services from.
        public bool IsUserResolvableError(int errorCode) => false;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task
    {
        public Task(Java.Lang.Object result) => Result = result;

        /// <summary>
        /// This is always true here, and the listener runs on the next posted turn. With Play
        /// Services the token task finishes later and can fail with an exception.
        /// </summary>
        public bool IsComplete => true;

        public bool IsSuccessful => Result != null;

        public Java.Lang.Object Result { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Device.Current.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(new Java.Lang.String(Device.Current.Token));
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body) => notification = new Notification { Title = title, Body = body };

        public Notification GetNotification() => notification;

        public class Notification
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }
    }
}

namespace Plugin.SecureStorage
{
    public class CrossSecureStorage
    {
        public static CrossSecureStorage Current { get; } = new CrossSecureStorage();

        public string GetValue(string key, string defaultValue = null) => Device.Current.SecureValues.GetValueOrDefault(key, defaultValue);

        /// <summary>
        /// This keeps the value as plain text on the device and always returns true. The plugin on
        /// Android keeps its values encrypted with a keystore key.
        /// </summary>
        public bool SetValue(string key, string value)
        {
            Device.Current.SecureValues[key] = value;
            return true;
        }

        public bool HasKey(string key) => Device.Current.SecureValues.ContainsKey(key);
    }
}
