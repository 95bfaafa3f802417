// Stand-in for Xamarin.Essentials: Connectivity, from this machine's network interfaces.
using System;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        private static readonly object _lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _connectivityChanged;
        private static NetworkAccess _lastNetworkAccess;

        /// <summary>
        /// Internet while the machine has a network interface (other than loopback) up.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;

        /// <summary>
        /// Raised on the main thread when the access changes; the machine is watched while anyone listens.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (_lock)
                {
                    if (_connectivityChanged == null)
                    {
                        _lastNetworkAccess = NetworkAccess;
                        NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                    }

                    _connectivityChanged += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _connectivityChanged -= value;
                    if (_connectivityChanged == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                    }
                }
            }
        }

        private static void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            var networkAccess = NetworkAccess;
            lock (_lock)
            {
                if (networkAccess == _lastNetworkAccess)
                {
                    return;
                }

                _lastNetworkAccess = networkAccess;
                handlers = _connectivityChanged;
            }

            MainThread.BeginInvokeOnMainThread(() => handlers?.Invoke(null, new ConnectivityChangedEventArgs(networkAccess)));
        }
    }

    /// <summary>
    /// This stub only ever reports None or Internet, whereas Xamarin.Essentials can also report
    /// Local and ConstrainedInternet.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }
}
