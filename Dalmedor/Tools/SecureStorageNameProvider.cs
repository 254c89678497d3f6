/*
 * Prefixes a storage key with the app prefix and a dash, so "deviceid" becomes
 * "<prefix>-deviceid".
 */
namespace Dalmedor.Tools
{
    public static class SecureStorageNameProvider
    {
        public static string GetValueName(string valueName)
        {
            return $"{AppConstants.SecureStoragePrefix}-{valueName}";
        }
    }
}
