/*
 * Tracks the app's paired accessories and reacts to connection, pairing and pinning events for
 * them. ScanDevices waits for the service configuration, scans the configured device folder and
 * passes the result to UpdateList. The connect and pair handlers notify the device, then
 * CheckAndReportFtu raises one of two static events keyed by Bluetooth address. UpdatePinnedStatus
 * matches each device's IsPinned flag to Start screen secondary tiles and removes tiles from which
 * no address can be read, holding _deviceListLock while it walks PairedDevices.
 */
namespace DeviceHub.App.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Windows.UI.StartScreen;
    using global::Common;
    using global::Common.Gatt;
    using global::Common.Models;
    using global::Common.Utils;
    using DeviceHub.App.Utils;
    using DeviceHub.ServiceWrapper;

    public partial class DeviceContainer
    {
        public DeviceContainer()
        {
            this.PairedDevices = new ObservableCollection<Device>();
        }

        /// <summary>
        /// Static, so subscribers hear from every instance; raised by CheckAndReportFtu with the
        /// device as sender and its Bluetooth address as the argument.
        /// </summary>
        public static event EventHandler<ulong> NewDeviceDiscovered;
        
        public static event EventHandler<ulong> DeviceConnected;

        /// <summary>
        /// Gets the devices we're currently paired with.
        /// </summary>
        public ObservableCollection<Device> PairedDevices { get; private set; }

        private object _deviceListLock = new object();

        /// <summary>
        /// Being async void, the caller gets control back at the first await and cannot observe
        /// when the list has been updated.
        /// </summary>
        public async void ScanDevices(RPCInterface rpc = null)
        {
            Tracer.Trace(">>>");

            // Polls every 100 ms with no timeout, so the scan waits indefinitely if the
            // configuration is never set.
            while (DeviceHubWP.App.ServiceConfiguration == null)
            {
                await Task.Delay(100);
            }

            var devices = DeviceParser.Scan(DeviceHubWP.App.ServiceConfiguration.DeviceFolder, rpc);

            this.UpdateList(devices);

            Tracer.Trace("<<<");
        }

        private void HandleDeviceConnected(Device device)
        {
            device.OnConnectOccured();
            this.CheckAndReportFtu(device);
        }

        private void HandleDevicePaired(Device device)
        {
            Tracer.Trace(">>>");
            device.OnPairingOccured();
            this.CheckAndReportFtu(device);
            Tracer.Trace("<<<");
        }

        private void HandleBLEConsent(Device device)
        {
            // Only these four accessory ids get the LE connection attempt; any other device leaves
            // this method without doing anything.
            if (device.AccessoryId == AccessoryId.Bend ||
                    device.AccessoryId == AccessoryId.Snake ||
                        device.AccessoryId == AccessoryId.Bow ||
                            device.AccessoryId == AccessoryId.Bookmark)
            {
                Execute.OnUiThread(async () =>
                {
                    // The connection work is queued on the UI thread and starts after a two-second
                    // pause.
                    await Task.Delay(2000);
                    var success = false;

                    try
                    {
                        var bleDevice = await Windows.Devices.Bluetooth.BluetoothLEDevice.FromBluetoothAddressAsync(device.BluetoothAddress);
                        success = true;
                        Tracer.Trace("Successfully got BluetoothLEDevice.");
                    }
                    catch (Exception ex)
                    {
                        Tracer.Trace(
                            "Failed to get BluetoothLEDevice. This possibly indicates an NFC pairing for which there is no LE name available. Exception: " + ex.ToString(),
                            TRACE_ZONE.ERROR);
                    }

                    var connection = Connection.ForAddress(device.BluetoothAddress);
                    // success is overwritten here, so the result of FromBluetoothAddressAsync only
                    // shows in the trace and a failure there does not prevent this connection
                    // attempt.
                    success = await connection.Connect();

                    if (success)
                    {
                        Tracer.Trace("Succesfully established a connection to a Bluetooth LE device");
                    }
                    else
                    {
                        Tracer.Trace("Failed to establish a connection to a Bluetooth LE device");
                    }
                });
            }
        }

        private void CheckAndReportFtu(Device pairedDevice)
        {
            Tracer.Trace(">>>");

            // The first-time check comes first, so a device that is both new and freshly connected
            // raises only NewDeviceDiscovered.
            if (FirstTimeUse.IsFirstTime(pairedDevice.BluetoothAddress))
            {
                // Copying the delegate to a local keeps a subscriber removed between the null
                // check and the call from causing a null invocation.
                var handler = NewDeviceDiscovered;
                if (handler != null)
                {
                    handler(pairedDevice, pairedDevice.BluetoothAddress);
                }
            }
            else if (FirstTimeUse.IsFreshlyConnected(pairedDevice.BluetoothAddress))
            {
                var handler = DeviceConnected;
                if (handler != null)
                {
                    handler(pairedDevice, pairedDevice.BluetoothAddress);
                }
            }

            Tracer.Trace("<<<");
        }

        public async void UpdatePinnedStatus()
        {            
            lock (_deviceListLock)
            {
                foreach (var device in this.PairedDevices)
                {
                    var deviceId = device.BluetoothAddress;
                    // Tile ids are the device address as decimal text, so a device counts as
                    // pinned exactly when a tile with that id exists.
                    if (SecondaryTile.Exists(deviceId.ToString()))
                    {
                        device.IsPinned = true;
                    }
                    else
                    {
                        device.IsPinned = false;
                    }
                }
            }

            try
            {
                // Second pass: a tile id that parses as a ulong is kept as is; otherwise the
                // address is read from the tile arguments, where zero means none was found.
                var tiles = await SecondaryTile.FindAllAsync();

                foreach (var tile in tiles)
                {
                    Tracer.Trace("TileId: " + tile.TileId + " , tile arguments: " + tile.Arguments);
                    ulong tileBluetoothAddress;
                    bool isValidTile = UInt64.TryParse(tile.TileId, out tileBluetoothAddress);

                    if (!isValidTile)
                    {
                        // Unpaired Accessories that we're still pinned, so read Bluetooth info from tile arguments
                        tileBluetoothAddress = TileUtils.ParseBluetoothAddressFromLegacySecondaryTileLaunch(tile.Arguments);
                        if (tileBluetoothAddress != 0)
                        {
                            isValidTile = true;
                        }
                    }

                    if (!isValidTile)
                    {
                        // Tiles with no usable address are deleted; the returned flag only decides
                        // which trace line is written.
                        var deleted = await tile.RequestDeleteAsync();
                        if (deleted)
                        {
                            Tracer.Trace("Successfully removed a secondary tile for the accessory. Address: " + tile.TileId);
                        }
                        else
                        {
                            Tracer.Trace("Failed to remove a secondary tile for the accessory. Address: " + tile.TileId);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the tile pass is traced and swallowed; the IsPinned flags set
                // above remain in place.
                Tracer.Trace("Failed to check for invalid tiles. Exception: " + e.ToString());
            }

        }

        internal void RefreshBleDeviceConsents()
        {
            // The type filter guarantees every cast succeeds, so each Bluetooth LE device in
            // PairedDevices has its user consent refreshed and all other devices are skipped.
            this.PairedDevices.Where(i => i is BluetoothLeDevice)
                .ForEach(i => (i as BluetoothLeDevice).RefreshUserConsent());
        }
    }
}
