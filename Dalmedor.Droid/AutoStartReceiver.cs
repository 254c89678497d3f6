/*
 * Listens for the boot-completed broadcast, then starts PushNotificationService and cancels any
 * alarm set for it. Errors are logged and reported to App Center, never rethrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.AppCenter.Crashes;

namespace Dalmedor.Droid
{
    /// <summary>
    /// Exported so the system can deliver the boot broadcast; the filter subscribes only to boot
    /// completion.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class AutoStartReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Exported receivers can also get explicit intents, so only the boot action triggers a
            // start.
            if (intent.Action == Intent.ActionBootCompleted)
            {
                System.Console.WriteLine("DEBUG ANDROID: Boot completed, trying to auto start app..");
                Android.Util.Log.Debug("BootReceiver", "DEBUG ANDROID: Boot completed, trying to auto start app..");
                TryStartApp(context);
            }
        }

        private void TryStartApp(Context context)
        {
            try
            {
                var service = new Intent(context, typeof(PushNotificationService));
                service.AddFlags(ActivityFlags.NewTask);
                context.StartService(service);

                // From KitKat on, cancels any alarm whose PendingIntent matches this service with
                // request code 0; nothing is rescheduled.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    var pintent = PendingIntent.GetService(context, 0, new Intent(context, typeof(PushNotificationService)), 0);

                    AlarmManager alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
                    alarm.Cancel(pintent);
                }

                System.Console.WriteLine("DEBUG ANDROID: Service started");
                Android.Util.Log.Debug("AutoStartReceiver", "DEBUG ANDROID: Service started");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("DEBUG ANDROID: Service could not be started");
                Android.Util.Log.Debug("AutoStartReceiver", $"DEBUG ANDROID: Service could not be started");
                Android.Util.Log.Debug("AutoStartReceiver", $"{ex}");
                Crashes.TrackError(ex);
            }
        }
    }
}
