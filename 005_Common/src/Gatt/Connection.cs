/*
 * Keeps one Connection per Bluetooth address or device id in a static list, so repeated lookups
 * share the same instance. Connect resolves a BluetoothLEDevice only once, then subscribes to its
 * status changes and creates the ConnectionMonitor. Each status change updates IsConnected and,
 * until ResetErrorState re-arms it, checks saved settings and the monitor for a key pair mismatch,
 * raising KeyMismatchDetected at most once. When a lookup fails, Connect either runs a
 * disconnect-and-reconnect sequence or retries itself on the UI thread. Dispose detaches the
 * handler and clears Device, so a later Connect looks the device up again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Common.Models;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace Common.Gatt
{
    public class Connection : global::Utils.NotifyPropertyChanged
    {
        /// <summary>
        /// Shared by ForAddress and ForDeviceId, which add an entry only when no existing one
        /// matches.
        /// </summary>
        private static readonly List<Connection> Connections = new List<Connection>();

        private const bool RecycleConnections = true;
        private const int MaxRetries = 5;

        public event EventHandler<EventArgs> KeyMismatchDetected;

        /// <summary>
        /// Matches only entries made by address; an entry made by id has a zero address and will
        /// not match a real address.
        /// </summary>
        public static Connection ForAddress(ulong bluetoothAddress)
        {
            var result = Connections.FirstOrDefault(i => i._bluetoothAddress == bluetoothAddress);

            if (result == null)
            {
                result = new Connection(bluetoothAddress);
                Connections.Add(result);
            }

            return result;
        }

        public static Connection ForDeviceId(string id)
        {
            // Entries made by id match on that id; entries made by address match once their device
            // is loaded.
            var result = Connections.FirstOrDefault(i => i._id == id || (i.Device != null && i.Device.DeviceId == id));

            if (result == null)
            {
                result = new Connection(id);
                Connections.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Reads straight through Device, so Connect must have loaded a device before Name is used.
        /// </summary>
        public string Name
        {
            get { return Device.Name; }
        }

        public BluetoothLEDevice Device { get; private set; }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged();
            }
        }

        private Connection(string id)
        {
            _id = id;
        }

        private Connection(ulong bluetoothAddress)
        {
            _bluetoothAddress = bluetoothAddress;
        }

        [ContractVerification(false)]
        public async Task<bool> Connect()
        {
            Tracer.Trace();

            if (_id != null)
                Tracer.Trace("id=" + _id);

            if (_bluetoothAddress != 0)
                Tracer.Trace("btaddress=" + _bluetoothAddress);

            try
            {
                // Once a device is loaded, later calls return at once without a new lookup or a
                // second handler subscription.
                if (Device != null)
                {
                    return true;
                }

                if (_id != null)
                {
                    Device = await BluetoothLEDevice.FromIdAsync(_id);
                }
                else
                {
                    Device = await BluetoothLEDevice.FromBluetoothAddressAsync(this._bluetoothAddress);
                }

                // The status handler and _monitor are set up only when a device was found. A null
                // result from the lookup returns false.
                if (Device != null)
                {
                    this.IsConnected = this.Device.ConnectionStatus == BluetoothConnectionStatus.Connected;
                    this.Device.ConnectionStatusChanged += OnConnectionStatusChanged;
                    _monitor = new ConnectionMonitor();
                }
            }
            catch (Exception e)
            {
                Tracer.Trace(e.ToString(), TRACE_ZONE.EXCEPTION);

                // handle the case when bt radio off
                if (e.HResult == unchecked((int)0x800710DF))
                {
                    Tracer.Trace("error code=0x800710DF means bt radio off");
                }
                else if (e.HResult == unchecked((int)0x80070490))
                {
                    Tracer.Trace("error code=0x80070490 means first ble nfc pairing");
                    // The guard is this instance's own field, so a second failure on this
                    // connection while the sequence is pending returns true without scheduling
                    // another.
                    if(_ongoingBleRecoonect == 0)
                    {
                        _ongoingBleRecoonect = _bluetoothAddress;
                    }
                    else
                    {
                        Tracer.Trace("there is on going ble reconnect, do nothing");
                        return true;
                    }

                    // The async lambda runs as async void, so OnUiThread returns before it
                    // finishes and Connect returns false while the sequence is still pending.
                    Action action = async () =>
                    {
                        RPCInterface rpc = new RPCInterface();
                        int ret = rpc.Open(false);
                        Tracer.Trace("rpc open="+ret);
                        // A nonzero Open result skips both the DisableBtEvent and EnableBtEvent
                        // calls and the Close, while the disconnect and reconnect still run.
                        if(ret == 0)
                        {
                            int disableInquiry = rpc.DisableBtEvent(_bluetoothAddress);                          
                            Tracer.Trace("DisableBtEvent="+disableInquiry);
                        }
                        Tracer.Trace("first disconnect");
                        Helper.Disconnect(_bluetoothAddress);
                        Tracer.Trace("then enable inquiry");
                        Helper.SetInquiryMode(true);
                        // Waits 2000 ms between disconnecting with inquiry enabled and
                        // reconnecting.
                        await Task.Delay(2000);
                        Tracer.Trace("after 2 sec, reconnect");
                        Helper.ConnectDevice(_bluetoothAddress);

                        if(ret == 0)
                        {
                            int enableInquiry = rpc.EnableBtEvent(_bluetoothAddress);
                            Tracer.Trace("EnableBtEvent="+enableInquiry);
                            int rpcclose = rpc.Close();
                            Tracer.Trace("rpc close="+rpcclose);
                        }
                        // Cleared once the reconnect is issued, so a new failure can start another
                        // sequence while inquiry is still on.
                        _ongoingBleRecoonect = 0;

                        // Inquiry stays enabled for another 10 seconds after the reconnect.
                        await Task.Delay(10000);
                        Tracer.Trace("disable inquiry after 10 secs");
                        Helper.SetInquiryMode(false);
                    };

                    Execute.OnUiThread(action);
                }
                else
                {
                    // With MaxRetries at 5, failures one to four each schedule a retry; the fifth
                    // sets the count to 5, schedules nothing and resets the count, so there are
                    // five attempts in total.
                    _retryCount++;

                    if (_retryCount < MaxRetries)
                    {
                        // Each retry waits one second and calls Connect again, so a repeated
                        // failure comes back through this same catch block.
                        Action action = async () =>
                        {
                            Tracer.Trace("Retry" + _retryCount + " in UI thread");
                            await Task.Delay(1000);
                            await Connect();
                        };

                        Execute.OnUiThread(action);
                    }
                    else
                    {
                        _retryCount = 0;
                    }
                }

                return false;
            }

            Tracer.Trace("<<<");

            return Device != null;
        }

        public void ResetErrorState()
        {
            this._keyMismatchDetected = false;
            // Clears every subscriber, so listeners must subscribe again before they can get the
            // next mismatch.
            this.KeyMismatchDetected = null;

            if (_monitor != null)
            {
                _monitor.Reset();
            }
        }

        private readonly object _connectionStatusChangedLock = new object();
        private readonly string _id;
        private bool _isConnected;
        private readonly ulong _bluetoothAddress;
        private ConnectionMonitor _monitor;
        private ulong _ongoingBleRecoonect;

        /// <summary>
        /// Shared by the retry chain and cleared only when retries run out.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Latch that stops further mismatch checks after one detection until ResetErrorState
        /// clears it.
        /// </summary>
        private bool _keyMismatchDetected;

        private void OnConnectionStatusChanged(BluetoothLEDevice sender, object args)
        {
            Tracer.Trace();

            if (Device == null)
            {
                return;
            }

            bool inspectionResult = false;

            // The lock keeps the IsConnected update and the latch check together when status
            // changes come in concurrently.
            lock (_connectionStatusChangedLock)
            {
                this.IsConnected = Device.ConnectionStatus == BluetoothConnectionStatus.Connected;

                if (!_keyMismatchDetected)
                {
                    AccessorySettings settings = SettingsFactory.ForDevice(sender.BluetoothAddress);

                    // When the settings already record KeyPairMismatch, the || short-circuits and
                    // the monitor is not asked to inspect this change.
                    if (settings.ConnectionErrorState.Equals(ConnectionErrorState.KeyPairMismatch) ||
                        !_monitor.Inspect(sender, args))
                    {
                        _keyMismatchDetected = true;
                        inspectionResult = true;
                        // The monitor is reset as soon as a mismatch is found, so its next
                        // inspection starts fresh.
                        _monitor.Reset();
                    }
                }
            }

            // The event is raised outside the lock, so handlers can call back into this object
            // without deadlocking.
            if (inspectionResult)
            {
                // The local copy keeps the null check and the call on the same delegate even if
                // ResetErrorState clears the event in between.
                var kmd = KeyMismatchDetected;

                if (kmd != null)
                {
                    kmd(this, new EventArgs());
                }
            }

            Tracer.Trace("<<<");
        }

        [ContractVerification(false)]
        public static async Task<IList<DeviceInformation>> Scan()
        {
            // Bluetooth LE devices come first in the returned list, followed by those found with
            // the classic Bluetooth selector.
            var results = await DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelector());
            var devices = results.ToList();
            var devices2 = await DeviceInformation.FindAllAsync(Windows.Devices.Bluetooth.BluetoothDevice.GetDeviceSelector());
            
            devices.AddRange(devices2.ToList());
            foreach (var device in devices)
            {
                foreach (var property in device.Properties)
                {
                }
            }

            return devices;
        }

        public void Dispose()
        {
            if (Device != null)
            {
                // Unsubscribing first stops status events from reaching this object after Device
                // is released.
                Device.ConnectionStatusChanged -= OnConnectionStatusChanged;
            }
            try
            {
                // The cast checks at run time whether the device object can be disposed, and the
                // outcome is traced either way.
                IDisposable disposable = this.Device as IDisposable;
                if (disposable != null)
                {
                    Tracer.Trace("Device is disposable");
                    disposable.Dispose();
                    Tracer.Trace("Device.Dispose done.");
                }
                else
                {
                    Tracer.Trace("Device is not disposable in this runtime.");
                }
            }
            catch (Exception e)
            {
                Tracer.Trace("Device is not disposable in this runtime. Exception: " + e, TRACE_ZONE.EXCEPTION);
            }

            this.Device = null;
        }
    }
}
