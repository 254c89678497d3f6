/*
 * Keeps an unbound background service alive for the app's push handling. It does no work itself
 * and asks the system to restart it if killed.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Dalmedor.Droid
{
    [Service]
    public class PushNotificationService : Service
    {
        public override void OnCreate()
        {
            base.OnCreate();
        }

        /// <summary>
        /// Sticky makes the system recreate the service after killing it, with a null intent.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Returning null means clients cannot bind; the service is only started.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
