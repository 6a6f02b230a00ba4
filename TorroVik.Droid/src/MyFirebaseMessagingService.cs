/*
 * Receives Firebase Cloud Messaging messages and shows each as a local notification that opens
 * MainActivity, copying the message's data pairs into the launch intent as extras.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Firebase.Messaging;
using Java.Util.Concurrent.Atomic;

namespace TorroVik.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]

    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Per-instance counter: IncrementAndGet returns 1 for the first message, giving each
        // notification its own ID and PendingIntent request code so earlier ones are not replaced.
        AtomicInteger atomicInteger = new AtomicInteger(0);
        public static readonly string CHANNEL_ID = "my_notification_channel";
        const string TAG = "MyFirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            // A data-only message has no notification payload, leaving title and body null.
            var body = message.GetNotification()?.Body;
            var title = message.GetNotification()?.Title;

            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                SendNotification(title, body, message.Data);
            });
        }
        void SendNotification(string messageTitle, string messageBody, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);

            foreach (var key in data.Keys)
            {
                // Data keys such as migMag or wig reach MainActivity.OnCreate, which reads them as
                // extras.
                intent.PutExtra(key, data[key]);
            }

            var notificationId = atomicInteger.IncrementAndGet();
            // OneShot lets this pending intent fire only once.
            var pendingIntent = PendingIntent.GetActivity(this, notificationId/*requestCode*/, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new NotificationCompat.Builder(this, CHANNEL_ID)
                                      .SetSmallIcon(Resource.Drawable.notification_icon)
                                      .SetContentTitle(messageTitle)
                                      .SetContentText(messageBody)
                                      .SetAutoCancel(true)
                                      .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            notificationManager.Notify(notificationId/*Id*/, notificationBuilder.Build());
        }
    }
}
