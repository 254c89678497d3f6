// Stand-in for Xam.Plugin.Connectivity: the network state, which the phone stand-in switches with
// its offline and online commands.
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Only WiFi and Other exist here, while the plugin's ConnectionType also has values such as
    /// Cellular, Desktop, Wimax and Bluetooth.
    /// </summary>
    public enum ConnectionType
    {
        WiFi,
        Other
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation
    {
        public bool IsConnected { get; private set; } = true;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public event EventHandler<ConnectivityTypeChangedEventArgs> ConnectivityTypeChanged;

        public void SetConnected(bool connected)
        {
            IsConnected = connected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
            // A connected state always reports WiFi alone and a disconnected one an empty list,
            // whatever link the host really has.
            ConnectivityTypeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs
            {
                ConnectionTypes = connected ? new[] { ConnectionType.WiFi } : new ConnectionType[0]
            });
        }
    }

    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }
}
