// The phone: a stand-in for the Android device. It does Android's part and no more: it creates the
// [Application] class and the launcher activity, calls their lifecycle, runs the main thread,
// starts services, delivers intents and broadcasts, and shows the current Forms page as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.App
{
    public sealed partial class Phone : IDisposable
    {
        private readonly Assembly appAssembly;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread mainThread;
        private readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        /// <summary>
        /// What the phone showed outside the app since the last screen: opened links and the like.
        /// </summary>
        private readonly List<string> notices = new List<string>();
        private int busy;
        private int requestsInFlight;
        private long lastActivity;
        private Activity activity;
        private Xamarin.Forms.Application forms;
        private AlertArguments alert;

        public Phone(Assembly appAssembly, bool playServices = true)
        {
            this.appAssembly = appAssembly;
            HasPlayServices = playServices;
            Current = this;

            // A new device: empty storage, online, no push token yet.
            CrossSecureStorage.Current.Clear();
            CrossConnectivity.Current.SetConnected(true);
            CrossFirebasePushNotification.Current.Reset();
            Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion = appAssembly.GetName().Version.ToString(3);
            DiagnosticListener.AllListeners.Subscribe(new HttpWatcher(this));

            mainThread = new Thread(RunMainThread) { IsBackground = true, Name = "main" };
            mainThread.Start();
            Run(() => MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => alert = arguments));
        }

        public static Phone Current { get; private set; }

        public bool HasPlayServices { get; }

        public bool IsMainThread => Thread.CurrentThread == mainThread;

        public Application ApplicationInstance { get; private set; }

        public IEnumerable<string> RunningServices => services.Keys.Select(t => t.Name);

        public void Post(Action action)
        {
            Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
            queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the main thread, then waits until the app has settled.
        /// </summary>
        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }

                    done.Set();
                });
                done.Wait();
            }

            WaitUntilSettled();
            if (error != null)
            {
                throw new InvalidOperationException("The app failed: " + error.Message, error);
            }
        }

        /// <summary>
        /// Android's launch: the application class, then the activity marked MainLauncher.
        /// </summary>
        public void Launch() => Run(LaunchOnMainThread);

        private void LaunchOnMainThread()
        {
            StartProcess();
            var launcher = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            activity = (Activity)Activator.CreateInstance(launcher);
            // Android's launcher intent also carries the launcher category, which this intent
            // lacks.
            activity.Intent = new Intent(Intent.ActionMain);
            activity.OnCreate(null);
            // Android dispatches these callbacks from within the activity's base OnCreate, OnStart
            // and OnResume, so they run before the rest of the app's override; here each one runs
            // only after the whole override has returned.
            ForEachCallback(c => c.OnActivityCreated(activity, null));
            activity.OnStart();
            ForEachCallback(c => c.OnActivityStarted(activity));
            activity.OnResume();
            ForEachCallback(c => c.OnActivityResumed(activity));
        }

        internal void ShowApplication(Xamarin.Forms.Application application)
        {
            forms = application;
            EnablePlatform();
            application.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    EnablePlatform();
                }
            };
        }

        internal void OpenUri(Uri uri) => notices.Add("Geopend: " + uri);

        internal void MoveToBackground()
        {
            activity.OnPause();
            ForEachCallback(c => c.OnActivityPaused(activity));
            activity.OnStop();
            ForEachCallback(c => c.OnActivityStopped(activity));
        }

        internal void StartService(Intent intent)
        {
            if (!services.TryGetValue(intent.Component, out var service))
            {
                service = (Service)Activator.CreateInstance(intent.Component);
                services[intent.Component] = service;
                service.OnCreate();
            }

            // Android gives each start request its own increasing start id; here the id is the
            // number of running services, so two starts of one service get the same id.
            service.OnStartCommand(intent, 0, services.Count);
        }

        internal bool StopService(Intent intent)
        {
            if (!services.TryGetValue(intent.Component, out var service))
            {
                return false;
            }

            services.Remove(intent.Component);
            service.OnDestroy();
            return true;
        }

        /// <summary>
        /// Binding to a service, as another app would; returns whether the service accepted.
        /// </summary>
        public bool Bind(string serviceName)
        {
            var type = appAssembly.GetTypes().Single(t => t.Name == serviceName);
            // A service that is not running is made here without OnCreate and is not kept, whereas
            // Android creates it, calls OnCreate before OnBind and keeps it while it is bound.
            var service = services.TryGetValue(type, out var running) ? running : (Service)Activator.CreateInstance(type);
            return service.OnBind(new Intent(ApplicationInstance, type)) != null;
        }

        /// <summary>
        /// Whether the running service asks to be started again after the system stopped it.
        /// </summary>
        public bool IsSticky(string serviceName)
        {
            var service = services.Values.Single(s => s.GetType().Name == serviceName);
            return service.OnStartCommand(null, 0, 0) == StartCommandResult.Sticky;
        }

        private void StartProcess()
        {
            CrossFirebasePushNotification.Current.Reset();
            var applicationType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            ApplicationInstance = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            ApplicationInstance.OnCreate();
        }

        private void KillProcess()
        {
            services.Clear();
            activity = null;
            forms = null;
            alert = null;
            Xamarin.Forms.Application.Current = null;
            ApplicationInstance = null;
        }

        private void Broadcast(Intent intent)
        {
            // Receivers are chosen by action alone here; Android also checks, for example, that
            // the app holds RECEIVE_BOOT_COMPLETED before it delivers the boot broadcast.
            foreach (var type in appAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
            {
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(ApplicationInstance, intent);
            }
        }

        private void EnablePlatform()
        {
            if (forms?.MainPage != null)
            {
                forms.MainPage.IsPlatformEnabled = true;
            }
        }

        private void ForEachCallback(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in ApplicationInstance.LifecycleCallbacks)
            {
                call(callback);
            }
        }

        private void RunMainThread()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref busy);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Unhandled on the main thread: " + ex);
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                    Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
                }
            }
        }

        /// <summary>
        /// Settled: nothing queued or running on the main thread and no request in flight, for a
        /// short while.
        /// </summary>
        private void WaitUntilSettled()
        {
            var deadline = Environment.TickCount64 + 15000;
            while (Environment.TickCount64 < deadline)
            {
                var quiet = queue.Count == 0 && Volatile.Read(ref busy) == 0 && Volatile.Read(ref requestsInFlight) == 0;
                if (quiet && Environment.TickCount64 - Interlocked.Read(ref lastActivity) > 150)
                {
                    return;
                }

                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            Run(() =>
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                KillProcess();
            });
            queue.CompleteAdding();
        }

        private class MainThreadContext : SynchronizationContext
        {
            private readonly Phone phone;

            public MainThreadContext(Phone phone)
            {
                this.phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (phone.IsMainThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    phone.Post(() =>
                    {
                        d(state);
                        done.Set();
                    });
                    done.Wait();
                }
            }
        }

        /// <summary>
        /// Counts the HTTP requests the app has in flight, from the runtime's own diagnostics.
        /// </summary>
        private class HttpWatcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private readonly Phone phone;

            public HttpWatcher(Phone phone)
            {
                this.phone = phone;
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (Current != phone)
                {
                    return;
                }

                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref phone.requestsInFlight);
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref phone.requestsInFlight);
                    Interlocked.Exchange(ref phone.lastActivity, Environment.TickCount64);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
