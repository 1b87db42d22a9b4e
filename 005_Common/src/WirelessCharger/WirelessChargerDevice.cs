/*
 * Models a Bluetooth LE wireless charger on top of the base device: it parses which apps are
 * allowed to notify, runs connect and pairing handling once user consent exists, and registers or
 * unregisters the background auto-reconnect task. Connect, pairing, or consent arriving later all
 * lead to OnConnectOrPairingOccured, which on the UI thread waits, opens a GATT connection, stores
 * the device id, registers auto-reconnect and refreshes consent. Unpair runs an unpair action
 * whose callbacks unregister auto-reconnect and call the base unpair. The IsBusy flag is shared
 * across these paths, and Disconnect and Unpair do nothing while it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Gatt;
using Common.Utils;
using System.ComponentModel;
using Common.WirelessCharger.Gatt;

namespace Common.WirelessCharger
{
    public class WirelessChargerDevice : Models.BluetoothLeDevice
    {
        /// <summary>
        /// App names taken from the "appnotify" property; stays an empty list when that key is
        /// absent.
        /// </summary>
        public IList<string> NotificationAppList { get; set; }

        public WirelessChargerDevice(IDictionary<string, string> properties)
            : base(properties)
        {
            NotificationAppList = new List<string>();
            if (properties.ContainsKey("appnotify"))
            {
                string appNames = properties["appnotify"];
                // Splits on '#' and drops empty pieces, so "mail##chat#" gives ["mail", "chat"].
                NotificationAppList = appNames.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            // Lets connect handling run later if consent is missing now and is granted afterwards.
            PropertyChanged += WirelessChargerDevice_PropertyChanged;
        }

        private void WirelessChargerDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e != null && e.PropertyName == IsUserConsentMissingPropertyName)
            {
                if (IsUserConsentMissing == false)
                {
                    // Unsubscribes before running the handling, so a later consent change cannot
                    // trigger it a second time through this handler.
                    PropertyChanged -= WirelessChargerDevice_PropertyChanged;
                    OnConnectOrPairingOccured();
                }
            }
        }

        public override void Disconnect()
        {
            // IsBusy is set while connect handling or an unpair is in progress.
            if (IsBusy == true)
            {
                // The device can't be disconnected during a re-connect attempt.
                return;
            }

            //The device can't be reconnected anymore
            BackgroundTaskHelper.UnregisterAutoReconnectTask(BluetoothAddress);

            base.Disconnect();
        }

        public override async void Unpair()
        {
            Tracer.Trace(">>>");

            if (IsBusy == false)
            {
                // Cleared only by OnUnpairCompleted, so later Unpair and Disconnect calls return
                // early until the unpair finishes.
                IsBusy = true;

                SetDisconnecting(BluetoothAddress, false);

                // Subscribed before the action executes so the completion event is not missed.
                UnpairCompleted += OnUnpairCompleted;

                var settings = SettingsFactory.ForDevice(BluetoothAddress);
                settings.ConnectionState = Models.ConnectionState.Idle;

                // Both callbacks do the same cleanup: unregister auto-reconnect, then run the base
                // unpair. The key-mismatch path does this on the UI thread.
                var action = new BluetoothLeUnpairAction(GattServices.Service, GattCharacteristics.MyrskyRestoreFactory,
                    BluetoothAddress)
                {
                    UnpairCompletedAction = () =>
                    {
                        BackgroundTaskHelper.UnregisterAutoReconnectTask(BluetoothAddress);
                        base.Unpair();
                    },
                    PairingKeyMismatchAction = () =>
                    {
                        Execute.OnUiThread(async delegate
                        {
                            BackgroundTaskHelper.UnregisterAutoReconnectTask(BluetoothAddress);
                            base.Unpair();
                        });
                    }
                };

                action.Execute();

                Tracer.Trace("<<<");
            }
        }

        private void OnUnpairCompleted(object sender, Models.UnpairCompletedEventArgs e)
        {
            // One-shot handler: it removes itself, then resets the disconnecting state and the
            // busy flag.
            UnpairCompleted -= OnUnpairCompleted;
            SetDisconnecting(BluetoothAddress, false);
            IsBusy = false;
        }

        public override void OnPairingOccured()
        {
            // When consent is missing, this method does nothing. The constructor's handler later
            // runs only the connect handling, not SetDefaultSettings or the base pairing logic.
            if (IsUserConsentMissing == false)
            {
                OnConnectOrPairingOccured();
                SetDefaultSettings();
                base.OnPairingOccured();
            }
        }

        /// <summary>
        /// Turns on the InviteToCharge card, then reads the light-intensity characteristic as an
        /// int. Brightness is stored only when the connection succeeds and the read status is
        /// Success.
        /// </summary>
        private void SetDefaultSettings()
        {
            Execute.OnUiThread(async () =>
            {
                Settings.SetValueCardType(Models.ValueCardType.InviteToCharge, true);

                var connection = Common.Gatt.Connection.ForAddress(BluetoothAddress);
                await connection.Connect();
                if (connection.IsConnected)
                {
                    var brightnessCharacteristic = new Common.Gatt.Characteristic<int>(connection.Device,
                        GattServices.Service, GattCharacteristics.LightIntensity);
                    var result = await brightnessCharacteristic.Read();
                    if (result.GattCommunicationStatus == Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Success)
                    {
                        Settings.SetBrightness(result.Value, true);
                    }
                }
            });
        }

        public override void OnConnectOccured()
        {
            if (IsUserConsentMissing == false)
            {
                OnConnectOrPairingOccured();
                base.OnConnectOccured();
            }
        }

        private void OnConnectOrPairingOccured()
        {
            Tracer.Trace(">>>");

            Execute.OnUiThread(async () =>
            {
                // Busy covers the 2 s wait and the whole connect sequence, so Disconnect and
                // Unpair are ignored during that time.
                IsBusy = true;

                await Task.Delay(2000);

                await OnConnectOrPairingOccuredInternal();

                IsBusy = false;
            });

            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Returns whether GATT connected. User consent is refreshed whether or not the connection
        /// succeeded.
        /// </summary>
        private async Task<bool> OnConnectOrPairingOccuredInternal()
        {
            Tracer.Trace(">>>");

            string message;

            var connection = Common.Gatt.Connection.ForAddress(BluetoothAddress);
            await connection.Connect();
            //it's possible that GATT can't connect to the device immediately after pairing
            if (connection.IsConnected)
            {
                StoreDeviceIdToSettings(connection);

                // Waits another 2 s after connecting before registering the auto-reconnect task.
                await Task.Delay(2000);

                await BackgroundTaskHelper.RegisterAutoReconnectTask(connection.Device);
            }
            else
            {
                message = string.Format("cannot establish connection to device that was " +
                    "just paired, bt address: {0}", BluetoothAddress);
                Tracer.Trace(message);
            }

            await RefreshUserConsent();

            Tracer.Trace("<<<");

            return connection.IsConnected;
        }

        private void StoreDeviceIdToSettings(Common.Gatt.Connection connection)
        {
            // Every link is checked; if settings or the device is missing, or the id is empty, the
            // stored id is left unchanged.
            if (Settings != null &&
                connection != null &&
                connection.Device != null &&
                string.IsNullOrEmpty(connection.Device.DeviceId) == false)
            {
                Settings.DeviceId = connection.Device.DeviceId;
            }
        }

        public override Models.ValueCardType ValueCardType
        {
            get
            {
                // NoValueCard counts as unset: it is saved as InviteToCharge and that is returned,
                // so this getter never yields NoValueCard.
                var valueCardType = SettingsFactory.ForDevice(BluetoothAddress).ValueCardType;
                if (valueCardType == Models.ValueCardType.NoValueCard)
                {
                    SettingsFactory.ForDevice(BluetoothAddress).ValueCardType = Models.ValueCardType.InviteToCharge;
                    return Models.ValueCardType.InviteToCharge;
                }

                return valueCardType;
            }
        }

        public override bool IsMuted
        {
            get
            {
                // Muting depends only on the manual setting.
                var isAppMuted = Settings.IsMutedManually;
                return isAppMuted;
            }
        }
    }
}
