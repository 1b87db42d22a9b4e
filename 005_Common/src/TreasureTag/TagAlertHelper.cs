/*
 * Manages alerts on Bluetooth LE tags. SetAllTagsAlerts connects each known connected tag, looks
 * up its accessory type in the scanned device folder and passes both to SetTagAlert. SetTagAlert
 * writes an on or off value to the tag's alert level characteristic and stores the result in the
 * device's settings. PlayTagAlert writes the requested level to a separate characteristic to make
 * the tag ring. Other methods keep the alert sound file in a shared ringtones folder and record,
 * in local app settings, which tags have notification toasts silenced.
 */
using Windows.Devices.Bluetooth;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace Common.TreasureTag
{
    using Common.Gatt;
    using Common.Models;
    using Common.Utils;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;
    using Windows.Storage.Streams;
    using Windows.System.Threading;

    public static class TagAlertHelper
    {
        /// <summary>
        /// GetTagAlertFilePath hardcodes this same folder and file name, so renaming either
        /// constant also needs that path changed.
        /// </summary>
        private const string AlertFileName = "tagalert.wav";
        private const string AlertFolderName = "ringtones";
        private const string TraceFile = @"c:\CI\M\28907\bld01\devicehub\devicehub\Solution\Common\TreasureTag\TagAlertHelper.cs";
        /// <summary>
        /// Created on the first PlayTagAlert call that turns the alert on, then reused for every
        /// later timer.
        /// </summary>
        private static TimerElapsedHandler ic;

        public static async Task SetAllTagsAlerts()
        {
            Tracer.Trace(">>>", TRACE_ZONE.ALL, TraceFile, "SetAllTagsAlerts");

            // A null result ends the method; an empty list just skips the loop.
            var treasureTagAddresses = TreasureTagsHelper.GetAllTreasureTagAddresses();
            if (treasureTagAddresses == null)
            {
                Tracer.Trace("No connected tags found", TRACE_ZONE.ALL, TraceFile, "SetAllTagsAlerts");
                return;
            }

            foreach (var address in treasureTagAddresses)
            {
                // Each address has its own try, so a failure on one tag is traced and the loop
                // moves on to the next.
                try
                {
                    if (SettingsFactory.ForDevice(address).ConnectionState != ConnectionState.Connected)
                    {
                        Tracer.Trace("No connected tags found", TRACE_ZONE.ALL, TraceFile, "SetAllTagsAlerts");
                        continue;
                    }

                    var gattConnection = Gatt.Connection.ForAddress(address);
                    // Connect runs before Device is read, because the device object is taken from
                    // the open connection.
                    await gattConnection.Connect();
                    BluetoothLEDevice bluetoothLeDevice = gattConnection.Device;
                    if (bluetoothLeDevice == null)
                    {
                        Tracer.Trace("No connected tags found", TRACE_ZONE.ALL, TraceFile, "SetAllTagsAlerts");
                        continue;
                    }

                    AccessoryId accessoryId = AccessoryId.Unknown;

                    // The accessory type comes from scanning the configured device folder for a
                    // matching Bluetooth address. If nothing matches it stays Unknown, which
                    // SetTagAlert treats as supported because it skips only TreasureTagMini.
                    ServiceConfiguration configuration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
                    var devices = DeviceParser.Scan(configuration.DeviceFolder, null);
                    foreach (var device in devices)
                    {
                        if (device.BluetoothAddress == bluetoothLeDevice.BluetoothAddress)
                        {
                            accessoryId = device.AccessoryId;
                            break;
                        }
                    }

                    await SetTagAlert(bluetoothLeDevice, accessoryId);
                }
                catch (Exception e)
                {
                    Tracer.Trace("Exception:" + e, TRACE_ZONE.ALL, TraceFile, "SetAllTagsAlerts");
                }
            }
        }

        /// <summary>
        /// Returns Unknown without writing when the settings say the tag is not connected, when it
        /// is a TreasureTagMini, or when anything throws. Otherwise it returns the level it wrote,
        /// which is also stored in the device settings.
        /// </summary>
        public static async Task<AlertLevel> SetTagAlert(BluetoothLEDevice leDevice, AccessoryId accessoryId)
        {
            AlertLevel currentAlertLevel = AlertLevel.Unknown;
            
            try
            {
                var accessorySettings = SettingsFactory.ForDevice(leDevice.BluetoothAddress);
                
                if (accessorySettings.ConnectionState != ConnectionState.Connected ||
                    accessoryId == AccessoryId.TreasureTagMini)
                {
                    return currentAlertLevel;
                }

                Characteristic<int> alertLevelCharacteristic = new Characteristic<int>(leDevice, ExtendedGattServiceUuids.LinkLoss, ExtendedGattCharacteristicUuids.AlertLevel);

                bool turnAlertOn = true;
                // A manual mute or a quiet-zone mute each turns the alert off.
                if (accessorySettings.IsMutedManually || QuietZone.WifiHelper.IsDeviceMutedByQuietZone(leDevice.BluetoothAddress))
                {
                    turnAlertOn = false;
                }

                Tracer.Trace("Write: LinkLoss, Alert:" + turnAlertOn, TRACE_ZONE.ALL, TraceFile, "SetTagAlert");
                // With no mute, 2 is written and AlertLevel is set to the value 2. With either
                // mute, both become 0. Settings are updated only after the write completes, so a
                // failed write leaves the stored level unchanged.
                await alertLevelCharacteristic.Write(turnAlertOn ? 2 : 0);

                currentAlertLevel = (AlertLevel)((turnAlertOn) ? 2 : 0);
                accessorySettings.AlertLevel = currentAlertLevel;                
            }
            catch (Exception e)
            {
                // If leDevice is null the address prints as 0 in hex.
                Tracer.Trace($"Failed to set tag alert: Address: {(leDevice != null ? leDevice.BluetoothAddress : 0UL):x} Ex:{e}", TRACE_ZONE.ALL, TraceFile, "SetTagAlert");
            }

            return currentAlertLevel;
        }

        /// <summary>
        /// Only TreasureTag and Valora are read; every other id returns Unknown. There is no try
        /// here, so read exceptions reach the caller. A status other than Success also gives
        /// Unknown.
        /// </summary>
        public static async Task<AlertLevel> GetAlertLevel(BluetoothLEDevice leDevice, AccessoryId id)
        {
            AlertLevel currentLevel = AlertLevel.Unknown;
            if ((id == AccessoryId.TreasureTag) || (id == AccessoryId.Valora))
            {
                Characteristic<int> alertLevelCharacteristic = new Characteristic<int>(leDevice, ExtendedGattServiceUuids.LinkLoss, ExtendedGattCharacteristicUuids.AlertLevel);

                var r = await alertLevelCharacteristic.Read();
                ReadResult<int> readValue = r;
                if (readValue.GattCommunicationStatus == GattCommunicationStatus.Success)
                {
                    // The read integer is cast straight to the enum, so the tag's raw value
                    // becomes the result.
                    currentLevel = (AlertLevel)readValue.Value;
                }
            }

            return currentLevel;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see its errors. Every exception is
        /// caught and traced, and it breaks into the debugger only when one is attached.
        /// </summary>
        public static async void PlayTagAlert(BluetoothLEDevice leDevice, bool isOn, AlertLevel level)
        {
            try
            {
                var accessorySettings = SettingsFactory.ForDevice(leDevice.BluetoothAddress);
                // This check uses the live connection status of the device, not the cached
                // settings state used by SetTagAlert.
                if (leDevice.ConnectionStatus != BluetoothConnectionStatus.Connected)
                {
                    Tracer.Trace("Not connected. Unable to play alert", TRACE_ZONE.ALL, TraceFile, "PlayTagAlert");
                    return;
                }

                // This uses the ImmediateAlert service, while SetTagAlert and GetAlertLevel use
                // LinkLoss. The write is sent without response, so it does not wait for the tag to
                // acknowledge it.
                var linkLossAlertCharacteristic = new Characteristic<int>(leDevice, ExtendedGattServiceUuids.ImmediateAlert, ExtendedGattCharacteristicUuids.AlertLevel);
                // When isOn is false, 0 is written whatever level is passed.
                await linkLossAlertCharacteristic.Write(isOn ? (int)level : 0, GattWriteOption.WriteWithoutResponse);

                if (isOn)
                {
                    if (ic == null)
                    {
                        ic = new TimerElapsedHandler((t) =>
                        {
                        });
                    }

                    // A one-shot timer that fires 5000 ms after each alert is turned on.
                    ThreadPoolTimer.CreateTimer(ic, TimeSpan.FromMilliseconds(5000));
                }
            }
            catch (Exception e)
            {
                Tracer.Trace("Playing tag failed. Exception: " + e, TRACE_ZONE.ALL, TraceFile, "PlayTagAlert");
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Copies the packaged alert sound into the shared ringtones folder when it is missing
        /// there or its size differs. It creates the folder if needed, and every error is caught so
        /// the exit trace always runs.
        /// </summary>
        public static async Task SetTagAlertFile()
        {
            try
            {
                Tracer.Trace(">>>", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");

                var storageLocation = await StorageFolder.GetFolderFromPathAsync(@"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\");
                var ringToneFolder = await storageLocation.CreateFolderAsync(AlertFolderName, CreationCollisionOption.OpenIfExists);
                var path = ringToneFolder.Path;

                Tracer.Trace($"path: {path}", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");

                var fileExists = await ringToneFolder.FileExists(AlertFileName);
                if (fileExists)
                {
                    var storageFile = await ringToneFolder.GetFileAsync(AlertFileName);
                    var alertFileOnStorage = storageFile;

                    var installationLocation = Windows.ApplicationModel.Package.Current.InstalledLocation;

                    var sourceFile = await installationLocation.GetFileAsync(@"Assets\TreasureTag\Alerts\ringback.wav");

                    var alertFileSourceProperties = await alertFileOnStorage.GetBasicPropertiesAsync();
                    var musicProperties = await alertFileOnStorage.Properties.GetMusicPropertiesAsync();
                    var sourceFileProperties = await sourceFile.GetBasicPropertiesAsync();
                    // Only the sizes are compared. A stored file with the same size as the
                    // packaged one is kept even if its content differs.
                    if (alertFileSourceProperties.Size == sourceFileProperties.Size)
                    {
                        Tracer.Trace("installed alert file is identical to the one in the package - not copying", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");
                    }
                    else
                    {
                        Tracer.Trace("alert file update - copying file", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");
                        await OverwriteAlertFile(ringToneFolder);
                    }
                }
                else
                {
                    Tracer.Trace("No alert file found- copying file", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");
                    await OverwriteAlertFile(ringToneFolder);
                }
            }
            catch (Exception e)
            {
                Tracer.Trace($"Failed to set tag alert file. Exception: " + e, TRACE_ZONE.EXCEPTION, TraceFile, "SetTagAlertFile");
            }

            Tracer.Trace("<<<", TRACE_ZONE.ALL, TraceFile, "SetTagAlertFile");
        }

        /// <summary>
        /// Copies the packaged ringback.wav into the folder under AlertFileName, replacing any
        /// existing file. Errors are traced and swallowed, so SetTagAlertFile never sees them.
        /// </summary>
        private static async Task OverwriteAlertFile(StorageFolder ringToneFolder)
        {
            try
            {
                var installationLocation = Windows.ApplicationModel.Package.Current.InstalledLocation;

                var sourceFile = await installationLocation.GetFileAsync(@"Assets\TreasureTag\Alerts\ringback.wav");
                await sourceFile.CopyAsync(ringToneFolder, AlertFileName, NameCollisionOption.ReplaceExisting);
            }
            catch (Exception e)
            {
                Tracer.Trace($"Failed to overwrite tag alert file. Exception: " + e, TRACE_ZONE.EXCEPTION, TraceFile, "OverwriteAlertFile");
            }
        }

        /// <summary>
        /// Returns a fixed path built from the same folder and file name that SetTagAlertFile
        /// writes to. It does not check that the file exists.
        /// </summary>
        public static string GetTagAlertFilePath()
        {
            const string path = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\ringtones\tagalert.wav";
            return path;
        }

        /// <summary>
        /// Only TreasureTagMini is unsupported; every other id, including Unknown, returns true.
        /// </summary>
        public static bool IsTagAlertSupported(AccessoryId accessoryId)
        {
            if (accessoryId == AccessoryId.TreasureTagMini)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A tag counts as silenced when its address, as a decimal string, is present as a key in
        /// the "tag_silenced" container. Enabling removes the key, and removing a missing key
        /// changes nothing. Disabling adds the key only if absent, because Add throws on a
        /// duplicate key.
        /// </summary>
        public static void EnableTagToasts(ulong bluetoothAddress, bool isEnabled)
        {
            var container = ApplicationData.Current.LocalSettings;

            var silentContainer = container.CreateContainer("tag_silenced",
                ApplicationDataCreateDisposition.Always);

            if (isEnabled)
            {
                silentContainer.Values.Remove(bluetoothAddress.ToString());
            }
            else
            {
                if (!silentContainer.Values.ContainsKey(bluetoothAddress.ToString()))
                {
                    silentContainer.Values.Add(bluetoothAddress.ToString(), true);
                }
            }
        }

        public static bool IsTagToastEnabled(ulong bluetoothAddress)
        {
            var container = ApplicationData.Current.LocalSettings;

            // Always creates the container if it is missing, so a first-run lookup finds no keys
            // and reports toasts as enabled.
            var silentContainer = container.CreateContainer("tag_silenced",
                ApplicationDataCreateDisposition.Always);

            var settings = SettingsFactory.ForDevice(bluetoothAddress);

            // Uses the same decimal address key as EnableTagToasts. Enabled means no key is stored
            // for this address.
            return !silentContainer.Values.ContainsKey(bluetoothAddress.ToString());
        }
    }
}
