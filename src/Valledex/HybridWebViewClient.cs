using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using System;
using Xamarin.Essentials;
using System.Net;

namespace Valledex
{
	class HybridWebViewClient : WebViewClient
	{
		Context context;
		String domainUrl;
		String hapiProviderSSO;

		public HybridWebViewClient(Context context, String domainUrl) : base()
		{
			this.context = context;
			this.domainUrl = domainUrl;
		}

		/// <summary>
		/// This will display a notification or a message to the user that the server is not reachable due to losing internet connectivity or if our server is down.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="url">URL.</param>
		/// <param name="favicon">Favicon.</param>
		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			// With no connection only the alert shows; the base call, toasts and hiding are
			// skipped.
			if (!Connectivity.IsConnected(context))
			{
				AlertDialog.Builder builder = new AlertDialog.Builder(context);
				AlertDialog alert = builder.Create();
				alert.SetTitle("Error");
				alert.SetMessage("Server is not reachable! Please check your internet connection.");
				alert.SetButton("OK", (c, ev) =>
				{
					alert.Hide();
				});
				alert.Show();
			}
			else
			{
				base.OnPageStarted(view, url, favicon);
				// Logout returns before the view is hidden, so it stays visible while the logout
				// page loads.
				if (url.Contains("/logout.aspx"))
				{
					Toast.MakeText(context, "Logging Out...", ToastLength.Short).Show();
					return;
				}
				Toast.MakeText(context, "Loading...", ToastLength.Short).Show();
				// Hidden until OnPageFinished shows it; it stays hidden on the loginerror,
				// mobileloglnlotlllowed and 2faviewrequired pages.
				view.Visibility = Android.Views.ViewStates.Invisible;

				if (url.ToLower().Contains("https://auth.humanapi.co/v2/client/oauth2/callback?"))
				{
					view.LoadUrl(domainUrl + "/components/tracker/index.aspx?connect=true");
				}
			}
		}

		public override void OnLoadResource(Android.Webkit.WebView view, string url)
		{
			base.OnLoadResource(view, url);

			if (url.ToLower().Contains("https://connect.humanapi.co") && url.ToLower().Contains("clientuserid") && !url.ToLower().Contains("publictoken") )
			{
				// Stored so the next external-content link returns here instead of going back.
				MainActivity.trackUrl = domainUrl + "/components/tracker/index.aspx?connect=true";
				view.LoadUrl(domainUrl + "/ExternalRedirect.aspx?lnk=" + WebUtility.UrlEncode("/components/tracker/index.aspx?komposer=E84D5461EFDADACEBFEFE33EF0EC99D8"));

			}

		}

		/// <summary>
		/// this will perform scaling add edit text on the webview;
		/// after load , this will show the view now.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="url">URL.</param>
		public override void OnPageFinished(Android.Webkit.WebView view, string url)
		{
			base.OnPageFinished(view, url);

			//set the javascript code on a string.
			String command = "var meta = document.createElement('meta');meta.setAttribute('name', 'viewport');meta.setAttribute('content', 'width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no');document.getElementsByTagName('head')[0].appendChild(meta);$('.AuthWallet__add-button-link').hide();";

			//inject the javascript on the webview/
			view.LoadUrl("javascript:(function() { " +
			   command + "})()");

			// Cache and cookies are cleared before LoginActivity starts, so the old session is not
			// reused.
			if (url.Contains("/logout.aspx"))
			{
				view.StopLoading();
				view.ClearCache(true);
				CookieManager.Instance.RemoveSessionCookie();
				CookieManager.Instance.RemoveAllCookie();

				Intent intent = new Intent(context, typeof(LoginActivity));
				context.StartActivity(intent);
			}

			//this will make the webview visible on the screen.
			if (!url.Contains("/loginerror/") && !url.Contains("/mobileloglnlotlllowed/") && !url.Contains("/2faviewrequired/"))
				view.Visibility = Android.Views.ViewStates.Visible;
		}

		public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
		{
			base.OnReceivedError(view, errorCode, description, failingUrl);
		}

		/// <summary>
		/// Whenever our url is being change this OverrideUrlLoading will handle that.
		/// </summary>
		/// <returns><c>true</c>, if url loading was overridden, <c>false</c> otherwise.</returns>
		/// <param name="webView">Web view.</param>
		/// <param name="url">URL.</param>
		public override bool ShouldOverrideUrlLoading(WebView webView, String url)
		{
			Console.WriteLine(url);

			// Only not-found redirects on the app's own domain show this dialog; OK opens
			// RegisterActivity.
			if (url.Contains("?notfound=1") && url.Contains(context.GetString(Resource.String.domainUrl)))
			{
				webView.StopLoading();

				AlertDialog.Builder builder = new AlertDialog.Builder(context);
				AlertDialog alert = builder.Create();
				alert.SetTitle("Invalid Code");
				alert.SetMessage("Check you registration code or contact your service team.");
				alert.SetButton("OK", (c, ev) =>
				{
					Intent intent = new Intent(context, typeof(RegisterActivity));
					context.StartActivity(intent);
				});
				alert.Show();

				return false;
			}

			if (url.ToLower().Contains("externalcontent=y") || url.ToLower().Contains("/appointment-requests/downloadappointment.aspx"))
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse(url);
				Intent myIntent = new Intent(Intent.ActionView, uri);
				context.StartActivity(myIntent);

				// An empty trackUrl means no pending return page; it is reset after one use.
				if (MainActivity.trackUrl != "")
				{
					webView.LoadUrl(MainActivity.trackUrl);
					MainActivity.trackUrl = "";
				}
				else
				{
					webView.GoBack();
				}

				return false;
			}


			if (url.ToLower().Contains("https://user.humanapi.co/x/close"))
			{
				webView.LoadUrl(domainUrl + "/components/tracker/index.aspx?connect=true");
			}
			else if (url.Contains(".pdf"))
			{
				Intent intent = new Intent(Intent.ActionView);
				intent.SetDataAndType(Android.Net.Uri.Parse(url), "application/pdf");
				try
				{
					context.StartActivity(intent);
				}
				catch (ActivityNotFoundException)
				{
				}

				// Returning false still lets the WebView load the PDF URL itself, whether or not a
				// viewer opened.
				return false;
			}
			else if (url.ToLower().Contains("provider_id=55dcac1ba2a64df204e3d5a0"))
			{
				// Kept so a later sign-in error page can reload this provider URL.
				hapiProviderSSO = url;
				return false;
			}
			else if (url.ToLower().Contains("https://accounts.google.com/signin/oauth/error?authError=".ToLower()))
			{
				webView.StopLoading();
				// Relies on hapiProviderSSO having been stored by an earlier provider link.
				webView.LoadUrl(hapiProviderSSO);
			}
			else if (url.ToLower().Contains("http://") || url.ToLower().Contains("https://"))
			{
				// Ordinary web links load in the WebView, which must be visible for them.
				webView.Visibility = Android.Views.ViewStates.Visible;
				return false;
			}
			else
			{
				// Other schemes leave the current page and are handed to another app.
				webView.StopLoading();
				webView.GoBack();
				// Handle anything else as an Android link (above should catch anything that's http or https)
				Android.Net.Uri uri = Android.Net.Uri.Parse(url);
				Intent myIntent = new Intent(Intent.ActionView, uri);
				try
				{
					context.StartActivity(myIntent);
				}
				catch (ActivityNotFoundException)
				{
					// No app takes this link; the page stays where it was.
				}
				return true; // The WebView can't load it
			}
			return true;
		}
	}
}
