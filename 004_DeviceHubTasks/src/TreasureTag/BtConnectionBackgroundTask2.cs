/*
 * Responds to a connection-change trigger by re-reading a tag's state from its device file and
 * telling the user it was left behind or found. Run takes a deferral, passes the trigger details
 * to HandleConnectionChange, and completes the deferral in finally. HandleConnectionChange looks
 * up stored settings by device id, waits two seconds, reloads the service configuration and scans
 * its device folder for the matching Bluetooth address. A disconnect with Bluetooth on either
 * flags a reconnect loop or shows a lost toast; a connect clears loop state, shows a found toast
 * and opens a connection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using Windows.ApplicationModel.Background;
using Windows.Devices.Enumeration;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class BtConnectionBackgroundTask : IBackgroundTask
    {
        /// <summary>
        /// As async void the caller cannot await this, so the deferral keeps the task alive across
        /// the awaits, and exceptions must be caught here since none reach the caller.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            // Get the deferral object from the task instance.
            var deferral = taskInstance.GetDeferral();
            Tracer.Trace("background task triggered");
            try
            {
                // Any other trigger type yields null through the as-cast and is only traced.
                var details = taskInstance.TriggerDetails as DeviceConnectionChangeTriggerDetails;
                if (details != null)
                {
                    Tracer.Trace("Got trigger details for connection change");
                    await HandleConnectionChange(details);
                }
                else
                {
                    Tracer.Trace(string.Format("Failed to handle task: {0}", taskInstance.TriggerDetails));
                }
            }
            catch (Exception exception)
            {
                Tracer.Trace(string.Format("Failed to handle task: {0}", exception));
            }
            finally
            {
                Tracer.Trace("background task completed");
                // Runs on success, exception or early return, so the deferral is completed on
                // every path.
                deferral.Complete();
            }
        }

        static async Task HandleConnectionChange(DeviceConnectionChangeTriggerDetails details)
        {
            Tracer.Trace(">>>");
            // Only an exactly empty id is rejected here; a null id still goes on to the settings
            // lookup.
            if (details.DeviceId == "")
            {
                Tracer.Trace("<<< empty deviceId!");
                return;
            }

            AccessorySettings settings;

            // Null settings means the device is not tracked, and the method then does nothing.
            if ((settings = SettingsFactory.ForDevice(details.DeviceId)) != null)
            {
                // The {0:x} format prints the address in lowercase hex.
                Tracer.Trace(string.Format("BtConnectionBackgroundTask.HandleConnectionChange() {0:x} connection state: {1}", settings.BluetoothAddress, settings.ConnectionState));

                await Task.Delay(2000);

                //reloading configuration to make sure that it is always up to date    
                var serviceConfiguration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());

                // The device file read after the pause, not the trigger or the settings, decides
                // connected versus disconnected below.
                var allDevices = DeviceParser.Scan(serviceConfiguration.DeviceFolder);

                // Matched by the address held in settings; if the folder holds duplicates the
                // first wins.
                Device device = allDevices.FirstOrDefault(i => i.BluetoothAddress == settings.BluetoothAddress);

                if (device == null)
                {
                    // String concatenation prints the address in decimal, unlike the hex traces.
                    Tracer.Trace("<<<Exiting. Cannot find the device file for " + settings.BluetoothAddress);
                    return;
                }

                var accessoryId = device.AccessoryId;
                var displayName = device.DisplayName;

                Tracer.Trace("DeviceFile says that ConnectionState is: " + device.ConnectionState);
                Tracer.Trace("DeviceFile says that Connection is connected: " + device.IsConnected);
                Tracer.Trace("Settings says that connection state is: " + settings.ConnectionState);

                if (!device.IsConnected)
                {
                    Tracer.Trace(string.Format("Disconnected. Address:{0:x}.", device.BluetoothAddress));
                    // With Bluetooth off, a disconnect causes no action beyond the traces.
                    if (Helper.IsBluetoothOn)
                    {
                        // A detected loop ends handling: the error state is stored in settings,
                        // the connection-change task for this address is removed, and no toast is
                        // shown.
                        if (BleUtils.IsReconnectLoop(device.BluetoothAddress))
                        {
                            Tracer.Trace(string.Format("Reconnect loop detected for device {0}. Handling.", device.BluetoothAddress));

                            settings.ConnectionErrorState = ConnectionErrorState.ReconnectLoopDetected;

                            // Remove the task that executes the code to check for connection state changes.
                            Common.TreasureTag.BackgroundTaskHelper.RemoveBtConnectionTask(device.BluetoothAddress);
                        }
                        else
                        {
                            // Toasts are suppressed when a quiet zone or the user has muted the
                            // tag; the same check guards the found toast.
                            if (!WifiHelper.IsDeviceMutedByQuietZone(device.BluetoothAddress) && !settings.IsMutedManually)
                            {
                                // lost toast
                                var lostTo = LocalizationManager.GetString("NLPreciousHaveYourLeftBehindToastText");
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    // Name order: device-file display name, then nickname, then
                                    // the settings name.
                                    displayName = string.IsNullOrEmpty(settings.NickName) ? settings.Name : settings.NickName;
                                }
                                Common.Utils.Utils.ShowToast(string.Format(lostTo, displayName), false);
                            }
                        }
                    }
                }
                else
                {
                    Tracer.Trace(string.Format("Connected. Address:{0:x}.", device.BluetoothAddress));
                    // A connection clears the loop record kept for this address, so a later
                    // disconnect is judged afresh.
                    BleUtils.ResetReconnectLoopState(device.BluetoothAddress);
                    if (!WifiHelper.IsDeviceMutedByQuietZone(device.BluetoothAddress) && !settings.IsMutedManually)
                    {
                        // found toast
                        var foundTo = LocalizationManager.GetString("NLDevicehubFoundTagText");
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = string.IsNullOrEmpty(settings.NickName) ? settings.Name : settings.NickName;
                        }

                        Common.Utils.Utils.ShowToast(string.Format(foundTo, displayName), false);
                    }

                    TagAlertHelper.EnableTagToasts(device.BluetoothAddress, true);

                    // The connection is opened for the triggering device id only after the toast
                    // and tag-toast steps.
                    Connection connection = Connection.ForDeviceId(details.DeviceId);

                    await connection.Connect();

                    var deviceItem = connection.Device;
                }
            }
        }
    }
}
