// Stand-in for ManagedNativeWifi, the wrapper of the Windows WLAN API, written from the calls in
// ComUtil.clsWifi (ComUtil.cs).
// Environment: WIFI_NETWORKS = "SSID,BSSID,RSSI,channel[,connected];..." is what the radio sees, e.g.
//   WIFI_NETWORKS="wDMS-12,02:00:00:00:00:01,-48,6,connected;Office,02:00:00:00:00:02,-71,36"
// Entries marked "connected" are the joined networks. With the variable unset or empty the radio
// sees nothing. All networks belong to the one radio interface, NativeWifi.RadioInterfaceId.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagedNativeWifi
{
    /// <summary>An SSID or BSSID; ToString gives its text.</summary>
    public class NetworkIdentifier
    {
        private readonly string text;

        public NetworkIdentifier(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class InterfaceInfo
    {
        public Guid Id { get; set; }
    }

    public class BssNetworkPack
    {
        public InterfaceInfo Interface { get; set; }
        public NetworkIdentifier Ssid { get; set; }
        public NetworkIdentifier Bssid { get; set; }
        public int Rssi { get; set; }
        public int Channel { get; set; }
        internal bool IsConnected { get; set; }
    }

    public static class NativeWifi
    {
        /// <summary>The single radio interface every network is seen on.</summary>
        public static readonly Guid RadioInterfaceId = new Guid("5f1e4d2a-0c3b-4a6e-9d71-3b8e2c6a0f11");

        public static IEnumerable<NetworkIdentifier> EnumerateConnectedNetworkSsids()
        {
            return EnumerateBssNetworks().Where(n => n.IsConnected).Select(n => n.Ssid).ToList();
        }

        /// <summary>Parses WIFI_NETWORKS; entries with fewer than four fields or non-numeric RSSI/channel are skipped.</summary>
        public static IEnumerable<BssNetworkPack> EnumerateBssNetworks()
        {
            var list = new List<BssNetworkPack>();
            string env = Environment.GetEnvironmentVariable("WIFI_NETWORKS") ?? "";
            foreach (string entry in env.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',').Select(s => s.Trim()).ToArray();
                if (f.Length < 4 || !int.TryParse(f[2], out int rssi) || !int.TryParse(f[3], out int channel))
                {
                    continue;
                }
                list.Add(new BssNetworkPack
                {
                    Interface = new InterfaceInfo { Id = RadioInterfaceId },
                    Ssid = new NetworkIdentifier(f[0]),
                    Bssid = new NetworkIdentifier(f[1]),
                    Rssi = rssi,
                    Channel = channel,
                    IsConnected = f.Length > 4 && f[4].Equals("connected", StringComparison.OrdinalIgnoreCase),
                });
            }
            return list;
        }
    }
}
