/*
 * Bootstraps the Prism app and wires push notifications, connectivity logging and AppCenter. Prism
 * calls RegisterTypes before OnInitialized, which resolves the proxy singleton into a static field
 * and builds the Firebase device register around it. OnInitialized then checks stored credentials
 * against the server, sets the default culture and navigates to the schedule or the login page.
 * The static DalmedorProxy and FirebaseDeviceRegister fields are shared by the lifecycle and
 * Firebase handlers, so they must be assigned in OnInitialized before OnStart, OnSleep or OnResume
 * use them.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;

using Dalmedor.Data;
using Dalmedor.Tools;
using Dalmedor.Views;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Plugin.SecureStorage;

using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Device = Xamarin.Forms.Device;

namespace Dalmedor
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Static so other code can reach the same proxy; null until OnInitialized assigns it.
        /// </summary>
        public static IDalmedorProxy DalmedorProxy;
        public static IFirebaseDeviceRegister FirebaseDeviceRegister;

        /// <summary>
        /// A platform initializer lets each platform project add its own registrations; null means
        /// none are added.
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer) { }

        protected override void OnInitialized()
        {
            InitializeComponent();

            // Resolves the singleton registered in RegisterTypes, so every resolve returns this
            // same instance.
            DalmedorProxy = Container.Resolve<IDalmedorProxy>();
            FirebaseDeviceRegister = new FirebaseDeviceRegister(DalmedorProxy);

            // Runs before the token send and the secure-storage check below, so both see
            // credentials that are already cleared when they were rejected.
            ClearCredentialsIfInvalid();
            SendFirebaseTokenIfLoggedIn();

            CultureProvider cultureProvider = new CultureProvider();
            // DefaultThreadCurrentCulture applies to every thread that has not set its own
            // culture.
            CultureInfo.DefaultThreadCurrentCulture = cultureProvider.GetValidCulture();

            // Goes straight to the schedule only when secure storage works and both a username and
            // a password key are stored. Otherwise the login page is shown.
            if (SecureStorageSupportProvider.IsSupportedAndErrorless() &&
                CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("username")) &&
                CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("password")))
            {
                NavigationParameters parameters = new NavigationParameters();
                // The schedule page receives today's date as its starting day.
                parameters.Add("date", DateTime.Today);
                // The leading "/" makes this an absolute navigation that replaces the page stack.
                // The call is not awaited.
                NavigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/SchedulePage", parameters);
            }
            else
            {
                NavigationService.NavigateAsync("/LoginPage");
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IDalmedorProxy, DalmedorProxy>();

            containerRegistry.RegisterForNavigation<MyMasterDetail>();
            containerRegistry.RegisterForNavigation<MyNavigationPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<SchedulePage>();
            containerRegistry.RegisterForNavigation<ShiftPage>();
            containerRegistry.RegisterForNavigation<LeavePage>();
            containerRegistry.RegisterForNavigation<LeaveDetailsPage>();
            containerRegistry.RegisterForNavigation<LeaveBalanceDetailsPage>();
            containerRegistry.RegisterForNavigation<AddLeavePage>();
            containerRegistry.RegisterForNavigation<AvailabilityPage>();
            containerRegistry.RegisterForNavigation<AddExtraAvailabilityPage>();
            containerRegistry.RegisterForNavigation<NotificationsPage>();
            containerRegistry.RegisterForNavigation<NotificationDetailsPage>();
            containerRegistry.RegisterForNavigation<ClockPage>();
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<PrivacyStatementPage>();
            containerRegistry.RegisterForNavigation<TestCrashPage>();
        }

        protected override void OnStart()
        {
            // Subscribes the device to the "general" push topic.
            CrossFirebasePushNotification.Current.Subscribe("general");

            // Handle when your app starts
            SetFirebaseEventHandlers();

            // Connectivity plugin
            if (CrossConnectivity.IsSupported)
            {
                // Both handlers only write to debug output.
                CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;
                CrossConnectivity.Current.ConnectivityTypeChanged += ConnectivityTypeChanged;
            }

            // Builds AppCenter's "platform=secret;" string from one secret per platform.
            AppCenter.Start($"android={AppConstants.AndroidAppCenterAppSecret};" + $"ios={AppConstants.iOSAppCenterAppSecret};", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            SendFirebaseTokenIfLoggedIn();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            SetFirebaseEventHandlers();
            // Resending on resume registers a token that may have changed while the app was in the
            // background.
            SendFirebaseTokenIfLoggedIn();
        }

        /// <summary>
        /// Does nothing while offline, so a lost connection never logs the user out. The profile
        /// call runs on the thread pool and blocks until it finishes. A null profile counts as
        /// invalid credentials.
        /// </summary>
        private void ClearCredentialsIfInvalid()
        {
            if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
            {
                return;
            }

            if (Task.Run(() => DalmedorProxy.GetProfileAsync()).Result == null)
            {
                if (DalmedorProxy.CredentialsAreSet())
                {
                    // Clear firebase token 
                    var task = FirebaseDeviceRegister.UnregisterAsync();
                    // The unregister task is not awaited: its result is read only if it has
                    // already finished, and otherwise it keeps running in the background.
                    if (task.IsCompleted)
                    {
                        var result = task.Result;
                    }
                }

                DalmedorProxy.ClearCredentials();

                // Removing these keys makes the check in OnInitialized send the user to the login
                // page.
                CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("displayname"));
                CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("username"));
                CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("password"));
            }
        }

        #region firebase

        /// <summary>
        /// Each handler is removed before it is added, so OnStart followed by any number of
        /// OnResume calls leaves exactly one subscription per event. Removing a handler that is not
        /// subscribed has no effect.
        /// </summary>
        private void SetFirebaseEventHandlers()
        {
            CrossFirebasePushNotification.Current.OnTokenRefresh -= FCM_TokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived -= FCM_NotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened -= FCM_NotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationDeleted -= FCM_NotificationDeleted;

            CrossFirebasePushNotification.Current.OnTokenRefresh += FCM_TokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += FCM_NotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened += FCM_NotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationDeleted += FCM_NotificationDeleted;
        }

        private void SendFirebaseTokenIfLoggedIn()
        {
            // Registration is skipped until credentials are set.
            if (DalmedorProxy.CredentialsAreSet() == true)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Registration is started on the main thread and not awaited.
                    FirebaseDeviceRegister.RegisterAsync(CrossFirebasePushNotification.Current.Token);
                });
            }
        }

        /// <summary>
        /// A refreshed token is sent again through the same logged-in check.
        /// </summary>
        void FCM_TokenRefresh(object sender, FirebasePushNotificationTokenEventArgs args)
        {
            SendFirebaseTokenIfLoggedIn();
        }

        void FCM_NotificationReceived(object sender, FirebasePushNotificationDataEventArgs args)
        {
            // On iOS, receiving a notification opens the notifications page. On other platforms
            // the page opens only through FCM_NotificationOpened.
            if (CrossDeviceInfo.IsSupported && CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NavigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/NotificationsPage");
                });
            }
        }

        void FCM_NotificationOpened(object sender, FirebasePushNotificationResponseEventArgs args)
        {
            // Navigation runs on the main thread because Firebase events may arrive on another
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                NavigationService.NavigateAsync("/MyMasterDetail/MyNavigationPage/NotificationsPage");
            });
        }

        /// <summary>
        /// Deleted notifications are ignored.
        /// </summary>
        void FCM_NotificationDeleted(object sender, FirebasePushNotificationDataEventArgs args)
        {
        }

        # endregion

        # region connectivity

        void ConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            Debug.WriteLine("ConnectivityChanged:" + args.IsConnected);
        }

        void ConnectivityTypeChanged(object sender, ConnectivityTypeChangedEventArgs args)
        {
            // Writes one debug line for each reported connection type.
            foreach (var t in args.ConnectionTypes)
            {
                Debug.WriteLine("ConnectivityTypeChanged:" + t);
            }
        }

        #endregion
    }
}
