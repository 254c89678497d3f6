/*
 * Registers and unregisters this device's token with the server through the injected proxy,
 * sending a device id, platform and OS version along with the token. Both calls catch any
 * exception, report it to App Center and return false, so callers only ever get a boolean. The
 * device id comes from the device info plugin when it is supported, and otherwise from a GUID kept
 * in secure storage.
 */
using System;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using Plugin.SecureStorage;
using Dalmedor.Data;
using Microsoft.AppCenter.Crashes;

namespace Dalmedor.Tools
{
    public class FirebaseDeviceRegister : IFirebaseDeviceRegister
    {
        private readonly IDalmedorProxy dalmedorProxy;

        public FirebaseDeviceRegister(IDalmedorProxy dalmedorProxy)
        {
            this.dalmedorProxy = dalmedorProxy;
        }

        /// <summary>
        /// A null or empty token skips the server call and returns false; otherwise the proxy's
        /// answer is returned.
        /// </summary>
        public async Task<bool> RegisterAsync(string token)
        {
            try
            {
                if (!string.IsNullOrEmpty(token))
                {
                    return await dalmedorProxy.RegisterDeviceTokenAsync(token, GetDeviceId(), GetPlatform(), GetOsVersion());
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Without a device id nothing is sent and false is returned.
        /// </summary>
        public async Task<bool> UnregisterAsync()
        {
            try
            {
                var deviceId = GetDeviceId();
                if (!string.IsNullOrEmpty(deviceId))
                {
                    return await dalmedorProxy.UnregisterDeviceIdAsync(deviceId);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }

        /// <summary>
        /// Secure storage errors raised here reach the caller. RegisterAsync and UnregisterAsync
        /// call this method inside their try blocks.
        /// </summary>
        public string GetDeviceId()
        {
            if (CrossDeviceInfo.IsSupported)
            {
                return CrossDeviceInfo.Current.Id;
            }

            // Not an official identifier
            {
                // A GUID is created only when no value is stored yet, so later calls return the
                // same id for as long as the stored key remains.
                if (!CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("deviceid")))
                {
                    CrossSecureStorage.Current.SetValue(SecureStorageNameProvider.GetValueName("deviceid"), Guid.NewGuid().ToString());
                }

                return CrossSecureStorage.Current.GetValue(SecureStorageNameProvider.GetValueName("deviceid"));
            }
        }

        /// <summary>
        /// Platform and OS version both fall back to "Unknown" when the device info plugin is
        /// unsupported.
        /// </summary>
        private string GetPlatform()
        {
            if (CrossDeviceInfo.IsSupported)
            {
                return CrossDeviceInfo.Current.Platform.ToString();
            }

            return "Unknown";
        }

        private string GetOsVersion()
        {
            if (CrossDeviceInfo.IsSupported)
            {
                return CrossDeviceInfo.Current.Version;
            }

            return "Unknown";
        }
    }
}
