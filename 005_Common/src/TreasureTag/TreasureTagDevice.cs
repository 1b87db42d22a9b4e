/*
 * Models one Bluetooth LE tag on top of BluetoothLeDevice. It adds setup on connect and pairing,
 * unpair and disconnect sequences, a firmware-update check over a GATT identify characteristic,
 * and UI-facing colors and images. Once user consent is present, a connect or pairing starts a
 * UI-thread sequence that records the device id, refreshes consent, enables key-press mode for two
 * accessory kinds and registers background Bluetooth tasks. The same sequence then sets the alert
 * file, registers or removes the Wi-Fi trigger and finally starts the firmware check. The check
 * attaches a ValueChanged handler to the identify characteristic and writes a test value. The
 * first notification reads the tag's firmware version and sets the availability flags. IsBusy is
 * shared state: it is set during setup and unpair, and it makes Unpair and Disconnect return
 * early.
 */
using Common.Converters;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

// ReSharper disable InconsistentNaming


namespace Common.TreasureTag
{
    public sealed class TreasureTagDevice : BluetoothLeDevice, IDisposable
    {
        // Members
        private Gatt.Characteristic<int> _charIdentify;
        /// <summary>
        /// Last resolved overlay icon path; OverlayImage compares the freshly resolved path against
        /// it, so a new BitmapImage is built only when the path changes.
        /// </summary>
        private string _iconPath = string.Empty;
        /// <summary>
        /// Latch set by the first identify notification; nothing in this class clears it, so later
        /// notifications are ignored for the lifetime of the instance.
        /// </summary>
        private bool _charIdentifyChanged;

        /// <summary>
        /// Backing field for OverlayImage; it is only assigned through the property setter so that
        /// a change notification is raised.
        /// </summary>
        private BitmapImage _overlayImage;

        /// <summary>
        /// Static, so every tag instance shares the same quiet zone settings; Init writes the
        /// connected SSID into it.
        /// </summary>
        private readonly static QuietZoneSettings _quietZoneSettings = new QuietZoneSettings();
        public QuietZoneSettings QuietZoneSettings
        {
            get { return _quietZoneSettings; }
        }

        /// <summary>
        /// While true, OnConnectOrPairingOccured returns before any setup. As an auto-property it
        /// raises no change notification.
        /// </summary>
        public bool IsFirmwareUpdateInProgress { get; set; }

        // Availbility
        public bool IsFirmwareUpdateAvailable { get; set; }
        /// <summary>
        /// IsFirmwareUpdateAvailable is an auto-property that raises nothing when set, including
        /// when OnCharIdentify_Changed sets it, so callers use this method to push its value to
        /// bindings.
        /// </summary>
        public void UpdateFirmwareUpdateAvailability()
        {
            OnPropertyChanged("IsFirmwareUpdateAvailable");
        }

        // Availbility Checked
        private bool _isFirmwareUpdateAvailabilityChecked;
        public bool IsFirmwareUpdateAvailabilityChecked
        {
            // Reports false while disconnected but keeps the stored value, so an earlier true
            // shows again after reconnecting until CheckFirmwareUpdate resets it.
            get { return IsConnected ? _isFirmwareUpdateAvailabilityChecked : false; }
            set
            {
                if (_isFirmwareUpdateAvailabilityChecked != value)
                {
                    _isFirmwareUpdateAvailabilityChecked = value;
                    OnPropertyChanged("IsFirmwareUpdateAvailabilityChecked");
                }
            }
        }

        private string _tagFirmwareVersion = string.Empty;

        public string TagFirmwareVersion
        {
            get { return _tagFirmwareVersion; }
            set
            {
                // Raises a notification only on a real change, so assigning the same version twice
                // does not refresh bindings.
                if (_tagFirmwareVersion != value)
                {
                    _tagFirmwareVersion = value;
                    OnPropertyChanged("TagFirmwareVersion");
                }
            }
        }

        public override bool IsMuted
        {
            get
            {
              // Muted needs both a mute reason (manual, or quiet zone by address) and a Connected
              // state in settings. For example, a manually muted tag whose settings state is Idle
              // reports false. The check reads settings rather than IsConnected.
              bool isMuted = (Settings.IsMutedManually ||
                                WifiHelper.IsDeviceMutedByQuietZone(BluetoothAddress)) 
                            && Settings.ConnectionState == ConnectionState.Connected;

                return isMuted;
            }
        }

        public TreasureTagDevice(IDictionary<string, string> properties) : base(properties)
        {
            // Listens to its own notifications so that setup can run when consent arrives after a
            // connect or pairing that skipped it.
            PropertyChanged += TreasureTagDevice_PropertyChanged;
        }

