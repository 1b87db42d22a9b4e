namespace DeviceHub.App.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Common.Models;

    public partial class DeviceContainer
    {
        /// <summary>
        /// Set once the list holds the first scan: the accessories found then were paired before
        /// this start, so only those appearing later count as newly paired.
        /// </summary>
        private bool _isListFilled;

        /// <summary>
        /// Brings PairedDevices in line with a scan of the device files: an accessory whose file is
        /// gone leaves the list, a known one takes the scanned state, a new one is added. A newly
        /// paired accessory and one that has just connected are then reported (FTU, connect
        /// actions). A failed scan (null) leaves the list as it is.
        /// </summary>
        private void UpdateList(IList<Device> devices)
        {
            if (devices == null)
            {
                return;
            }

            var paired = new List<Device>();
            var connected = new List<Device>();

            lock (_deviceListLock)
            {
                var removed = this.PairedDevices.Where(d => !devices.Any(s => s.BluetoothAddress == d.BluetoothAddress)).ToList();
                foreach (var device in removed)
                {
                    this.PairedDevices.Remove(device);
                }

                foreach (var scanned in devices)
                {
                    var known = this.PairedDevices.FirstOrDefault(d => d.BluetoothAddress == scanned.BluetoothAddress);
                    if (known == null)
                    {
                        this.PairedDevices.Add(scanned);
                        if (_isListFilled)
                        {
                            paired.Add(scanned);
                        }
                    }
                    else
                    {
                        var wasConnected = known.IsConnected;
                        known.UpdateProperties(scanned);
                        if (!wasConnected && known.IsConnected)
                        {
                            connected.Add(known);
                        }
                    }
                }

                _isListFilled = true;
            }

            foreach (var device in paired)
            {
                this.HandleDevicePaired(device);
                this.HandleBLEConsent(device);
            }

            foreach (var device in connected)
            {
                this.HandleDeviceConnected(device);
            }
        }
    }
}
