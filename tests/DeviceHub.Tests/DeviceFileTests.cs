/*
 * Device files written to the service's device folder are scanned back into typed device objects,
 * a file with no event name is rejected, and per-accessory settings are cached, persisted under
 * the address and removed again. The scan test writes one file per accessory kind through the base
 * class's Write, then reads the folder the service configuration names. Files are pipe-separated
 * key|value lines, each ending in \n.
 */
using System.Linq;
using Common;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using Common.WirelessCharger;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>Paired accessories: the service's device files scanned into typed devices, and their settings.</summary>
    public class DeviceFileTests : PhoneTest
    {
        /// <summary>
        /// The scan test reads its folder from the parsed service configuration rather than from
        /// this constant, so the two must name the same folder or the written files are never
        /// found.
        /// </summary>
        internal const string DeviceFolder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\Devices\";

        /// <summary>
        /// Every file gets the four keys eventname, name, btaddress and state, with defaults that
        /// make a connected Bluetooth accessory; callers override state or eventName to vary the
        /// kind.
        /// </summary>
        internal void Device(string file, string name, string address, string state = "BDS_CONNECTED", string eventName = "btdeviceevent")
        {
            Write(DeviceFolder + file, "eventname|" + eventName + "\nname|" + name + "\nbtaddress|" + address + "\nstate|" + state + "\n");
        }

        [Fact]
        public void ScanTypesEachPairedAccessory()
        {
            // Seven files go in and five devices are expected, so the BDS_NOT_VISIBLE file and the
            // file with an unknown event name must both be left out of the result.
            Device("headset", "BH-121", "00:1a:7d:00:00:01");
            Device("tag", "Nokia Treasure Tag", "00:1a:7d:00:00:02", "BDS_PAIRED");
            Device("charger", "Nokia Wireless Charger", "00:1a:7d:00:00:03");
            // The dock file has no btaddress line; its serial and connected flag are what the dock
            // assertions check.
            Write(DeviceFolder + "dock", "eventname|usbdockevent\nname|Microsoft Display Dock\nconnected|1\nusbserialnumber|SN1\n");
            Write(DeviceFolder + "nfc_42", "eventname|nfc\nname|MD-12\nbtaddress|00:1a:7d:00:00:05\nnfcserialnumber|42\n");
            Device("gone", "BH-907", "00:1a:7d:00:00:06", "BDS_NOT_VISIBLE");
            Write(DeviceFolder + "other", "eventname|somethingelse\nname|x\n");

            // The folder is taken from the app's own service configuration, so this also checks
            // that the configuration points at DeviceFolder.
            var devices = DeviceParser.Scan(ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration()).DeviceFolder);

            Assert.Equal(5, devices.Count);
            var headset = Assert.IsType<Common.Models.BluetoothDevice>(devices.Single(d => d.Name == "BH-121"));
            // The colon-separated address is read as one hex number with the first pair most
            // significant: 00:1a:7d:00:00:01 gives 0x001a7d000001.
            Assert.Equal(0x001a7d000001UL, headset.BluetoothAddress);
            Assert.Equal(BtConnectionManager.BluetoothDeviceState.Connected, headset.DeviceState);
            // The tag file is the same btdeviceevent shape as the headset's, so its type comes
            // from its name; its state BDS_PAIRED maps to Paired.
            Assert.Equal(BtConnectionManager.BluetoothDeviceState.Paired, Assert.IsType<TreasureTagDevice>(devices.Single(d => d.Name == "Nokia Treasure Tag")).DeviceState);
            Assert.IsType<WirelessChargerDevice>(devices.Single(d => d.Name == "Nokia Wireless Charger"));
            var dock = Assert.IsType<UsbDockDevice>(devices.Single(d => d.Name == "Microsoft Display Dock"));
            Assert.Equal("SN1", dock.UsbSerialNumber);
            Assert.True(dock.IsConnected);
            Assert.Equal("42", Assert.IsType<NfcDevice>(devices.Single(d => d.Name == "MD-12")).SerialNumber);
        }

        [Fact]
        public void ParseRejectsAFileWithoutEventName()
        {
            // Empty text gives null, while non-empty text with no eventname line throws instead.
            Assert.Null(DeviceParser.Parse(""));
            Assert.Throws<System.ArgumentException>(() => DeviceParser.Parse("name|BH-121\n"));
        }

        [Fact]
        public void AccessorySettingsAreKeptAcrossInstancesAndDeleted()
        {
            const ulong address = 0x001a7d0000a1;
            var settings = SettingsFactory.ForDevice(address);
            settings.NickName = "Keys";
            settings.IsMutedManually = true;

            // A second lookup of the same address returns the very same instance, so the factory
            // caches settings per address.
            Assert.Same(settings, SettingsFactory.ForDevice(address));
            // A separate AccessorySettings built from the decimal address string reads back the
            // nickname, so values are stored under address.ToString() rather than only in the
            // cached object.
            Assert.Equal("Keys", new AccessorySettings(address.ToString()).NickName);
            // The string overload pulls the 12 hex digits out of a BTHLE#Dev_...#GATT id and finds
            // the cached settings for that address; an address never looked up gives null.
            Assert.Same(settings, SettingsFactory.ForDevice("BTHLE#Dev_001a7d0000a1#GATT"));
            Assert.Null(SettingsFactory.ForDevice("BTHLE#Dev_001a7d0000ff#GATT"));

            SettingsFactory.Delete(address);

            // Delete removes the settings container named by the decimal address, and a later
            // lookup starts fresh with an empty nickname.
            Assert.False(Windows.Storage.ApplicationData.Current.LocalSettings.Containers.ContainsKey(address.ToString()));
            Assert.Equal(string.Empty, SettingsFactory.ForDevice(address).NickName);
        }
    }
}
