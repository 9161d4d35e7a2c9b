using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Firebase.Messaging;
using System;
using Valledex;

[Service(Exported = true)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class MyFirebaseListenerService : FirebaseMessagingService
{
    public override void OnMessageReceived(RemoteMessage message)
    {            
        base.OnMessageReceived(message);
        var notification = message.GetNotification();
        if (notification != null)
        {
            var title = notification.Title;
            var body = notification.Body;
            SendNotification(title, body);
        }
    }

    private void SendNotification(string title, string body)
    {
        // Creating an Intent for the MainActivity and passing the message with it
        var intent = new Intent(this, typeof(MainActivity));
        intent.AddFlags(ActivityFlags.ClearTop);
        // Only a non-empty auto-login URL yields a tap target; the empty check keeps the split
        // below from running on nothing.
        if (MainActivity.AutologinUrl != string.Empty)
        {
            var arr = System.Text.RegularExpressions.Regex.Split(MainActivity.AutologinUrl, ".example/");
            var autoLoginUrl = arr[0] + ".example" + GetString(Resource.String.components_member_loginpage_request_authenticateTokenNotification);
            // Cleared so only the first notification after sign-in carries the link; later ones
            // open the activity with no extra.
            MainActivity.AutologinUrl = string.Empty;
            intent.PutExtra("autoLoginUrl", autoLoginUrl);
        }
        // OneShot lets the tap fire once; request code 0 with UpdateCurrent means each new
        // notification's intent, extras included, takes the place of the last one.
        var pendingIntent = PendingIntent.GetActivity(this, 0,
            intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

        // Set the Notification Sound
        var defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

        // Building the notification, on the channel that MainActivity creates (Android 8 and later
        // drop a notification without one)
        var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
            .SetSmallIcon(Resource.Drawable.notifyicon)
            .SetContentTitle(title)
            .SetContentText(body)
            .SetAutoCancel(true)
            .SetSound(defaultSoundUri)
            .SetNumber(10)
            .SetContentIntent(pendingIntent);

        // Displaying the notification
        var notificationManager = NotificationManager.FromContext(this);
        // Fixed id 0 means each message replaces the shown notification instead of stacking.
        notificationManager.Notify(0, notificationBuilder.Build());
    }
}
