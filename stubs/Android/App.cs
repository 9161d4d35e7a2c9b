// Stand-in for the Android platform classes that the app calls (Android.App, Android.Content, Android.OS,
// Android.Views, Android.Widget and the smaller namespaces): called members only. What they do happens
// on the stand-in device (Device.cs), which prints it on its screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Icon { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public bool AutoVerify { get; set; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public class Activity : Context
    {
        internal List<View> Views = new List<View>();

        public Intent Intent { get; internal set; }

        public Window Window { get; } = new Window();

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public void Finish() => Device.Current.Post(() => Device.Current.Finish(this));

        public void SetContentView(int layoutResID) => Views = Device.Current.Inflate(this, layoutResID);

        public T FindViewById<T>(int id) where T : View => (T)Views.FirstOrDefault(v => v.Id == id);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.Current.Resolve(intent);
            Device.Current.Post(() => Device.Current.Launch(intent, this, requestCode));
        }
    }

    public class Service : Context
    {
    }

    public class AlertDialog
    {
        internal Context Owner;
        internal string Title, Message;
        internal bool Showing;
        internal Dictionary<string, EventHandler<DialogClickEventArgs>> Buttons = new Dictionary<string, EventHandler<DialogClickEventArgs>>();

        public class Builder
        {
            readonly Context context;

            public Builder(Context context) => this.context = context;

            public AlertDialog Create() => new AlertDialog { Owner = context };
        }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[text] = handler;

        public void Show()
        {
            Showing = true;
            Device.Current.Dialogs.Add(this);
        }

        public void Hide() => Showing = false;
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) => (Id, Name) = (id, name);

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        internal string Title, Text, ChannelId;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;
    }

    public class NotificationManager
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void CreateNotificationChannel(NotificationChannel channel) => Device.Current.Channels[channel.Id] = channel.Name;

        // From Android 8 on, a notification is posted only to a channel that the app has created.
        public void Notify(int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !Device.Current.Channels.ContainsKey(notification.ChannelId ?? ""))
            {
                Device.Current.Show($"log E NotificationService No Channel found for channelId={notification.ChannelId}");
                return;
            }
            Device.Current.Notifications[id] = notification;
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    public class PendingIntent
    {
        internal Intent Intent;
        internal bool OneShot;

        /// <summary>
        /// The request code and every flag but OneShot are ignored here. On Android 12 and later,
        /// an app targeting it gets an exception when neither Immutable nor Mutable is given, and
        /// this stub has no such check.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent { Intent = intent, OneShot = flags.HasFlag(PendingIntentFlags.OneShot) };

        internal void Send()
        {
            Device.Current.Launch(Intent, null, -1);
            Intent = OneShot ? null : Intent;
        }
    }

    public class KeyguardManager
    {
        public bool IsKeyguardSecure => !Device.Current.NoScreenLock;
    }

    public enum DownloadVisibility
    {
        VisibleNotifyCompleted = 1,
    }

    public class DownloadManager
    {
        public class Request
        {
            internal Android.Net.Uri Source;
            internal string Destination;
            internal Dictionary<string, string> Headers = new Dictionary<string, string>();

            public Request(Android.Net.Uri uri) => Source = uri;

            /// <summary>
            /// The MIME type, description, media scan and notification visibility are dropped in
            /// this stub, while DownloadManager keeps them with the request.
            /// </summary>
            public void SetMimeType(string mimeType) { }
            public void SetDescription(string description) { }
            public void AllowScanningByMediaScanner() { }
            public void SetNotificationVisibility(DownloadVisibility visibility) { }

            public void AddRequestHeader(string header, string value) => Headers[header] = value;

            public void SetDestinationInExternalPublicDir(string dirType, string subPath) => Destination = dirType + "/" + subPath;
        }

        public long Enqueue(Request request)
        {
            // This throws KeyNotFoundException when no cookie header was added, which
            // DownloadManager does not require. Every download also gets the fixed id 1.
            Device.Current.Show($"download {request.Source} -> {request.Destination} cookie={request.Headers["cookie"]}");
            return 1;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string KeyguardService = "keyguard";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public Resources Resources => new Resources();

        /// <summary>
        /// This gives back the same object, whereas Android returns the application's context
        /// rather than the activity.
        /// </summary>
        public Context ApplicationContext => this;

        public Java.IO.File FilesDir => new Java.IO.File(System.IO.Path.GetTempPath());

        public string GetString(int resId) => Device.Current.Text(resId);

        /// <summary>
        /// An unknown name yields a NotificationManager here, where Android returns null.
        /// </summary>
        public object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            DownloadService => new Android.App.DownloadManager(),
            KeyguardService => new Android.App.KeyguardManager(),
            LocationService => new Android.Locations.LocationManager(),
            _ => new Android.App.NotificationManager(),
        };

        public Permission CheckSelfPermission(string permission) =>
            Device.Current.Denied.Contains(permission) ? Permission.Denied : Permission.Granted;

        public void StartActivity(Intent intent)
        {
            Device.Current.Resolve(intent);
            Device.Current.Post(() => Device.Current.Launch(intent, null, -1));
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        internal Type Component;
        internal string Type, Title;
        internal Intent Target;
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(Context context, Type type) => Component = type;

        public Intent(string action, Android.Net.Uri uri = null) => (Action, Data) = (action, uri);

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        /// <summary>
        /// Flags and categories are dropped here, so ClearTop has no effect on the back stack as it
        /// would on Android.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent AddCategory(string category) => this;

        /// <summary>
        /// On Android, SetType clears the data and SetData clears the type, but this stub keeps the
        /// other value.
        /// </summary>
        public Intent SetType(string type) => SetDataAndType(Data, type);

        public Intent SetData(Android.Net.Uri data) => SetDataAndType(data, Type);

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            (Data, Type) = (data, type);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.GetValueOrDefault(name);

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { Target = target, Title = title };
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        void Apply();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public string GetString(int id) => Device.Current.Text(id);
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public class Handler
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        R = 30,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.Current.Sdk;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : ISharedPreferences, ISharedPreferencesEditor
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new PreferenceManager();

        public bool GetBoolean(string key, bool defValue) => Device.Current.Preferences.TryGetValue(key, out var value) ? value : defValue;

        public ISharedPreferencesEditor Edit() => this;

        /// <summary>
        /// This writes to the device at once. An Android editor holds its changes until Apply or
        /// Commit, and Apply is empty here.
        /// </summary>
        public ISharedPreferencesEditor PutBoolean(string key, bool value)
        {
            Device.Current.Preferences[key] = value;
            return this;
        }

        public void Apply() { }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Warn(string tag, string msg) => Device.Current.Show($"log W {tag} {msg}");

        public static void Error(string tag, string msg) => Device.Current.Show($"log E {tag} {msg}");
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        readonly System.Uri uri;

        /// <summary>
        /// System.Uri throws on a relative or malformed string, while Android's Uri.Parse accepts
        /// any text.
        /// </summary>
        Uri(string text) => (this.text, uri) = (text, new System.Uri(text));

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => uri.Scheme;

        public string Host => uri.Host;

        public string Path => uri.AbsolutePath;

        /// <summary>
        /// For "/a/b/" this gives "b/", and for a bare host it gives "/", where Android gives "b"
        /// and null.
        /// </summary>
        public string LastPathSegment => System.Uri.UnescapeDataString(uri.Segments.Last());

        public override string ToString() => text;
    }

    public class NetworkInfo
    {
        public bool IsConnected => !Device.Current.Offline;
    }

    public class ConnectivityManager
    {
        /// <summary>
        /// This is never null here. Android returns null when no network is active, so here offline
        /// shows only as IsConnected being false.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}

namespace Android.Locations
{
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum Accuracy
    {
        Fine = 1,
    }

    public enum Availability
    {
        OutOfService = 0,
    }

    public class Criteria
    {
        public Accuracy Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager
    {
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => new List<string> { "gps" };

        /// <summary>
        /// minTime and minDistance are ignored and there is no permission check, whereas Android
        /// throws SecurityException without a location permission.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener) => Device.Current.LocationListeners.Add(listener);

        public void RemoveUpdates(ILocationListener listener) => Device.Current.LocationListeners.Remove(listener);
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
    }

    public struct Color
    {
        internal string Name;

        public static Color Gray => new Color { Name = "gray" };
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Secure = 8192,
    }

    public class Window
    {
        /// <summary>
        /// This does nothing here. On Android the Secure flag keeps the window out of screenshots
        /// and the recent-apps preview.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
    }

    public class View
    {
        internal string Name;

        public int Id { get; internal set; }
        public Context Context { get; internal set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }

        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }
}

namespace Android.Widget
{
    using Android.Graphics;

    public class TextView : View
    {
        string text = "";
        internal Color TextColor;

        public string Text
        {
            get => text;
            set
            {
                text = value;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs());
            }
        }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) => TextColor = color;
    }

    public class Button : TextView
    {
    }

    public class EditText : TextView
    {
    }

    public class ProgressBar : View
    {
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Device.Current.Show("toast " + text);
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager
    {
    }
}

namespace Android.Security.Keystore
{
    public static class KeyProperties
    {
        public const string KeyAlgorithmAes = "AES";
        public const string BlockModeCbc = "CBC";
        public const string EncryptionPaddingPkcs7 = "PKCS7Padding";
    }

    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
    }

    public class KeyGenParameterSpec
    {
        internal string Alias;

        public class Builder
        {
            readonly KeyGenParameterSpec spec = new KeyGenParameterSpec();

            public Builder(string keystoreAlias, KeyStorePurpose purposes) => spec.Alias = keystoreAlias;

            public Builder SetBlockModes(params string[] blockModes) => this;

            public Builder SetEncryptionPaddings(params string[] paddings) => this;

            /// <summary>
            /// This is dropped in this stub. On Android a key made with this flag can only be used
            /// after the user authenticates.
            /// </summary>
            public Builder SetUserAuthenticationRequired(bool required) => this;

            public KeyGenParameterSpec Build() => spec;
        }
    }
}
