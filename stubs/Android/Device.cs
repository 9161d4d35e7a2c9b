// The stand-in device: it boots the app, keeps the activity stack, the screen and what the platform
// stores (preferences, secure storage, keys, cookies, notifications), and runs the device commands of
// DESIGN.md. Everything runs on one UI thread (the caller's, while Start or Run lasts), whose
// SynchronizationContext brings awaited work back to it; the screen is printed once posted work is done
// and the app's network requests are answered. An answer is held back until the UI thread ends the work
// it is doing; if that takes Android's 5 seconds, the UI thread is blocked waiting for it and shows "anr".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Hardware.Fingerprint;
using Firebase.Messaging;

namespace StandIn
{
    public class Device
    {
        public static Device Current { get; private set; }

        internal int Sdk = 33;
        internal bool Offline, NoPlayServices, NoFingerprintHardware, NoScreenLock, NoFingerprints;
        internal HashSet<string> Denied = new HashSet<string>();
        internal Dictionary<string, bool> Preferences = new Dictionary<string, bool>();
        internal Dictionary<string, string> SecureValues = new Dictionary<string, string>();
        internal Dictionary<string, string> Cookies = new Dictionary<string, string>();
        internal Dictionary<string, string> Channels = new Dictionary<string, string>();
        internal Dictionary<string, Java.Security.IKey> Keys = new Dictionary<string, Java.Security.IKey>();
        internal Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();
        internal List<ILocationListener> LocationListeners = new List<ILocationListener>();
        internal List<AlertDialog> Dialogs = new List<AlertDialog>();
        internal (FingerprintManagerCompat.CryptoObject Crypto, FingerprintManagerCompat.AuthenticationCallback Callback) Sensor;
        internal string Token = Guid.NewGuid().ToString("N");

        readonly Assembly app;
        readonly Type resource;
        readonly Dictionary<string, string> strings;
        readonly List<Activity> stack = new List<Activity>();
        readonly List<string> events = new List<string>();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly UiContext ui;
        int operations, requests, finished;
        bool answered, working;
        Thread uiThread;
        bool home;
        (Activity Activity, int RequestCode) chooser;

        public Device(Assembly app, params string[] flags)
        {
            Current = this;
            this.app = app;
            ui = new UiContext(this);
            resource = app.GetTypes().First(t => t.Name == "Resource");
            // Only the default values folder is read, so no localized strings apply here, unlike
            // Android, which picks a values folder by the device's locale; the --string flags
            // below overwrite single entries.
            strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root
                .Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            for (int i = 0; i < flags.Length; i++)
            {
                switch (flags[i])
                {
                    case "--sdk": Sdk = int.Parse(flags[++i]); break;
                    case "--offline": Offline = true; break;
                    case "--no-play-services": NoPlayServices = true; break;
                    case "--deny": Denied.Add(flags[++i]); break;
                    case "--no-fingerprint-hardware": NoFingerprintHardware = true; break;
                    case "--no-screen-lock": NoScreenLock = true; break;
                    case "--no-fingerprints": NoFingerprints = true; break;
                    case "--string":
                        string[] setting = flags[++i].Split('=', 2);
                        strings[setting[0]] = setting[1];
                        break;
                    default: throw new ArgumentException("unknown flag " + flags[i]);
                }
            }
        }

        Activity Top => stack.LastOrDefault();

        WebView Page => Top.Views.OfType<WebView>().First();

        /// <summary>Launches the activity marked MainLauncher, as the launcher icon does, or the one that
        /// the intent names.</summary>
        public string Start(Intent intent = null)
        {
            Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return Run(() => Launch(intent ?? new Intent(null, launcher), null, -1));
        }

        public string Run(string command) => Run(() => Do(command));

        string Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                uiThread = Thread.CurrentThread;
                Post(action);
                // Right after an answer, its awaited continuation is still on its way to the queue.
                while (queue.TryTake(out Action work, operations > 0 || requests > 0 ? 30000 : answered ? 1000 : 0))
                {
                    answered = false;
                    working = true;
                    work();
                    working = false;
                    Interlocked.Increment(ref finished);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return Screen();
        }

        internal void Post(Action work) => queue.Add(work);

        internal void Show(string line) => events.Add(line);

