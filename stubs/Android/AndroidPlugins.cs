// Stand-ins for the Android parts of Xamarin.Essentials, Plugin.CurrentActivity and
// Plugin.FirebasePushNotification. Firebase is not rebuilt: the manager gives the device a token
// and turns an opened notification's intent into the plugin's event.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        /// <summary>
        /// The body is empty in this stub, whereas Xamarin.Essentials hands the results on to its
        /// pending permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CurrentActivityImplementation
    {
        public Activity Activity { get; set; }

        public Application Application { get; private set; }

        public void Init(Application application) => Application = application;
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        /// <summary>
        /// Intent extra that marks a notification the user opened.
        /// </summary>
        public const string NotificationExtra = "notification";

        public static string DefaultNotificationChannelId { get; set; }

        public static string DefaultNotificationChannelName { get; set; }

        public static int IconResource { get; set; }

        public static Android.Graphics.Color Color { get; set; }

        /// <summary>
        /// The channel and auto-registration flags are ignored here and no notification channel is
        /// made, unlike the real plugin.
        /// </summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            var current = CrossFirebasePushNotification.Current;
            if (resetToken || current.Token == null)
            {
                current.RefreshToken(Guid.NewGuid().ToString("N"));
            }
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            if (intent != null && intent.Extras.ContainsKey(NotificationExtra))
            {
                CrossFirebasePushNotification.Current.OpenNotification(intent.Extras.ToDictionary(e => e.Key, e => e.Value));
            }
        }
    }
}
