/*
 * Holds app-wide settings: the portal domain, per-platform app secrets, the notification colour
 * and a secure-storage key prefix.
 */
namespace Dalmedor {
    public class AppConstants {
        /// <summary>
        /// Evaluated on every access; when DALMEDOR_DOMAIN is unset, the fixed portal address is
        /// returned.
        /// </summary>
        public static string Domain => System.Environment.GetEnvironmentVariable("DALMEDOR_DOMAIN") ?? "https://portal.example/";
        public const string AndroidAppCenterAppSecret = "<android-appcenter-app-secret>";
        public const string iOSAppCenterAppSecret = "<ios-appcenter-app-secret>";
        /// <summary>
        /// Six-digit hex RGB colour in #rrggbb form.
        /// </summary>
        public const string NotificationColor = "#ff6600";
        public const string SecureStoragePrefix = "dalmedor";
    }
}
