/*
 * Runs when a device's connection state changes and tries to reconnect to that device. If the
 * connection fails and BleUtils reports a reconnect loop for its Bluetooth address, it unregisters
 * the auto-reconnect task for that address. Null trigger details or an empty device id end the
 * task without action.
 */
using Common.Gatt;
using Common.Utils;
using Common.WirelessCharger;
using System;
using Windows.ApplicationModel.Background;
using Windows.Devices.Enumeration;

namespace DeviceHub.Tasks.WirelessCharger
{
    public sealed class AutoReconnectTask : IBackgroundTask
    {
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            // Run is async void, so the deferral keeps the task alive across the await; the
            // finally block completes it on every path, including exceptions.
            BackgroundTaskDeferral deferal = taskInstance.GetDeferral();
            Tracer.Trace("Run called");
            try
            {
                var connectTriggerDetails = taskInstance.TriggerDetails as DeviceConnectionChangeTriggerDetails;

                if (connectTriggerDetails == null)
                {
                }
                else if (connectTriggerDetails.DeviceId == "")
                {
                }
                else
                {
                    var conn = Connection.ForDeviceId(connectTriggerDetails.DeviceId);
                    await conn.Connect();

                    var connected = conn.IsConnected;

                    if (!connected)
                    {
                        // The same address is used both for the loop check and for unregistration.
                        var key = conn.Device.BluetoothAddress;
                        if (BleUtils.IsReconnectLoop(key))
                        {
                            Tracer.Trace(string.Format("Reconnect loop detected for {0}. Handling.", key));
                            // The full name selects the helper in Common.WirelessCharger rather
                            // than the BackgroundTaskHelper in DeviceHub.Tasks.
                            Common.WirelessCharger.BackgroundTaskHelper.UnregisterAutoReconnectTask(key);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Trace("Exception occured " + e, TRACE_ZONE.ERRORS);
            }
            finally
            {
                deferal.Complete();
            }
        }
    }
}
