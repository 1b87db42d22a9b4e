/*
 * Keeps auto-reconnect background tasks registered for wireless chargers. The startup path reads
 * the device hub configuration and keeps only chargers whose saved connection state is not
 * ManuallyDisconnected. It then connects to each one and registers a background task bound to a
 * connection-change trigger for that device. Tasks are keyed by the Bluetooth address formatted as
 * hex, which is how registration skips duplicates and how unregistering finds them again. Failures
 * are traced and swallowed, so one bad charger does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.ApplicationModel.Background;
using Common.Utils;
using Common.Gatt;
using Common.Models;
using DeviceHub.ServiceWrapper;

namespace Common.WirelessCharger
{
    public class BackgroundTaskHelper
    {
        /// <summary>
        /// Returns at once; the work is posted to the UI thread and runs asynchronously, so callers
        /// cannot await completion or observe errors.
        /// </summary>
        public static void RegisterAutoReconnectTasks()
        {
            Common.Utils.Execute.OnUiThread(async () =>
            {
                try
                {
                    // The returned status is only traced; registration below proceeds whatever it
                    // is.
                    BackgroundAccessStatus status = await BackgroundExecutionManager.RequestAccessAsync();
                    Tracer.Trace(string.Format("Background access status:{0}", status));
                    IEnumerable<Device> wirelessChargers = GetWirelessChargers().Where(
                        i => !IsManuallyDisconnected(i));
                    foreach (Device wirelessCharger in wirelessChargers)
                    {
                        // The per-charger try keeps one failed connection or registration from
                        // aborting the remaining chargers.
                        try
                        {
                            await RegisterAutoReconnectTask(wirelessCharger);
                        }
                        catch (Exception ex)
                        {
                            Tracer.Trace("failed to connect to charger" + wirelessCharger.BluetoothAddress, TRACE_ZONE.EXCEPTION);
                            Tracer.Trace(ex.ToString(), TRACE_ZONE.EXCEPTION);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Trace(string.Format("Failed to request background task access. Ex:{0}", ex));
                }
            });
        }

        /// <summary>
        /// Reads the persisted per-address settings; a charger the user disconnected by hand gets
        /// no reconnect task.
        /// </summary>
        private static bool IsManuallyDisconnected(Device wirelessCharger)
        {
            var settings = SettingsFactory.ForDevice(wirelessCharger.BluetoothAddress);
            return settings.ConnectionState == ConnectionState.ManuallyDisconnected;
        }

        private static async System.Threading.Tasks.Task RegisterAutoReconnectTask(Device wirelessCharger)
        {
            Connection connection = await Connect(wirelessCharger);
            if (connection != null && connection.Device != null)
            {
                Tracer.Trace(string.Format("Registering auto reconnect tasks for {0}", wirelessCharger.BluetoothAddress));
                await RegisterAutoReconnectTask(connection.Device);
            }
        }

        /// <summary>
        /// Returns null either when no connection object exists for the address or when connecting
        /// leaves no Device, so callers need only one null check.
        /// </summary>
        private static async System.Threading.Tasks.Task<Connection> Connect(Device wirelessCharger)
        {
            var connection = Connection.ForAddress(wirelessCharger.BluetoothAddress);
            if (connection == null)
                return null;

            await connection.Connect();

            if (connection.Device == null)
                return null;

            return connection;
        }

        private static IEnumerable<Device> GetWirelessChargers()
        {
            DeviceHubConfig config = new DeviceHubConfig();
            string configXml = config.GetDeviceHubConfig();
            // With no configuration there is no device folder to scan, so an empty sequence is
            // returned instead of parsing.
            if (string.IsNullOrWhiteSpace(configXml))
                return new List<Device>();

            var serviceConfiguration = ServiceConfiguration.Parse(configXml);
            return DeviceParser.Scan(serviceConfiguration.DeviceFolder, null)
                .Where(i => i.AccessoryId == AccessoryId.WirelessCharger);
        }

        public static async System.Threading.Tasks.Task RegisterAutoReconnectTask(Windows.Devices.Bluetooth.BluetoothLEDevice device)
        {
            Tracer.Trace(">>>");

            if (device != null)
            {
                var deviceId = device.DeviceId;
                var bluetoothAddress = device.BluetoothAddress;

                try
                {
                    await BackgroundExecutionManager.RequestAccessAsync();

                    // The task name is the address in lowercase hex without padding, e.g.
                    // 0x0011AABBCCDD gives "11aabbccdd".
                    var taskName = FormatTaskName(bluetoothAddress);

                    // An existing task with this name means the device is already covered, so
                    // repeated calls register nothing new.
                    var exists = BackgroundTaskRegistration.AllTasks.Any(i => i.Value.Name == taskName);
                    if (exists)
                        return;

                    Tracer.Trace(string.Format("Registering autoreconnect task for {0}", taskName));

                    var builder = new BackgroundTaskBuilder();
                    builder.Name = taskName;
                    builder.TaskEntryPoint = "DeviceHub.Tasks.WirelessCharger.AutoReconnectTask";

                    Tracer.Trace(string.Format("Registering {0}...", builder.Name));

                    var trigger = await DeviceConnectionChangeTrigger.FromIdAsync(deviceId);
                    // Maintaining the connection is requested only where the trigger supports it;
                    // otherwise the task is still registered and fires on connection changes only.
                    if (trigger.CanMaintainConnection)
                    {
                        trigger.MaintainConnection = true;
                        Tracer.Trace(string.Format("Successfully set up auto reconnection: {0}", builder.Name));
                    }

                    builder.SetTrigger(trigger);

                    builder.Register();
                    Tracer.Trace(string.Format("...done registering {0}", builder.Name));
                }
                catch (Exception ex)
                {
                    // Errors are traced rather than rethrown, so callers such as the startup loop
                    // never see a registration failure.
                    Tracer.Trace(string.Format("Failed to register connection trigger for bluetoothAddress: {0}. Ex: {1}", device.BluetoothAddress, ex));
                    Tracer.Trace(ex.Message);
                }

                Tracer.Trace("<<<");
            }
            else
            {
                Tracer.Trace("device = null");
                Tracer.Trace("<<<");
            }
        }

        public static void UnregisterAutoReconnectTask(ulong address)
        {
            Utils.Tracer.Trace(string.Format("UnregisterAutoReconnectTask for address: {0}", address));

            string prefix = FormatTaskName(address);

            // Matches names that start with the hex address, so it also removes tasks whose names
            // extend that prefix.
            var tasks = BackgroundTaskRegistration.AllTasks
                .Where(task => task.Value.Name.StartsWith(prefix));
            foreach (var task in tasks)
            {
                // Passing true also cancels any instance of the task that is currently running.
                task.Value.Unregister(true);
                Tracer.Trace(string.Format("Unregistered task: {0}", task.Value.Name));
            }
        }

        static string FormatTaskName(ulong bluetoothAddress)
        {
            return string.Format("{0:x}", bluetoothAddress);
        }
    }
}
