/*
 * Drives a wireless charger's brightness and low-battery blink over GATT. SetDeviceBrightness uses
 * IsInNightMode to compare the local clock's time of day against the stored night window, picks
 * the night or normal brightness from the settings, and writes it to the given characteristic.
 * ShowInviteToCharge finds the wireless chargers in the configured device folder, lets each
 * charger's settings decide whether it may blink, then connects to it and writes the battery-low
 * flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Gatt;
using Common.WirelessCharger.Gatt;
using Common.Utils;
using Common.Models;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Common.WirelessCharger
{
    public class ChargerUtils
    {
        /// <summary>
        /// Returns the status of the write, or Unreachable if reading the settings, checking the
        /// mode or writing throws. The write is sent without waiting for a response from the
        /// device.
        /// </summary>
        public static async Task<GattCommunicationStatus> SetDeviceBrightness(IChargerSettings settings, Characteristic<int> message)
        {
            int brightness;
            try
            {
                if (IsInNightMode(settings))
                {
                    brightness = settings.NightModeBrightness;
                    Tracer.Trace("Enabling night mode. Brightness = " + brightness);
                } 
                else
                {
                    brightness = settings.Brightness;
                    Tracer.Trace("Disabling night mode. Brightness = " + brightness);
                }
                return await message.Write(brightness, GattWriteOption.WriteWithoutResponse);
            }
            catch (Exception)
            {
                return GattCommunicationStatus.Unreachable;
            }
        }

        public static bool IsInNightMode(IChargerSettings settings)
        {
            var startTime = settings.NightModeStartTime;
            var endTime = settings.NightModeEndTime;

            return IsTimeOfDayBetween(DateTime.Now, startTime, endTime);
        }

        /// <summary>
        /// Both bounds are inclusive. When end is before start, the window spans midnight: with
        /// start 22:00 and end 06:00, 23:00 matches through start, 05:00 matches through end, and
        /// 12:00 matches neither. Equal start and end counts as night for the whole day.
        /// </summary>
        private static bool IsTimeOfDayBetween(DateTime time, TimeSpan startTime, TimeSpan endTime)
        {
            if (endTime == startTime)
            {
                // Always night time
                return true;
            }
            if (endTime < startTime)
            {
                return time.TimeOfDay <= endTime ||
                    time.TimeOfDay >= startTime;
            }
            else
            {
                return time.TimeOfDay >= startTime &&
                  time.TimeOfDay <= endTime;
            }
        }

        /// <summary>
        /// A true isBlinking only requests blinking. It is sent as false to a charger whose
        /// low-battery notification is disabled or that was muted manually, and false is written to
        /// every charger.
        /// </summary>
        public static void ShowInviteToCharge(bool isBlinking)
        {
            var config = new DhConfig();
            var cfg = ServiceConfiguration.Parse(config.GetServiceConfiguration());
            var devices = DeviceParser.Scan(cfg.DeviceFolder, null);
            
            var chargers = devices.Where(i => i.AccessoryId == AccessoryId.WirelessCharger);

            foreach (var device in chargers)
            {
                var accessorySettings = SettingsFactory.ForDevice(device.BluetoothAddress);
                var blink = isBlinking;
                if (!accessorySettings.IsBatteryLowNotificationEnabled || accessorySettings.IsMutedManually)
                {
                    blink = false;
                }

                // Wait blocks until this charger's connect and write finish, so chargers are
                // handled one after another.
                Task.Run(async () =>
                {
                    var connection = Connection.ForAddress(device.BluetoothAddress);
                    await connection.Connect();
                    if (connection.IsConnected)
                    {
                        var batteryLowCharacteristic = new Characteristic<bool>(connection.Device, GattServices.Service, GattCharacteristics.BatteryLow);
                        var btStatus = await batteryLowCharacteristic.Write(blink, GattWriteOption.WriteWithoutResponse);
                        if (btStatus == GattCommunicationStatus.Success)
                        {
                            Tracer.Trace(String.Format("Started blinking {0}", device.BluetoothAddress));
                        }
                        else
                        {
                            Tracer.Trace(String.Format("Failed to write blink on device {0}", device.BluetoothAddress));
                        }
                    }
                    else
                    {
                        Tracer.Trace(String.Format("Failed to connect to {0} and write battery low", device.BluetoothAddress));
                    }
                    return;
                }).Wait();
            }
        }
    }
}
