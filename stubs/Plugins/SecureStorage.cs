// Stand-in for Plugin.SecureStorage: the device's key store, kept in the memory of the phone's
// process, so values outlive an app restart on the same phone.
using System.Collections.Concurrent;

namespace Plugin.SecureStorage
{
    public enum StorageTypes
    {
        AndroidKeyStore,
        PasswordProtectedFile
    }

    public class SecureStorageImplementation
    {
        private readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public static StorageTypes StorageType { get; set; }

        public bool HasKey(string key) => values.ContainsKey(key);

        public string GetValue(string key, string defaultValue = null) => values.TryGetValue(key, out var value) ? value : defaultValue;

        public bool SetValue(string key, string value)
        {
            values[key] = value;
            return true;
        }

        public bool DeleteKey(string key) => values.TryRemove(key, out _);

        /// <summary>
        /// A new device starts with an empty store.
        /// </summary>
        public void Clear() => values.Clear();
    }

    public static class CrossSecureStorage
    {
        public static bool IsSupported => true;

        public static SecureStorageImplementation Current { get; } = new SecureStorageImplementation();
    }
}
