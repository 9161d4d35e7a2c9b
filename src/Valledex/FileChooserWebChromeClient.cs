/*
 * Passes WebView file-chooser requests to a delegate from the host, and answers page geolocation
 * prompts based on the fine-location permission. Both chooser entry points hand the page's value
 * callback to that delegate. The first prompt that lacks permission requests it and stores the
 * origin and callback until OnLocationPermissionResult answers; later prompts are refused at once
 * while permission is still missing.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using System;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content;
using Android.Hardware.Camera2;
using Android.Runtime;
using Java.IO;
using AndroidX.Core.App;
using static Android.Webkit.WebChromeClient;

namespace Valledex
{
	/// <summary>
	/// w8 for callback (android.webkit. webview.webchromeclient.onshowfilechooser)
	/// </summary>
	class FileChooserWebChromeClient : WebChromeClient
	{
		MainActivity context;
		Context mContext;

		private bool hasRequestedLocPermission;
		private string geolocationOrigin;
		private GeolocationPermissions.ICallback geolocationCallback;
		Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback;

		public FileChooserWebChromeClient(Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback, Context context)
		{
			this.callback = callback;
			// mContext must be an Activity, because the location request casts it to one.
			this.mContext = context;
		}

		[Export]
		public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType, Java.Lang.String capture)
		{
			callback(uploadMsg, acceptType, capture);
		}

		public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback uploadMsg, FileChooserParams fileChooserParams)
		{
			try
			{
				// Exceptions from the delegate are swallowed, and true is still returned, so
				// WebView treats the chooser as handled and waits on uploadMsg.
				callback(uploadMsg, null, null);
			}
			catch (Exception)
			{
			}

			GC.KeepAlive(webView);
			GC.KeepAlive(uploadMsg);
			GC.KeepAlive(fileChooserParams);

			return true;
		}

		public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
		{

			if (mContext.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
			{
				// The request is made only once per client; after that, prompts are denied without
				// asking again.
				if (!hasRequestedLocPermission)
				{
					ActivityCompat.RequestPermissions(
							(Activity)mContext,
							new string[]
							{
						Manifest.Permission.AccessFineLocation
							},
							0
					);

					hasRequestedLocPermission = true;
					// Answered in OnLocationPermissionResult once the user has chosen.
					geolocationOrigin = origin;
					geolocationCallback = callback;
				}
				else
				{
					// The third argument, false, means the answer is not remembered for this
					// origin.
					callback.Invoke(origin, false, false);
				}
			}
			else
			{
				callback.Invoke(origin, true, false);
			}
		}

		public void OnLocationPermissionResult(bool granted)
		{
			geolocationCallback?.Invoke(geolocationOrigin, granted, false);
			// Cleared so that a second result cannot answer the same prompt twice.
			geolocationCallback = null;
		}
	}
}
