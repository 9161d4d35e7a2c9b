using Android.Content;
using Android.Net;

namespace Valledex
{
    /// <summary>
    /// Tells whether the device has a connected network before the portal is asked for anything.
    /// </summary>
    public static class Connectivity
    {
        public static bool IsConnected(Context context)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            return connectivityManager.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
        }
    }
}
