/*
 * Hosts the Xamarin.Forms app on Android. OnCreate sets layouts, status bar colour, secure-storage
 * backend and thread culture before Forms starts, then loads App and hands launch intents to the
 * Firebase push plugin. Intents arriving later go through OnNewIntent, and permission results are
 * forwarded to Xamarin.Essentials.
 */
using Android;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Plugin.SecureStorage;
using Dalmedor.Tools;
using Android.Gms.Common;
using Xamarin.Essentials;
using System.Threading;

namespace Dalmedor.Droid
{
    [Activity(Label = "Dalmedor", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Tab and toolbar layouts are assigned before base.OnCreate, which uses them while
        /// building the activity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Colouring the status bar needs the system-bar flags, which exist only from Lollipop.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#e75c00"));
            }

            Xamarin.Essentials.Platform.Init(this, bundle);

            // Set before App loads so any secure storage use by the shared code goes to the
            // Android keystore.
            SecureStorageImplementation.StorageType = StorageTypes.AndroidKeyStore;

            // Culture is fixed on the UI thread before Forms and App start, so their formatting
            // uses it.
            CultureProvider cultureProvider = new CultureProvider();
            Thread.CurrentThread.CurrentCulture = cultureProvider.GetValidCulture();
            
            Xamarin.Forms.Forms.Init(this, bundle);

            LoadApplication(new App(new AndroidInitializer()));

            // The launching intent reaches the push plugin only when Play Services are present.
            if (IsPlayServicesAvailable())
            {
                Plugin.FirebasePushNotification.FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
            }
        }

        /// <summary>
        /// Handles intents delivered to the already running activity, for example from a
        /// notification tap; here there is no Play Services check.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Plugin.FirebasePushNotification.FirebasePushNotificationManager.ProcessIntent(this, intent, true);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Essentials must see permission results, or its pending permission requests are never
        /// completed.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// True only for ConnectionResult.Success; any other status is logged and sent to App
        /// Center as an event with the device id.
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            var result = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
            System.Console.WriteLine("DEBUG ANDROID: IsPlayServicesAvailable: " + result);
            if (!result)
            {
                var eventName = "Play Services not available";
                var attributes = new System.Collections.Generic.Dictionary<string, string> {
                        { "deviceId", App.FirebaseDeviceRegister.GetDeviceId() },
                    };
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, attributes);
            }
            return result;
        }
    }
}
