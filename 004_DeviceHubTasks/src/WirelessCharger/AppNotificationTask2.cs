/*
 * Handles an OEM trigger whose details carry a Bluetooth address and a notification count, and
 * turns that count into a blink command for the device. It connects to the device, then writes a
 * boolean to the DoubleBlink GATT characteristic. Night mode, a manual mute or disabled app
 * notifications in the device settings force the value to false; otherwise it is true for any
 * nonzero count. Run blocks on the async work so the task does not return before the write
 * finishes.
 */
using Common.Gatt;
using Common.Models;
using Common.Utils;
using DeviceHub.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Common.WirelessCharger;
using Common.WirelessCharger.Gatt;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace DeviceHub.Tasks.WirelessCharger
{
    internal sealed class AppNotificationTask2 : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // Run takes no deferral, so Wait holds the task's thread until the lambda ends; the
            // lambda catches its own exceptions, so Wait does not see them from that code.
            Task.Run(async () => {
                // Declared outside the try so the catch block can put the device key in its error
                // trace; it keeps its initial value if the failure comes before the address is
                // parsed.
                ulong key = 0;
                Tracer.Trace("AppNotification task executing...");

                try 
                {
                    IDictionary<string, string> inputMap = OemTrigger.ForTask(taskInstance, typeof(AppNotificationTask2)).TriggerDetails;
                    if (null == inputMap) 
                    {
                        Tracer.Trace("Trigger details are null.");
                    }
                    else if (inputMap.Keys.Contains("eventname") && (inputMap["eventname"] != "appnotify"))
                    {
                        // A map with no "eventname" key falls through to the else branch; only a
                        // present name other than "appnotify" stops here.
                        string debugString = String.Format("AppNotification task event name {0} is wrong, should be {1}", inputMap["eventname"], "appnotify");

                        Tracer.Trace(debugString);
                        Tracer.Trace("exiting task");
                    } 
                    else 
                    {
                        // A missing "btaddress" or "appnotify" key, or a count that is not an
                        // integer, throws here and ends in the catch block.
                        string address = inputMap["btaddress"];
                        int numNotifications = Int32.Parse(inputMap["appnotify"]);
                        key = Extensions.ToUlongFromBtAddress(address);
                        // For example "3" gives true and "0" gives false; negative counts also
                        // give true.
                        bool shouldSet = numNotifications != 0;
                        AccessorySettings settings = SettingsFactory.ForDevice(key);
                        var conn = Connection.ForAddress(key);
                        await conn.Connect();

                        // If the connection fails, nothing is written.
                        if (!conn.IsConnected)
                        {
                            string debugString = String.Format("Failed to connect to {0}, exiting.", key);
                            Tracer.Trace(debugString);
                        }
                        else
                        {
                            // If any of these holds, false is written whatever the count is.
                            if (ChargerUtils.IsInNightMode(settings) || settings.IsMutedManually || !settings.IsNotificationAppsEnabled)
                            {
                                Characteristic<bool> writeCommand
                                    = new Characteristic<bool>(conn.Device, GattServices.Service, GattCharacteristics.DoubleBlink);
                                await writeCommand.Write(false, GattWriteOption.WriteWithoutResponse);
                            } 
                            else 
                            {
                                Characteristic<bool> writeCommand 
                                    = new Characteristic<bool>(conn.Device, GattServices.Service, GattCharacteristics.DoubleBlink);
                                await writeCommand.Write(shouldSet, GattWriteOption.WriteWithoutResponse);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string debugString = String.Format("Exception during GATT write to {0}. Failed to write app notification. Ex: " 
                        + ex.Message, key);

                    Tracer.Trace(debugString, TRACE_ZONE.ERRORS);
                }
                
            }).Wait();
            Tracer.Trace("AppNotification task done");
        }
    }
}
