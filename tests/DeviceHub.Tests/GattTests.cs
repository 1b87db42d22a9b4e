/*
 * Checks the GATT layer and the helpers built on it against a file-backed phone root. Each
 * reachable accessory is a folder named by its 12-digit hex address, holding one file per
 * characteristic UUID with the value in hex. Tests make that folder, drive the code under test,
 * then read the files back to see what was written. The tag tests also need the device's settings
 * to say it is connected before a write happens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using Common.WirelessCharger;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>BLE accessories over GATT: connection, characteristics, the tag's alert level and the charger's brightness.</summary>
    public class GattTests : PhoneTest
    {
        /// <summary>
        /// The Bluetooth Alert Level characteristic (0x2A06) in the standard 128-bit base UUID
        /// form; both the link-loss tests and the tag tests use it.
        /// </summary>
        private static readonly Guid AlertLevel = new Guid("00002a06-0000-1000-8000-00805f9b34fb");

        /// <summary>A reachable BLE accessory with these characteristic values (hex).</summary>
        private string Accessory(ulong address, params (Guid Uuid, string Hex)[] characteristics)
        {
            // X12 gives the address as twelve uppercase hex digits, so 0x001a7d0000b1 becomes
            // 001A7D0000B1; Value reads from the same path.
            var folder = Path.Combine(Root, "gatt", address.ToString("X12"));
            Directory.CreateDirectory(folder);
            foreach (var characteristic in characteristics)
            {
                // The "D" format is the lowercase hyphenated UUID, so each file name matches the
                // characteristic the code under test opens.
                File.WriteAllText(Path.Combine(folder, characteristic.Uuid.ToString("D")), characteristic.Hex);
            }
            return folder;
        }

        private string Value(ulong address, Guid uuid) => File.ReadAllText(Path.Combine(Root, "gatt", address.ToString("X12"), uuid.ToString("D")));

        [Fact]
        public async Task ConnectionFindsTheDeviceAndCharacteristicsReadAndWrite()
        {
            const ulong address = 0x001a7d0000b1;
            Accessory(address, (AlertLevel, "01"));
            // The connection is registered by address, and the later assertion shows the same
            // instance is also found by the device's id.
            var connection = Connection.ForAddress(address);

            Assert.True(await connection.Connect());
            Assert.True(connection.IsConnected);
            Assert.Same(connection, Connection.ForDeviceId(connection.Device.DeviceId));

            var characteristic = new Characteristic<int>(connection.Device, ExtendedGattServiceUuids.LinkLoss, AlertLevel);
            Assert.Equal(1, (await characteristic.Read()).Value);
            // 300 is 0x12C, and the file then holds only 2C, its low byte.
            Assert.Equal(GattCommunicationStatus.Success, await characteristic.Write(300));
            Assert.Equal("2C", Value(address, AlertLevel));
        }

        [Fact]
        public async Task ConnectionAndCharacteristicFailures()
        {
            // This address has no folder, so the device is not found, Device stays null and the
            // connection reports false.
            var absent = Connection.ForAddress(0x001a7d0000b2);
            Assert.False(await absent.Connect());
            Assert.Null(absent.Device);
            Assert.False(absent.IsConnected);

            // A characteristic on a null device reports AccessDenied instead of throwing.
            Assert.Equal(GattCommunicationStatus.AccessDenied, await new Characteristic<int>(null, ExtendedGattServiceUuids.LinkLoss, AlertLevel).Write(1));

            const ulong address = 0x001a7d0000b3;
            // The folder exists but holds no characteristic, so the device resolves while reads
            // and writes still fail with AccessDenied.
            Accessory(address);
            var device = await BluetoothLEDevice.FromBluetoothAddressAsync(address);
            var missing = new Characteristic<int>(device, ExtendedGattServiceUuids.LinkLoss, AlertLevel);
            Assert.Equal(GattCommunicationStatus.AccessDenied, await missing.Write(1));
            Assert.Equal(GattCommunicationStatus.AccessDenied, (await missing.Read()).GattCommunicationStatus);
        }

        private static async Task<BluetoothLEDevice> ConnectedTag(ulong address)
        {
            // The alert helper only writes to a tag whose stored state is Connected, so the state
            // is set before the device is fetched.
            SettingsFactory.ForDevice(address).ConnectionState = ConnectionState.Connected;
            return await BluetoothLEDevice.FromBluetoothAddressAsync(address);
        }

        [Fact]
        public async Task TagAlertIsHighUnlessMutedManuallyOrInAQuietZone()
        {
            const ulong address = 0x001a7d0000c1;
            Accessory(address, (AlertLevel, "00"));
            var tag = await ConnectedTag(address);

            // A connected, unmuted tag gets High, written as 02.
            Assert.Equal(Common.TreasureTag.AlertLevel.High, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTag));
            Assert.Equal("02", Value(address, AlertLevel));

            SettingsFactory.ForDevice(address).IsMutedManually = true;
            Assert.Equal(Common.TreasureTag.AlertLevel.None, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTag));
            Assert.Equal("00", Value(address, AlertLevel));
            // The write is 00 and the call returns None, but the stored level becomes SilentAlert.
            Assert.Equal(Common.TreasureTag.AlertLevel.SilentAlert, SettingsFactory.ForDevice(address).AlertLevel);

            SettingsFactory.ForDevice(address).IsMutedManually = false;
            SettingsFactory.ForDevice(address).IsQuietZoneEnabled = true;
            WifiQuietZoneListsSettings.Instance.SetSavedSsidList(new List<string> { "Home" });
            new QuietZoneSettings().ConnectedWifiSsid = "Home";
            // The active quiet-zone SSID is recomputed only here, so it must run after both the
            // saved list and the connected SSID change.
            WifiHelper.UpdateActiveWifiQuietZoneSsid();
            Assert.Equal(Common.TreasureTag.AlertLevel.None, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTag));

            new QuietZoneSettings().ConnectedWifiSsid = "Cafe";
            WifiHelper.UpdateActiveWifiQuietZoneSsid();
            Assert.Equal(Common.TreasureTag.AlertLevel.High, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTag));
        }

        [Fact]
        public async Task TagAlertSkipsMiniAndDisconnectedTags()
        {
            const ulong address = 0x001a7d0000c2;
            Accessory(address, (AlertLevel, "01"));
            var tag = await BluetoothLEDevice.FromBluetoothAddressAsync(address);

            // The state is still not Connected here, so the result is Unknown and nothing is
            // written.
            Assert.Equal(Common.TreasureTag.AlertLevel.Unknown, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTag));
            SettingsFactory.ForDevice(address).ConnectionState = ConnectionState.Connected;
            // Connected, but the Mini id is skipped too, so the file keeps its 01.
            Assert.Equal(Common.TreasureTag.AlertLevel.Unknown, await TagAlertHelper.SetTagAlert(tag, AccessoryId.TreasureTagMini));
            Assert.Equal("01", Value(address, AlertLevel));
        }

        [Fact]
        public async Task ChargerBrightnessFollowsTheNightModeWindowAcrossMidnight()
        {
            const ulong address = 0x001a7d0000d1;
            Accessory(address, (Common.WirelessCharger.Gatt.GattCharacteristics.LightIntensity, "00"));
            var settings = SettingsFactory.ForDevice(address);
            settings.Brightness = 80;
            settings.NightModeBrightness = 10;
            var now = DateTime.Now.TimeOfDay;
            // The start is an hour ago and the end two hours ago, so the window runs through
            // midnight and covers now, about 23 hours in all.
            settings.NightModeStartTime = now.Add(TimeSpan.FromHours(-1));
            settings.NightModeEndTime = now.Add(TimeSpan.FromHours(-2));
            var light = new Characteristic<int>(await BluetoothLEDevice.FromBluetoothAddressAsync(address),
                Common.WirelessCharger.Gatt.GattServices.Service, Common.WirelessCharger.Gatt.GattCharacteristics.LightIntensity);

            Assert.True(ChargerUtils.IsInNightMode(settings));
            Assert.Equal(GattCommunicationStatus.Success, await ChargerUtils.SetDeviceBrightness(settings, light));
            // Night brightness 10 is written as 0A.
            Assert.Equal("0A", Value(address, Common.WirelessCharger.Gatt.GattCharacteristics.LightIntensity));

            // Both bounds lie ahead of now and the start comes before the end, so now is outside
            // the window.
            settings.NightModeStartTime = now.Add(TimeSpan.FromHours(1));
            settings.NightModeEndTime = now.Add(TimeSpan.FromHours(2));
            Assert.False(ChargerUtils.IsInNightMode(settings));
            await ChargerUtils.SetDeviceBrightness(settings, light);
            // Day brightness 80 is written as 50.
            Assert.Equal("50", Value(address, Common.WirelessCharger.Gatt.GattCharacteristics.LightIntensity));
        }
    }
}
