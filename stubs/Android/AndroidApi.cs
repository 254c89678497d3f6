// Stand-in for Mono.Android: the Android classes Dalmedor.Droid calls, with only the members it
// uses. The phone (Phone.cs) plays the system around them.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        O = 26
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API level 26, whereas Android reports the running device's
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public int Argb { get; private set; }

        /// <summary>
        /// Reads "#rrggbb" or "#aarrggbb".
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            var value = Convert.ToUInt32(colorString.TrimStart('#'), 16);
            // This stub reads only hex, unlike Android, which also accepts colour names such as
            // "red" and throws for other lengths. Here any length but 7 keeps its digits
            // unchanged, so "#fff" gives 0x00000fff with zero alpha.
            return new Color { Argb = (int)(colorString.Length == 7 ? value | 0xff000000 : value) };
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            // Android returns the number of bytes written; this stub always returns 0.
            Console.Error.WriteLine($"D/{tag}: {message}");
            return 0;
        }
    }
}

namespace Android.Widget
{
    /// <summary>
    /// Present for Dalmedor.Droid's using lines; nothing of it is called.
    /// </summary>
    public class Toast
    {
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
        TranslucentStatus = 0x04000000
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        /// <summary>
        /// The class the intent is addressed to.
        /// </summary>
        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// On Android the extras are a Bundle and are null when none were added; this stub always
        /// gives a dictionary.
        /// </summary>
        public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public abstract class Context
    {
        public const string AlarmService = "alarm";

        public virtual Context ApplicationContext => Android.App.Phone.Current?.ApplicationInstance;

        public void StartService(Intent service) => Android.App.Phone.Current.StartService(service);

        public bool StopService(Intent service) => Android.App.Phone.Current.StopService(service);

        /// <summary>
        /// Android returns a service for many names; this stub knows only "alarm", gives null for
        /// every other name and makes a new manager on each call.
        /// </summary>
        public object GetSystemService(string name) => name == AlarmService ? new Android.App.AlarmManager() : null;
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Android.Content.Context context)
            => Android.App.Phone.Current.HasPlayServices ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
    }
}