        void Do(string command)
        {
            string[] words = command.Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            Activity top = Top;
            switch (words[0])
            {
                case "tap":
                    View view = top.Views.First(v => v.Name == arg);
                    if (view.Enabled)
                    {
                        view.PerformClick();
                    }
                    break;
                case "type":
                    string[] input = arg.Split(' ', 2);
                    ((TextView)top.Views.First(v => v.Name == input[0])).Text = input.Length > 1 ? input[1] : "";
                    break;
                case "press":
                    AlertDialog dialog = Dialogs.Last(d => d.Showing && d.Owner == top);
                    dialog.Showing = false;
                    dialog.Buttons[arg](dialog, new DialogClickEventArgs());
                    break;
                case "back": top.OnBackPressed(); break;
                case "home":
                    Hide(top);
                    home = true;
                    break;
                case "resume":
                    home = false;
                    Return(Top);
                    break;
                case "open": Launch(new Intent(Intent.ActionView, Android.Net.Uri.Parse(arg)), null, -1); break;
                case "link": Page.Navigate(arg); break;
                case "resource": Page.Client.OnLoadResource(Page, arg); break;
                case "download": Page.StartDownload(arg); break;
                case "choose": Page.ChromeClient.OnShowFileChooser(Page, new PageCallback(), null); break;
                case "pick": chooser.Activity.OnActivityResult(chooser.RequestCode, Result.Ok, new Intent(null, Android.Net.Uri.Parse(arg))); break;
                case "cancel": chooser.Activity.OnActivityResult(chooser.RequestCode, Result.Canceled, null); break;
                case "geo": Page.ChromeClient.OnGeolocationPermissionsShowPrompt(arg, new PageCallback()); break;
                case "push":
                    string[] message = arg.Split('|', 2);
                    Type service = app.GetTypes().First(t => t.GetCustomAttribute<ServiceAttribute>() != null
                        && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
                    ((FirebaseMessagingService)Activator.CreateInstance(service)).OnMessageReceived(new RemoteMessage(message[0], message[1]));
                    break;
                case "notification":
                    KeyValuePair<int, Notification> shown = Notifications.Last();
                    if (shown.Value.AutoCancel)
                    {
                        Notifications.Remove(shown.Key);
                    }
                    shown.Value.ContentIntent?.Send();
                    break;
                case "finger":
                    var (crypto, callback) = Sensor;
                    if (arg == "unknown")
                    {
                        callback?.OnAuthenticationFailed();
                        break;
                    }
                    Sensor = default;
                    if (arg == "ok")
                    {
                        callback?.OnAuthenticationSucceeded(new FingerprintManagerCompat.AuthenticationResult { CryptoObject = crypto });
                    }
                    else
                    {
                        callback?.OnAuthenticationError(5, new Java.Lang.String("Fingerprint operation canceled."));
                    }
                    break;
                case "location":
                    double[] fix = arg.Split(' ').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                    foreach (ILocationListener listener in LocationListeners.ToList())
                    {
                        listener.OnLocationChanged(new Location { Latitude = fix[0], Longitude = fix[1] });
                    }
                    break;
                default: throw new ArgumentException("unknown command " + command);
            }
        }

        /// <summary>The activity that the intent names or whose IntentFilter matches it, or null when another
        /// app takes it: a browser, the dialer, mail or the chooser. No app takes any other intent.</summary>
        internal Type Resolve(Intent intent)
        {
            Type type = intent.Component ?? app.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Activity))
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent)));
            if (type == null && intent.Target == null && !new[] { "http", "https", "tel", "mailto" }.Contains(intent.Data?.Scheme))
            {
                throw new ActivityNotFoundException();
            }
            return type;
        }

        /// <summary>Starts the activity that the intent resolves to; any other intent goes to another app.</summary>
        internal void Launch(Intent intent, Activity from, int requestCode)
        {
            Type type = Resolve(intent);
            if (type == null)
            {
                chooser = (from, requestCode);
                string what = intent.Target != null ? $"\"{intent.Title}\" {intent.Target.Type}" : $"{intent.Data} {intent.Type}";
                Show($"outside {intent.Action.Split('.').Last()} {what}".TrimEnd());
                return;
            }
            if (Top != null && !home)
            {
                // The old activity is paused and stopped before the new one is created, unlike
                // Android, where it is paused first but stopped only after the new one has been
                // created, started and resumed.
                Hide(Top);
            }
            home = false;
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            stack.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
        }

        static bool Matches(IntentFilterAttribute filter, Intent intent) =>
            filter.Actions.Contains(intent.Action) && intent.Data != null && intent.Data.Scheme == filter.DataScheme
            && (filter.DataHost.StartsWith("*.") ? intent.Data.Host.EndsWith(filter.DataHost.Substring(1)) : intent.Data.Host == filter.DataHost)
            && intent.Data.Path.StartsWith(filter.DataPathPrefix);

        // An activity that leaves the screen is paused and stopped; a NoHistory one is finished.
        void Hide(Activity activity)
        {
            Leave(activity);
            if (activity.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                Destroy(activity);
            }
        }

        internal void Finish(Activity activity)
        {
            if (!stack.Contains(activity))
            {
                return;
            }
            bool shown = activity == Top && !home;
            if (shown)
            {
                // The finishing activity is paused, stopped and destroyed before the one below
                // restarts, unlike Android, which resumes the one below right after the pause and
                // only then stops and destroys the finished one.
                Leave(activity);
            }
            Destroy(activity);
            if (shown && Top != null)
            {
                Return(Top);
            }
        }

        static void Leave(Activity activity)
        {
            activity.OnPause();
            activity.OnStop();
        }

        static void Return(Activity activity)
        {
            activity.OnRestart();
            activity.OnStart();
            activity.OnResume();
        }

        void Destroy(Activity activity)
        {
            stack.Remove(activity);
            activity.OnDestroy();
        }

        internal List<View> Inflate(Context context, int layout)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Name("Layout", layout) + ".xml");
            // Only elements with an android:id become views, and they come out as one flat list,
            // unlike Android's inflater, which turns every element into a view in a tree.
            return XDocument.Load(file).Descendants().Where(e => e.Attribute(android + "id") != null).Select(e =>
            {
                Type type = typeof(View).Assembly.GetTypes().First(t => t.Name == e.Name.LocalName && typeof(View).IsAssignableFrom(t));
                var view = (View)Activator.CreateInstance(type);
                view.Name = ((string)e.Attribute(android + "id")).Split('/')[1];
                view.Id = (int)resource.GetNestedType("Id").GetField(view.Name).GetValue(null);
                view.Context = context;
                if (view is TextView text)
                {
                    // The text attribute is taken as written, so a reference such as @string/name
                    // stays literal here, whereas Android resolves it to the string resource.
                    text.Text = (string)e.Attribute(android + "text") ?? "";
                }
                return view;
            }).ToList();
        }

        internal string Text(int id) => strings[Name("String", id)];

        string Name(string kind, int id) => resource.GetNestedType(kind).GetFields().First(f => (int)f.GetValue(null) == id).Name;

        string Screen()
        {
            Activity top = home ? null : Top;
            var lines = new List<string> { "== " + (top?.GetType().Name ?? "home") };
            if (top != null)
            {
                lines.AddRange(top.Views.Select(Describe));
                lines.AddRange(Dialogs.Where(d => d.Showing && d.Owner == top)
                    .Select(d => $"dialog \"{d.Title}\" \"{d.Message}\" [{string.Join("] [", d.Buttons.Keys)}]"));
            }
            lines.AddRange(Channels.Select(c => $"channel {c.Key} \"{c.Value}\""));
            lines.AddRange(Notifications.Values.Select(n => $"notification \"{n.Title}\" \"{n.Text}\""));
            lines.AddRange(events);
            events.Clear();
            return string.Join("\n", lines);
        }

        static string Describe(View view)
        {
            string line = view.Name + " " + view.GetType().Name;
            if (view is WebView page)
            {
                line += " " + page.History.LastOrDefault();
            }
            else if (view is TextView text)
            {
                line += $" \"{text.Text}\"" + (text.TextColor.Name == null ? "" : " " + text.TextColor.Name);
            }
            line += view.Enabled ? "" : " disabled";
            return line + (view is WebView || view.Visibility != ViewStates.Visible ? " " + view.Visibility.ToString().ToLower() : "");
        }

        // What the page hands the app's callbacks: the chosen files, and the geolocation answer.
        class PageCallback : IValueCallback, GeolocationPermissions.ICallback
        {
            public void OnReceiveValue(object value) =>
                Current.Show("upload " + (value is Android.Net.Uri[] uris ? string.Join(" ", uris.Select(u => u.ToString())) : "none"));

            public void Invoke(string origin, bool allow, bool retain) => Current.Show($"geolocation {origin} {(allow ? "allowed" : "refused")}");
        }

        // Listens to System.Net.Http for the whole process; the requests count on the current device.
        static readonly Network network = new Network();

        class Network : EventListener
        {
            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http")
                {
                    EnableEvents(source, EventLevel.Informational);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                Device device = Current;
                if (e.EventName == "RequestStart")
                {
                    Interlocked.Increment(ref device.requests);
                }
                else if (e.EventName == "RequestStop")
                {
                    int item = Volatile.Read(ref device.finished);
                    bool blocked = device.working && device.uiThread != Thread.CurrentThread
                        && !SpinWait.SpinUntil(() => Volatile.Read(ref device.finished) != item, 5000);
                    device.Post(() =>
                    {
                        Interlocked.Decrement(ref device.requests);
                        device.answered = true;
                        if (blocked)
                        {
                            device.Show("anr the UI thread waited for the network");
                        }
                    });
                }
            }
        }

        class UiContext : SynchronizationContext
        {
            readonly Device device;

            public UiContext(Device device) => this.device = device;

            public override void Post(SendOrPostCallback d, object state) => device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override void OperationStarted() => Interlocked.Increment(ref device.operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref device.operations);
        }
    }
}
