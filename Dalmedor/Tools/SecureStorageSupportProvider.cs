/*
 * Checks that secure storage works by writing, reading back and deleting a probe key, for up to
 * three attempts. It blocks the calling thread and sleeps 200 ms after each failed attempt, so
 * three failures cost about 600 ms before false is returned.
 */
using System.Threading;
using Plugin.SecureStorage;
using Dalmedor.Tools;
using Microsoft.AppCenter.Crashes;

namespace Dalmedor.Tools
{
    public static class SecureStorageSupportProvider
    {
        public static bool IsSupportedAndErrorless()
        {
            // Try (x) times
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    if (CrossSecureStorage.IsSupported && CrossSecureStorage.Current != null)
                    {
                        var key = SecureStorageNameProvider.GetValueName("support");
                        // An existing value is not overwritten; the check passes only if the value
                        // read back equals "true".
                        if (!CrossSecureStorage.Current.HasKey(key))
                        {
                            CrossSecureStorage.Current.SetValue(key, "true");
                        }

                        var isValid = CrossSecureStorage.Current.GetValue(key) == "true";
                        // The probe is removed before returning. A value other than "true" returns
                        // false at once, with no retry.
                        CrossSecureStorage.Current.DeleteKey(key);
                        return isValid;
                    }
                }
                catch (System.Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                // If another try is needed: wait
                Thread.Sleep(200);
            }

            return false;
        }
    }
}
