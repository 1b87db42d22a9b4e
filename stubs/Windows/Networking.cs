// Stand-in for the platform's Windows.Networking.Connectivity: the phone's Wi-Fi profiles are files under the phone
// root. wifi/profiles.txt lists the saved networks, one SSID a line; wifi/connected.txt holds the SSID the phone is
// connected to now, optionally followed by "|bars" (signal bars, 0-5), and is missing or empty while it is not
// connected. The connected network has internet access and is the internet profile. NetworkStatusChanged is raised
// when connected.txt changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceHub.Stubs;

namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);

    public enum NetworkConnectivityLevel
    {
        None = 0,
        InternetAccess = 3,
    }

    public sealed class WlanConnectionProfileDetails
    {
        private readonly string _connectedSsid;

        internal WlanConnectionProfileDetails(string connectedSsid)
        {
            _connectedSsid = connectedSsid;
        }

        /// <summary>The SSID while this profile is connected; "" otherwise.</summary>
        public string GetConnectedSsid() => _connectedSsid;
    }

    public sealed class ConnectionProfile
    {
        private readonly bool _connected;
        private readonly byte? _signalBars;

        internal ConnectionProfile(string ssid, bool connected, byte? signalBars)
        {
            ProfileName = ssid;
            _connected = connected;
            _signalBars = signalBars;
            WlanConnectionProfileDetails = new WlanConnectionProfileDetails(connected ? ssid : string.Empty);
        }

        public string ProfileName { get; }

        public bool IsWlanConnectionProfile => true;

        public WlanConnectionProfileDetails WlanConnectionProfileDetails { get; }

        public NetworkConnectivityLevel GetNetworkConnectivityLevel() => _connected ? NetworkConnectivityLevel.InternetAccess : NetworkConnectivityLevel.None;

        /// <summary>The signal bars of the connected network when connected.txt gives them; null otherwise.</summary>
        public byte? GetSignalBars() => _connected ? _signalBars : null;
    }

    public static class NetworkInformation
    {
        private static readonly object Lock = new object();
        private static NetworkStatusChangedEventHandler _networkStatusChanged;
        private static FileWatch _watcher;
        private static Timer _settle;
        private static string _lastConnected;

        private static string Folder => Path.Combine(PhoneRoot.Path, "wifi");

        public static IReadOnlyList<ConnectionProfile> GetConnectionProfiles()
        {
            var connected = ReadConnected(out var bars);
            var ssids = new List<string>();
            var profilesFile = Path.Combine(Folder, "profiles.txt");
            if (File.Exists(profilesFile))
            {
                ssids.AddRange(File.ReadAllLines(profilesFile).Select(l => l.Trim()).Where(l => l.Length > 0));
            }
            // A network the phone is connected to has a profile, listed or not.
            if (connected != null && !ssids.Contains(connected)) ssids.Add(connected);
            return ssids.Select(s => new ConnectionProfile(s, s == connected, s == connected ? bars : null)).ToList();
        }

        /// <summary>The connected Wi-Fi network's profile; null while the phone is not connected.</summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            var connected = ReadConnected(out var bars);
            return connected == null ? null : new ConnectionProfile(connected, true, bars);
        }

        public static event NetworkStatusChangedEventHandler NetworkStatusChanged
        {
            add
            {
                lock (Lock)
                {
                    _networkStatusChanged += value;
                    if (_watcher != null) return;
                    _lastConnected = File.Exists(ConnectedFile) ? File.ReadAllText(ConnectedFile).Trim() : string.Empty;
                    _settle = new Timer(_ => Check());
                    _watcher = new FileWatch(Path.Combine(PhoneRoot.Folder("wifi"), "connected.txt"), () => _settle?.Change(100, Timeout.Infinite));
                }
            }
            remove
            {
                lock (Lock)
                {
                    _networkStatusChanged -= value;
                    if (_networkStatusChanged != null || _watcher == null) return;
                    _watcher.Dispose();
                    _watcher = null;
                    _settle.Dispose();
                    _settle = null;
                }
            }
        }

        private static string ConnectedFile => Path.Combine(Folder, "connected.txt");

        /// <summary>The connected SSID from connected.txt ("SSID" or "SSID|bars"); null when missing or empty.</summary>
        private static string ReadConnected(out byte? bars)
        {
            bars = null;
            string text;
            try
            {
                text = File.Exists(ConnectedFile) ? File.ReadAllText(ConnectedFile).Trim() : string.Empty;
            }
            catch (IOException)
            {
                return null;
            }
            if (text.Length == 0) return null;
            var fields = text.Split('|');
            if (fields.Length > 1 && byte.TryParse(fields[1].Trim(), out var value)) bars = value;
            var ssid = fields[0].Trim();
            return ssid.Length == 0 ? null : ssid;
        }

        private static void Check()
        {
            NetworkStatusChangedEventHandler handler;
            lock (Lock)
            {
                string now;
                try
                {
                    now = File.Exists(ConnectedFile) ? File.ReadAllText(ConnectedFile).Trim() : string.Empty;
                }
                catch (IOException)
                {
                    return;
                }
                if (now == _lastConnected) return;
                _lastConnected = now;
                handler = _networkStatusChanged;
            }
            handler?.Invoke(null);
        }
    }
}
