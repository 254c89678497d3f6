// Stand-in for Xam.Plugin.DeviceInfo: the phone stand-in's id, platform and versions.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS
    }
}

namespace Plugin.DeviceInfo
{
    public class DeviceInfoImplementation
    {
        /// <summary>
        /// Stays the same for as long as the device (this process) lives.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString("N").Substring(0, 16);

        public Platform Platform => Platform.Android;

        public string Version => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// Set by the device from the installed app's assembly.
        /// </summary>
        public string AppVersion { get; set; }
    }

    public static class CrossDeviceInfo
    {
        public static bool IsSupported => true;

        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }
}
