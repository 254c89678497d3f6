/*
 * Sets up the process before any activity exists: records the application context, starts the
 * current-activity plugin and configures Firebase push notifications. Without Play Services it
 * stops PushNotificationService and skips Firebase and lifecycle tracking. Otherwise it registers
 * activity lifecycle callbacks that keep the plugin's current activity up to date, configures the
 * push manager and starts the service. Start and stop helpers are static and depend on AppContext
 * being set first.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;

namespace Dalmedor.Droid
{
    /// <summary>
    /// Forces a non-debuggable application regardless of build configuration.
    /// </summary>
    [Application(Debuggable = false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Set in OnCreate; the static start and stop helpers read it, so they must run after that
        /// assignment.
        /// </summary>
        public static Android.Content.Context AppContext;

        /// <summary>
        /// Xamarin needs this JNI constructor for Android to create the managed Application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// AppContext is assigned before InitializeFirebase because that method's helpers use it.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            CrossCurrentActivity.Current.Init(this);
            AppContext = ApplicationContext;
            InitializeFirebase();
        }

        /// <summary>
        /// Lifecycle callbacks are registered only when Play Services exist; this removes them in
        /// either case.
        /// </summary>
        public override void OnTerminate()
        {
            base.OnTerminate();
            this.UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed activities each become the plugin's current activity, so
        /// the latest of them is the one the plugin returns.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        /// <summary>
        /// Without Play Services it returns early, so no lifecycle callbacks, channel, icon or
        /// notification handler are set up.
        /// </summary>
        private void InitializeFirebase()
        {
            if (!IsPlayServicesAvailable())
            {
                TryStopPushService();
                return;
            }

            RegisterActivityLifecycleCallbacks(this);

            // Notification channels exist only from Android O, so the default channel's id and
            // name are set only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            FirebasePushNotificationManager.Initialize(this, false, true, true);
            FirebasePushNotificationManager.IconResource = Resource.Drawable.icon;
            // AppConstants.NotificationColor must be a colour string ParseColor accepts, or this
            // line throws during startup.
            FirebasePushNotificationManager.Color = Color.ParseColor(AppConstants.NotificationColor);

            // The received-notification handler only logs; display is left to the push manager.
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                System.Console.WriteLine("DEBUG ANDROID: OnNotificationReceived");
            };

            TryStartPushService();
        }

        /// <summary>
        /// The null-conditional on FirebaseDeviceRegister means a missing register gives a null
        /// deviceId attribute instead of an exception.
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            var result = Android.Gms.Common.GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == Android.Gms.Common.ConnectionResult.Success;
            System.Console.WriteLine("DEBUG ANDROID: IsPlayServicesAvailable: " + result);
            if (!result)
            {
                var eventName = "Play Services not available";
                var attributes = new System.Collections.Generic.Dictionary<string, string> {
                        { "deviceId", App.FirebaseDeviceRegister?.GetDeviceId() },
                    };
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, attributes);
            }
            return result;
        }

        /// <summary>
        /// Starts the service, then on KitKat and later cancels any alarm matching its
        /// PendingIntent with request code 0; failures go to App Center without being rethrown.
        /// </summary>
        private static void TryStartPushService()
        {
            try
            {
                AppContext.StartService(new Android.Content.Intent(AppContext, typeof(PushNotificationService)));

                if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
                {
                    var pintent = PendingIntent.GetService(AppContext, 0, new Android.Content.Intent(AppContext, typeof(PushNotificationService)), 0);
                    AlarmManager alarm = (AlarmManager)AppContext.GetSystemService(Android.Content.Context.AlarmService);
                    alarm.Cancel(pintent);
                }
                System.Console.WriteLine("DEBUG ANDROID: Service started");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("DEBUG ANDROID: Service could not be started");
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Mirrors TryStartPushService but stops the service; it runs when Play Services are
        /// missing.
        /// </summary>
        private static void TryStopPushService()
        {
            try
            {
                AppContext.StopService(new Android.Content.Intent(AppContext, typeof(PushNotificationService)));

                if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
                {
                    var pintent = PendingIntent.GetService(AppContext, 0, new Android.Content.Intent(AppContext, typeof(PushNotificationService)), 0);
                    AlarmManager alarm = (AlarmManager)AppContext.GetSystemService(Android.Content.Context.AlarmService);
                    alarm.Cancel(pintent);
                }
                System.Console.WriteLine("DEBUG ANDROID: Service stopped");
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("DEBUG ANDROID: Service could not be stopped");
                Crashes.TrackError(ex);
            }
        }
    }
}
