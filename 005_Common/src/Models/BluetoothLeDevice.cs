/*
 * Models a Bluetooth LE accessory that adds GATT connection handling and Windows 10 device-access
 * consent on top of the base device. Connect, Disconnect and Unpair run their GATT work through
 * Execute.OnUiThread, then hand off to the base implementation and record the outcome in
 * per-address accessory settings. Consent is tracked in a flag that Connect and RefreshUserConsent
 * both update. RefreshUserConsent gets a device ID first from settings and otherwise by opening a
 * GATT connection.
 */
namespace Common.Models
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Windows.Devices.Enumeration;

    using DeviceHub.ServiceWrapper;

    using Common.Gatt;
    using Common.Utils;

    public class BluetoothLeDevice : Device 
    {
        /// <summary>
        /// Passed to OnPropertyChanged so listeners can tell when the consent flag changes.
        /// </summary>
        public const string IsUserConsentMissingPropertyName = "IsUserConsentMissing";
        /// <summary>
        /// Starts as true, so consent counts as missing until a Connect or RefreshUserConsent check
        /// clears it.
        /// </summary>
        private bool _isUserConsentMissing = true;

        public BluetoothLeDevice(IDictionary<string,string> properties) : base(properties) { /* NOP */ }

        public bool IsUserConsentMissing
        {
            // The stored value only counts on Windows 10; elsewhere this always returns false,
            // even while the field is still true.
            get
            {
                // In Phone we support user consent missing flag - to support user consent-ability in Win10 only
                DeviceHubConfig config = new DeviceHubConfig();
                bool missing = config.IsWin10();
                return (missing && _isUserConsentMissing);
            }
            set
            {
                // The raw value is stored on every platform, and change notification is raised
                // only when the value actually changes.
                if (value != _isUserConsentMissing)
                {
                    _isUserConsentMissing = value;
                    OnPropertyChanged(IsUserConsentMissingPropertyName);
                }
            }
        }

        public override async void Disconnect()
        {
            if (!this.IsBusy)
            {
                // Records the manual disconnect before the GATT teardown is queued, so the
                // settings already show it while that work is pending.
                Common.Utils.AccessorySettings settings = SettingsFactory.ForDevice(this.BluetoothAddress);
                settings.ConnectionState = ConnectionState.ManuallyDisconnected;

                Execute.OnUiThread(async () =>
                {
                    var connection = Common.Gatt.Connection.ForAddress(this.BluetoothAddress);
                    // GATT services of the device are disposed before the connection that owns the
                    // device is disposed.
                    GattServiceRegistry.DisposeGattServices(connection.Device);
                    connection.Dispose();
                    await Task.Delay(500); // for BT le registry cleaning

                    base.Disconnect();

                });
            }
        }
        /// <summary>
        /// Unlike Disconnect, this runs without checking IsBusy and leaves the stored connection
        /// state as it is.
        /// </summary>
        public override async void Unpair()
        {
            Execute.OnUiThread(async () =>
            {
                var connection = Common.Gatt.Connection.ForAddress(this.BluetoothAddress);
                GattServiceRegistry.DisposeGattServices(connection.Device);
                connection.Dispose();
                await Task.Delay(500); // for BT le registry cleaning

                base.Unpair();

            });
        }
        public async override void Connect()
        {
            if (!this.IsBusy)
            {
                Tracer.Trace(">>>");
                Helper.EnableBluetooth();
                Execute.OnUiThread(async () =>
                {
                    // IsBusy is set inside the queued work, and every branch below clears it
                    // again.
                    this.IsBusy = true;
                    var connection = Common.Gatt.Connection.ForAddress(this.BluetoothAddress);
                    await connection.Connect(); 
                    
                    // Update settings
                    Common.Utils.AccessorySettings settings = SettingsFactory.ForDevice(this.BluetoothAddress);

                    // Handle user access of accessory (Win 10 phones)
                    DeviceHubConfig config = new DeviceHubConfig();
                    bool isWin10 = config.IsWin10();
                    if (isWin10)
                    {
                        // Consent is only evaluated for a live connection with a device that the
                        // settings do not already mark as Connected; otherwise IsBusy is cleared
                        // and nothing is reported.
                        if (connection.IsConnected
                            &&
                            (connection.Device != null)
                            &&
                            (ConnectionState.Connected != settings.ConnectionState))
                        {
                            string deviceId = connection.Device.DeviceId;
                            var accessInformation = DeviceAccessInformation.CreateFromId(deviceId);
                            // Only an Allowed status marks the device Connected and calls
                            // base.Connect; any other status just clears IsBusy.
                            if (accessInformation.CurrentStatus == DeviceAccessStatus.Allowed)
                            {
                                // User access was given !
                                this.IsUserConsentMissing = false;
                                settings.ConnectionState = ConnectionState.Connected;
                                base.Connect();
                                // consent was given - wipe out the 'Busy' sign, so that our now light can go on showing our 'Connected' state
                                this.IsBusy = false;
                            }
                            else
                            {
                                this.IsBusy = false;
                            }

                            // Unspecified sets the flag to missing, Allowed clears it, and any
                            // other status leaves it unchanged.
                            if (accessInformation.CurrentStatus == DeviceAccessStatus.Unspecified)
                            {
                                this.IsUserConsentMissing = true;
                            }
                        }
                        else
                        {
                            this.IsBusy = false;
                        }
                    }
                    else
                    {
                        // Before Windows 10 there is no consent check, so the device is marked
                        // Connected without looking at the connection state.
                        settings.ConnectionState = ConnectionState.Connected;
                        base.Connect();
                        this.IsBusy = false;
                    }
                });

                Tracer.Trace("<<<");
            }
        }

        /// <summary>
        /// Sets the consent flag from the current access status: Unspecified means missing, and any
        /// other status counts as granted.
        /// </summary>
        public async Task RefreshUserConsent()
        {
            // In Phone we support user consent missing flag - to support user consent-ability in Win10 only
            DeviceHubConfig config = new DeviceHubConfig();
            bool isWin10 = config.IsWin10();
            if (!isWin10)
            {
                return; // there is no such thing in Windows Phone 8.1
            }
            
            Tracer.Trace(">>>");

            string deviceId = await this.GetDeviceId();
            if (String.IsNullOrEmpty(deviceId))
            {
                // With no device ID the status can't be queried, so consent is treated as missing.
                this.IsUserConsentMissing = true;
                Tracer.Trace("Null or empty device ID.");
                Tracer.Trace("<<<");
                return;
            }

            DeviceAccessInformation accessInformation = null;
            try
            {
                accessInformation = DeviceAccessInformation.CreateFromId(deviceId);
                if (accessInformation == null)
                {
                    Tracer.Trace("Giving up: accessInformation == null");
                    Tracer.Trace("<<<<");
                    // A null access object ends the refresh and leaves the flag unchanged.
                    return;
                }
          
                this.IsUserConsentMissing = (accessInformation.CurrentStatus == DeviceAccessStatus.Unspecified);
            }
            catch (Exception exception)
            {
                // If the lookup throws, consent is assumed missing.
                this.IsUserConsentMissing = true;
                Tracer.Trace("Failed to retrieve accessory information. Exception: " + exception, TRACE_ZONE.EXCEPTION);
            }

            Tracer.Trace("IsUserConsentMissing: " + this.IsUserConsentMissing);
            Tracer.Trace("<<<<");

            return;
        }

        /// <summary>
        /// Tries the cheap settings lookup first and opens a GATT connection only if that gives
        /// nothing; both sources signal failure with an empty string.
        /// </summary>
        async Task<string> GetDeviceId()
        {
            Tracer.Trace(">>>");

            string deviceId = this.GetDeviceIdFromSettings();
            if (!String.IsNullOrEmpty(deviceId))
            {
                Tracer.Trace("<<<<");

                return deviceId;
            }
            Tracer.Trace("Failed to read device id from settings for bluetooth address: " + this.BluetoothAddress);
            deviceId = await this.GetDeviceIdFromConnection();

            Tracer.Trace("deviceId: " + deviceId);
            Tracer.Trace("<<<<");
            return deviceId;
        }

        string GetDeviceIdFromSettings()
        {
            AccessorySettings settings = SettingsFactory.ForDevice(this.BluetoothAddress);
            if (settings != null)
            {
                // Can be null, and the caller's IsNullOrEmpty check treats that as missing.
                return settings.DeviceId;
            }
            Tracer.Trace("Failed to instantiate settings for bluetooth address: " + this.BluetoothAddress);
            return string.Empty;
        }
        /// <summary>
        /// Returns String.Empty if the connection fails, has no device, or throws.
        /// </summary>
        async Task<string> GetDeviceIdFromConnection()
        {
            try
            {
                var gattConnection = Common.Gatt.Connection.ForAddress(this.BluetoothAddress);
                if (await gattConnection.Connect())
                {
                    if (gattConnection.Device != null)
                    {
                        return gattConnection.Device.DeviceId;
                    }
                    Tracer.Trace("Giving up: Failed to connect in order to retrieve device id for bluetooth address: " + this.BluetoothAddress);
                }
            }
            catch (Exception e)
            {
                Tracer.Trace("Giving up: Failed to connect in order to retrieve device id for bluetooth address: " + this.BluetoothAddress + " exception: " + e, TRACE_ZONE.EXCEPTION);
            }

            Tracer.Trace("<<<<");
            return String.Empty;
        }
    }
}
