// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes. Telemetry services are not rebuilt:
// each call is written to standard error, one line each.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine($"AppCenter.Start {appSecret} [{string.Join(", ", services.Select(s => s.Name))}]");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine($"Analytics.TrackEvent {name} {string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value))}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class TestCrashException : Exception
    {
        public TestCrashException() : base("Test crash")
        {
        }
    }

    public class Crashes
    {
        /// <summary>
        /// The properties argument is ignored and only the exception's type and message are
        /// written, whereas App Center's Crashes.TrackError attaches the properties to the reported
        /// error.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine($"Crashes.TrackError {exception.GetType().Name}: {exception.Message}");
        }
    }
}
