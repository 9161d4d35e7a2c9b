// Stand-in for Android.Webkit: called members only. The WebView renders nothing; a page load is posted
// to the device's UI thread and runs the WebViewClient's OnPageStarted and OnPageFinished, and the page
// shown is the last one loaded. Cookies live on the stand-in device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using StandIn;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public static class GeolocationPermissions
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public enum ClientError
    {
        Unknown = -1,
    }

    public class DownloadEventArgs : EventArgs
    {
        public string Url { get; internal set; }
    }

    public class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebChromeClient
    {
        public class FileChooserParams
        {
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data) =>
                resultCode == (int)Android.App.Result.Ok && data?.Data != null ? new[] { data.Data } : null;
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
    }

    public class WebSettings
    {
        public enum PluginState
        {
            On = 0,
        }

        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 13; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0 Mobile Safari/537.36";

        public void SetGeolocationEnabled(bool flag) { }
        public void SetGeolocationDatabasePath(string databasePath) { }
        public void SetAppCacheEnabled(bool flag) { }
        public void SetPluginState(PluginState state) { }
    }

    public class WebView : View
    {
        internal WebViewClient Client = new WebViewClient();
        internal WebChromeClient ChromeClient = new WebChromeClient();
        internal List<string> History = new List<string>();
        // Counts the loads, back steps and stops asked for, so that a page navigation which the client
        // replaced by one of its own is not loaded after it.
        int navigations;

        public WebSettings Settings { get; } = new WebSettings();

        public event EventHandler<DownloadEventArgs> Download;

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void SetWebChromeClient(WebChromeClient client) => ChromeClient = client;

        public void LoadUrl(string url)
        {
            // A javascript: URL is only reported as a screen line here; Android's WebView would
            // run the script in the page.
            if (url.StartsWith("javascript:"))
            {
                Device.Current.Show("script " + url);
                return;
            }
            navigations++;
            Device.Current.Post(() => Open(url, true));
        }

        public void GoBack()
        {
            navigations++;
            if (History.Count > 1)
            {
                History.RemoveAt(History.Count - 1);
                string previous = History[^1];
                Device.Current.Post(() => Open(previous, false));
            }
        }

        /// <summary>
        /// A load that is already posted still runs in this stub, since stopping only adds to
        /// navigations, unlike Android, which stops the current load.
        /// </summary>
        public void StopLoading() => navigations++;

        public void ClearCache(bool includeDiskFiles) => Device.Current.Show("cache cleared");

        void Open(string url, bool addToHistory)
        {
            if (addToHistory)
            {
                History.Add(url);
            }
            Client.OnPageStarted(this, url, null);
            Client.OnPageFinished(this, url);
        }

        internal void Navigate(string url)
        {
            int asked = navigations;
            if (!Client.ShouldOverrideUrlLoading(this, url) && asked == navigations)
            {
                LoadUrl(url);
            }
        }

        internal void StartDownload(string url) => Download?.Invoke(this, new DownloadEventArgs { Url = url });
    }

    public class CookieSyncManager
    {
        public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void SetAcceptCookie(bool accept) { }

        /// <summary>
        /// Keeps one value per host, replacing any before it, unlike Android's CookieManager, which
        /// keeps each cookie by name and returns all of a URL's cookies joined together.
        /// </summary>
        public void SetCookie(string url, string value) => Device.Current.Cookies[new System.Uri(url).Host] = value;

        public string GetCookie(string url) => Device.Current.Cookies.GetValueOrDefault(new System.Uri(url).Host);

        /// <summary>
        /// Does nothing in this stub, unlike Android, where session cookies are removed.
        /// </summary>
        public void RemoveSessionCookie() { }

        public void RemoveAllCookie() => Device.Current.Cookies.Clear();
    }
}