        private void TreasureTagDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the consent-missing flag flips to false, the handler detaches itself before
            // running setup, so this path triggers setup at most once per instance.
            if (e != null) 
                if (e.PropertyName == IsUserConsentMissingPropertyName)
                {
                    if (!IsUserConsentMissing)
                    {
                        PropertyChanged -= TreasureTagDevice_PropertyChanged;
                        OnConnectOrPairingOccured();
                    }
                }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Unpair returns at once while busy. Otherwise it removes background tasks, blocks
        /// reconnects, turns off toasts and sets the stored state to Idle before sending the unpair
        /// action to the device.
        /// </summary>
        public override void Unpair()
        {
            Tracer.Trace(">>>");
            if (IsBusy) return;

            BackgroundTaskHelper.RemoveBluetoothTasks(this.BluetoothAddress);

            IsBusy = true;
            //set the flag to indicate a connect is not allowd on the gatt online device when an unpair is in progress
            //this is to prevent an immediate RegistrationComplete after an Unpair
            SetDisconnecting(BluetoothAddress, true);

            TagAlertHelper.EnableTagToasts(this.BluetoothAddress, false);

            // OnUnpairCompleted clears IsBusy and the disconnecting flag, then detaches itself, so
            // repeated unpairs do not stack handlers.
            UnpairCompleted += OnUnpairCompleted;

            var settings = SettingsFactory.ForDevice(BluetoothAddress);
            settings.ConnectionState = ConnectionState.Idle;

            // Unpair ON Resource Device : Stop the current account from updating the device through Services.
            Guid g_prCharSW_RESET = AccessoryId == AccessoryId.Valora 
                ? ExtendedGattCharacteristicUuids.ValoraSettings
                : ExtendedGattCharacteristicUuids.SoftwareReset;
            // Valora tags are unpaired through their settings characteristic and other tags
            // through the software reset characteristic, both in the same config service.
            var rrUnpair = new BluetoothLeUnpairAction(ExtendedGattServiceUuids.NokiaConfig, g_prCharSW_RESET, this.BluetoothAddress);
            rrUnpair.UnpairCompletedAction = () => HandleUnpairCompleted();
            // Both outcomes end in base.Unpair; the key-mismatch path is marshalled to the UI
            // thread, while the normal completion path runs on whatever thread the action uses.
            rrUnpair.PairingKeyMismatchAction = () => Execute.OnUiThread(() => HandleUnpairCompleted());
            rrUnpair.Execute();
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Undoes the guards that Unpair set up; until this runs, IsBusy stays true and Disconnect
        /// and a second Unpair are ignored.
        /// </summary>
        private void OnUnpairCompleted(object sender, UnpairCompletedEventArgs e)
        {
            UnpairCompleted -= OnUnpairCompleted;
            SetDisconnecting(BluetoothAddress, false);
            IsBusy = false;
        }

        /// <summary>
        /// Ignored while busy and does not set IsBusy itself. On the UI thread it removes
        /// background tasks, waits one second, then calls the base disconnect.
        /// </summary>
        public override void Disconnect()
        {
            if (IsBusy) return;

            TagAlertHelper.EnableTagToasts(this.BluetoothAddress, false);

            Execute.OnUiThread(async () =>
            {
                BackgroundTaskHelper.RemoveBluetoothTasks(this.BluetoothAddress);
                await Task.Delay(1000);
                HandleDisconnectCompleted();
            });
        }

        /// <summary>
        /// Unlike a plain connect, pairing also copies the tag's current alert level into settings
        /// through SetDefaultSettings.
        /// </summary>
        public override void OnPairingOccured()
        {
            Tracer.Trace(">>>");
            if (!IsUserConsentMissing)
            {
                base.OnPairingOccured();
                OnConnectOrPairingOccured();
                SetDefaultSettings();
            }
            else
            {
                Tracer.Trace("Pairing, no user consent.");
            }
            Tracer.Trace("<<<");
        }

        public override void OnConnectOccured()
        {
            Tracer.Trace(">>>");
            if (!IsUserConsentMissing)
            {
                base.OnConnectOccured();
                OnConnectOrPairingOccured();
            }
            else
            {
                Tracer.Trace("Connect, no user consent.");
            }
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Returns before the queued async work finishes. IsBusy covers only the first part (device
        /// id, consent, key-press mode, task registration); the alert file, Wi-Fi and firmware
        /// steps run after it is cleared, so Unpair or Disconnect can start during them.
        /// </summary>
        private void OnConnectOrPairingOccured()
        {
            Tracer.Trace(">>>");
            if (IsFirmwareUpdateInProgress) return;

            Execute.OnUiThread(async () =>
            {
                IsBusy = true;
                TagAlertHelper.EnableTagToasts(this.BluetoothAddress, true);
                // A fixed two-second pause after the connect or pairing callback, before the first
                // GATT access.
                await Task.Delay(2000);

                await UpdateDeviceIdSetting(this.BluetoothAddress);
                await RefreshUserConsent();

                // Key-press mode is enabled only for TreasureTag and Valora accessories; its
                // success result is not checked here.
                if (AccessoryId == AccessoryId.TreasureTag || AccessoryId == AccessoryId.Valora)
                {
                    await ActivateKeyPressMode();
                }

                await RegisterBluetoothTasks();
                IsBusy = false;

                await TagAlertHelper.SetTagAlertFile();
                await HandleWifiTaskRegistration();
                await CheckFirmwareUpdate();
            });
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Stores the platform DeviceId of the connected device in the per-device settings; if the
        /// connection has no device, the setting is left unchanged.
        /// </summary>
        private async Task UpdateDeviceIdSetting(ulong bluetoothAddress)
        {
            Tracer.Trace("<<<");

            var connection = Connection.ForAddress(bluetoothAddress);
            await connection.Connect();
            Tracer.Trace("Got connection");
            if (connection.Device != null)
            {
                var deviceId = connection.Device.DeviceId;
                Tracer.Trace("deviceId:" + deviceId);
                var settings = SettingsFactory.ForDevice(bluetoothAddress);
                settings.DeviceId = deviceId;
            }
            else
            {
                Tracer.Trace("Connection device is null");
            }

            Tracer.Trace(">>>");
        }

        /// <summary>
        /// The Wi-Fi trigger stays registered only while at least one SSID is saved; with an empty
        /// list it is unregistered on each connect or pairing setup.
        /// </summary>
        private async Task HandleWifiTaskRegistration()
        {
            Tracer.Trace(">>>");

            var savedSsidList = WifiQuietZoneListsSettings.Instance.GetSavedSsidList();
            
            if (savedSsidList.Count > 0)
            {
                // Register for WiFi Connection Status
                await WifiHelper.RegisterWiFiTask();
            }
            else
            {
                WifiHelper.UnregisterWiFiTrigger();
            }
            
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Checks firmware update characteristic and then subsribes to it events
        /// </summary>
        /// <returns></returns>
        private async Task CheckFirmwareUpdate()
        {
            // Only TreasureTag accessories are checked; Valora and others return without touching
            // the availability flags.
            if (AccessoryId != AccessoryId.TreasureTag)
                return;

            // prevent duplicated check
            if (_charIdentify != null)
                return;

            // reset OAD check state
            this.IsFirmwareUpdateAvailabilityChecked = false;

            // get connection to device
            var connection = Connection.ForAddress(this.BluetoothAddress);
            // A connection attempt that fails leaves _charIdentify null, so a later setup run can
            // try the check again.
            await connection.Connect();

            if (connection.IsConnected)
            {
                // _charIdentify is assigned before the test write, and a failed write does not
                // clear it, so after a connection succeeds the check runs at most once per
                // instance.
                _charIdentify = new Gatt.Characteristic<int>(connection.Device, TTFirmwareUpdateHelper.OadService,
                    TTFirmwareUpdateHelper.OadImageIdentify);
                // The handler is attached before the test write so that the notification answering
                // the write is not missed.
                _charIdentify.GattCharacteristic.ValueChanged += OnCharIdentify_Changed;

                // must be after charidentifys init
                try
                {
                    await TTFirmwareUpdateHelper.WriteIdentifyCharTest(_charIdentify);
                }
                catch (Exception ex)
                {
                    Tracer.Trace("Failed to write character. Exception: " + ex);
                }
            }
            else
            {
                Tracer.Trace("Failed to connect to treasure tag device.");
                return;
            }
        }

        /// <summary>
        /// Reads the alert level stored on the tag and saves it to settings; an Unknown result or a
        /// missing device leaves settings as they were.
        /// </summary>
        private void SetDefaultSettings()
        {
            Execute.OnUiThread(async () =>
            {
                var connection = Connection.ForAddress(this.BluetoothAddress);
                await connection.Connect();
                Tracer.Trace("Got connection");
                if (connection.Device != null)
                {
                    AlertLevel alertLevel = await TagAlertHelper.GetAlertLevel(connection.Device, this.AccessoryId);
                    if (alertLevel != AlertLevel.Unknown)
                    {
                        var settings = SettingsFactory.ForDevice(this.BluetoothAddress);
                        settings.SetAlertLevel(alertLevel, true);
                    }
                }
            });
        }

        /// <summary>
        /// Handles only the first identify notification. The latch is set before parsing, so a null
        /// image header ends the check without a retry. A valid header leads to a version read and
        /// comparison on the UI thread.
        /// </summary>
        private async void OnCharIdentify_Changed(GattCharacteristic charId, GattValueChangedEventArgs e)
        {
            if (_charIdentifyChanged)
                return;

            // set flae that retrieved value changed once
            _charIdentifyChanged = true;

            var targetHdr = TTFirmwareUpdateHelper.GetDeviceOADImgHeader(e);

            if (targetHdr == null)
                return;

            var connection = Connection.ForAddress(this.BluetoothAddress);
            await connection.Connect();

            if (connection.IsConnected)
            {
                Action onWork = async () =>
                {
                    await this.RefreshFirwareVersion(connection);

                    Tracer.Trace(string.Format("Device: {0} ver:{1} type:{2}",
                        TagFirmwareVersion,
                        targetHdr.ver,
                        targetHdr.imgType.ToString()));

                    // Compares the device, the parsed image header and the version just read; an
                    // empty version from a failed read is passed through unchanged.
                    var isUpdateNeeded = await TTFirmwareUpdateHelper.IsUpdateNeeded(connection.Device, targetHdr, TagFirmwareVersion);

                    if (isUpdateNeeded)
                    {
                        IsFirmwareUpdateAvailable = true;
                    }
                    else
                    {
                        IsFirmwareUpdateAvailable = false;
                    }

                    // Set last, so bindings that watch the checked flag see availability already
                    // decided; the availability flag itself raises no notification.
                    IsFirmwareUpdateAvailabilityChecked = true;
                };
                Execute.OnUiThread(onWork);
            }
        }

        /// <summary>
        /// Tries up to five reads and waits three seconds after each empty result, including the
        /// last one. If all attempts fail, that adds about 15 seconds of delay and stores an empty
        /// version.
        /// </summary>
        public async Task RefreshFirwareVersion(Connection connection)
        {
            int maxRetries = 5;
            string res = string.Empty;
            for (int i = 0; i < maxRetries && string.IsNullOrEmpty(res); i++)
            {
                res = await TTFirmwareUpdateHelper.GetDeviceSwRevision(connection.Device);

                if (string.IsNullOrEmpty(res))
                {
                    Tracer.Trace($"Failed to get tag firmware version. Attempt {i + 1} of {maxRetries}");
                    await Task.Delay(3000);
                }
            }
            this.TagFirmwareVersion = res;
        }

        /// <summary>
        /// Writes the value 2 to the key-press characteristic without waiting for a response. It
        /// returns true only when the write reports Success, and false when no connection is made.
        /// </summary>
        private async Task<bool> ActivateKeyPressMode()
        {
            Tracer.Trace(">>>");

            var connection = Connection.ForAddress(this.BluetoothAddress);
            await connection.Connect();

            if (connection.IsConnected)
            {
                var charPreciousApp = new Gatt.Characteristic<int>(connection.Device, ExtendedGattServiceUuids.NokiaConfig,
                    ExtendedGattCharacteristicUuids.PreciousApplication);

                GattCommunicationStatus resCode = await charPreciousApp.Write(2, GattWriteOption.WriteWithoutResponse);
                Tracer.Trace($"Activating key press, result code: {resCode}");
                return resCode == GattCommunicationStatus.Success;
            }
            Tracer.Trace("<<<");
            return false;
        }

        /// <summary>
        /// Waits a further two seconds after connecting before registering tasks; it returns false
        /// when the connection fails, and the caller ignores that result.
        /// </summary>
        private async Task<bool> RegisterBluetoothTasks()
        {
            Tracer.Trace(">>>");
            var connection = Gatt.Connection.ForAddress(this.BluetoothAddress);
            await connection.Connect();
            if (connection.IsConnected)
            {
                //wait a little before registering
                await Task.Delay(2000);
                BackgroundTaskHelper.RegisterBluetoothTasks(connection.Device, this.AccessoryId);
            }
            else
            {
                string msg = $"cannot establish connection to device that was just paired, bt address: {this.BluetoothAddress}";
                Tracer.Trace(msg);
                return false;
            }
            Tracer.Trace("<<<");
            return true;
        }

        /// <summary>
        /// Enumerates every Bluetooth LE device, opens each one and returns access information for
        /// the first whose address matches. It returns null when none matches, and a device that
        /// throws is traced and skipped.
        /// </summary>
        private async Task<DeviceAccessInformation> GetDeviceAccessInformation(ulong bluetoothAddress)
        {
            var devices = await DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelector()).AsTask();
            var devicesList = devices.ToList();
            foreach (var device in devicesList)
            {
                try
                {
                    BluetoothLEDevice bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(device.Id);
                    if (bluetoothLeDevice.BluetoothAddress == bluetoothAddress)
                    {
                        return DeviceAccessInformation.CreateFromId(device.Id);
                    }
                }
                catch (Exception e)
                {
                    Tracer.Trace(e.StackTrace, TRACE_ZONE.EXCEPTION);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns before the SSID is set: the Wi-Fi profile is read on a pool thread, and the
        /// shared quiet zone settings are written back on the UI thread.
        /// </summary>
        public void Init()
        {
            Tracer.Trace("Initing tag");

            Task.Run(() =>
            {
                var connectedSsid = WifiHelper.GetConnectedWifiProfileDetails().Ssid;
                Execute.OnUiThread(() =>
                {
                    _quietZoneSettings.ConnectedWifiSsid = connectedSsid;
                });
            });
            Tracer.Trace("Done");
        }

        /// <summary>
        /// Each read resolves the icon path from settings. A changed path builds a new image
        /// through the setter, which raises OverlayImage's change notification from inside its own
        /// getter.
        /// </summary>
        public override BitmapImage OverlayImage
        {
            get
            {
                var settings = SettingsFactory.ForDevice(BluetoothAddress);
                var iconPath = TagIconData.GetTagIconPath(settings.TagIcon, true);
                if (iconPath != _iconPath)
                {
                    _iconPath = iconPath;
                    OverlayImage = new BitmapImage(new Uri(_iconPath));
                }

                return _overlayImage;
            }

            set
            {
                _overlayImage = value;
                OnPropertyChanged("OverlayImage");
            }
        }

        /// <summary>
        /// Lets callers force bindings to re-read the overlay, which picks up a changed icon
        /// setting.
        /// </summary>
        public void UpdateOverlayImage()
        {
            OnPropertyChanged("OverlayImage");
        }

        /// <summary>
        /// A stored Unknown card type is replaced with Find and saved on first read, so later reads
        /// return the stored Find.
        /// </summary>
        public override ValueCardType ValueCardType
        {
            get
            {
                // All tags default to Find
                var theCardType = SettingsFactory.ForDevice(BluetoothAddress).ValueCardType;
                if (theCardType == ValueCardType.Unknown)
                {
                    SettingsFactory.ForDevice(BluetoothAddress).ValueCardType = ValueCardType.Find;
                    return ValueCardType.Find;
                }
                return theCardType;
            }
        }

        /// <summary>
        /// Connected tiles use the card-type color; disconnected tiles use the AccessoryGrey
        /// application resource.
        /// </summary>
        public override Color TileColor
        {
            get
            {
                return IsConnected 
                    ? this.ValueCardBrush.Color 
                    : ((SolidColorBrush) Application.Current.Resources["AccessoryGrey"]).Color;
            }
        }

        /// <summary>
        /// The reverse of the tile rule: connected gives translucent white (alpha 0x99, about 60
        /// percent opacity), and disconnected gives the card-type brush.
        /// </summary>
        public override Brush AccentBrush
        {
            get
            {
                if (IsConnected)
                {
                    var titleFontColor = Helper.HexToColor("#99FFFFFF");
                    return new SolidColorBrush(titleFontColor);
                }
                return ValueCardBrush;
            }
        }

        public override Color BubbleColor
        {
            get
            {
                return IsConnected 
                    ? this.ValueCardBrush.Color
                    : ((SolidColorBrush)Application.Current.Resources["AccessoryGrey"]).Color;
            }
        }

        /// <summary>
        /// Builds a new converter and brush on every read; its color follows ValueCardType, so
        /// reading it can save Find as a side effect.
        /// </summary>
        public SolidColorBrush ValueCardBrush
        {
            get
            {
                var converter = new ValueCardTypeToColor();
                var brush = (SolidColorBrush) converter.Convert(ValueCardType, typeof (Color), null, "ignore");
                return brush;
            }
        }

        /// <summary>
        /// Calls the base unpair directly, because the override would return early while IsBusy is
        /// still true from the unpair in progress.
        /// </summary>
        private void HandleUnpairCompleted()
        {
            base.Unpair();
        }

        /// <summary>
        /// Calls the base disconnect directly so that the overridden Disconnect, with its busy
        /// check and delay, is not run again.
        /// </summary>
        private void HandleDisconnectCompleted()
        {
            base.Disconnect();
        }
    }
}
