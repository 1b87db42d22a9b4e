/*
 * Sets a charger's light intensity when an OEM trigger names it by Bluetooth address. Run parses
 * the address, loads that device's settings, connects, and passes the settings with a
 * LightIntensity characteristic to ChargerUtils.SetDeviceBrightness. The fields hold the settings,
 * connection and characteristic for the run. Run blocks on the async work until it finishes.
 */
using Common.Gatt;
using Common.Utils;
using Common.WirelessCharger;
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Devices.Enumeration;

namespace DeviceHub.Tasks.WirelessCharger
{
    internal sealed class NightModeTask2 : IBackgroundTask
    {
        private Characteristic<int> _brightness;
        private Connection _connection;
        private IChargerSettings _settings;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Tracer.Trace(">>>");
            Task.Run(async () =>
            {
                try
                {
                    var td = OemTrigger.ForTask(taskInstance, typeof (NightModeTask2));

                    // Short-circuit order matters: each check runs only if the earlier ones
                    // passed, so the map is never read through a null.
                    if (td == null || td.TriggerDetails == null || false == td.TriggerDetails.ContainsKey("btaddress"))
                    {
                        Tracer.Trace("Invalid trigger details.");
                    }
                    else
                    {
                        string address = td.TriggerDetails["btaddress"];
                        var key = address.ToUlongFromBtAddress();
                        _settings = SettingsFactory.ForDevice(key);
                        _connection = Connection.ForAddress(key);
                        await _connection.Connect();
                        // When the connection fails, the brightness is not written and nothing is
                        // traced.
                        if (_connection.IsConnected)
                        {
                            _brightness = new Characteristic<int>(_connection.Device, Common.WirelessCharger.Gatt.GattServices.Service,
                                                                 Common.WirelessCharger.Gatt.GattCharacteristics.LightIntensity);
                            Tracer.Trace("Writing device brightness...");
                            await ChargerUtils.SetDeviceBrightness( _settings, _brightness);
                            Tracer.Trace("... done writing device brightness");
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracer.Trace(e.Message, TRACE_ZONE.ERRORS);
                }
                finally
                {
                    // Runs after success, after an early return for bad details, and after a
                    // caught exception.
                    Tracer.Trace("Task.Run() complete"); 
                }
            }).Wait();

            Tracer.Trace("<<<"); 
        }

        /// <summary>
        /// Inclusive range check on time of day that handles windows crossing midnight. With start
        /// 22:00 and end 06:00, 23:30 and 05:00 fall inside and 12:00 does not. With start 08:00
        /// and end 17:00, 17:00 falls inside. Equal start and end count as the whole day.
        /// </summary>
        bool IsTimeOfDayBetween(DateTime time, TimeSpan startTime, TimeSpan endTime)
        {
            if (endTime == startTime)
                return true;
            if (endTime < startTime)
                return time.TimeOfDay <= endTime || time.TimeOfDay >= startTime;
            return time.TimeOfDay >= startTime && time.TimeOfDay <= endTime;
        }
    }

}
