/*
 * Registers and removes Windows background tasks tied to one Bluetooth LE device. Every task is
 * named after the device address in lowercase hex, so it can be found again by name.
 * RegisterBluetoothTasks asks the OS for background access. Only when real-time connectivity is
 * allowed does it register one GATT notification task per collected characteristic and then one
 * connection-change task. Each registration first scans BackgroundTaskRegistration.AllTasks and
 * skips a name already present, so repeated calls add no duplicates. RemoveBluetoothTasks drops
 * every task carrying the address prefix, while RemoveBtConnectionTask drops only the connection
 * task.
 */
namespace Common.TreasureTag
{
    using System;
    using System.Collections.Generic;
    using Windows.ApplicationModel.Background;
    using Windows.Devices.Bluetooth;
    using Windows.Devices.Bluetooth.GenericAttributeProfile;
    using Common.Utils;

    public static  class BackgroundTaskHelper
    {
        /// <summary>
        /// Source path passed to every Tracer.Trace call in this class, alongside the zone and the
        /// method name.
        /// </summary>
        private const string tracePath = @"c:\CI\M\28907\bld01\devicehub\devicehub\Solution\Common\TreasureTag\BackgroundTaskHelper.cs";

        /// <summary>
        /// The registration itself runs inside the async lambda handed to Execute.OnUiThread, so
        /// this method can return before access is requested or any task is registered.
        /// </summary>
        public static void RegisterBluetoothTasks(BluetoothLEDevice leDevice, AccessoryId accessoryId)
        {
            Tracer.Trace(string.Format("entry. addr:{0}", leDevice.BluetoothAddress),
                                       TRACE_ZONE.ALL,
                                       tracePath,
                                       "RegisterBluetoothTasks");

            Execute.OnUiThread(async () =>
            {
                const string format = "{0:x}";
                // The address is rendered as lowercase hex without padding, e.g. 0x1A2B3C4D5E6F
                // becomes "1a2b3c4d5e6f". Every GATT task name starts with this prefix, and
                // RemoveBluetoothTasks relies on that.
                var prefix = string.Format(format, leDevice.BluetoothAddress);
                // Stays Unspecified when RequestAccessAsync throws, which makes the check below
                // return without registering anything.
                var accessStatus = BackgroundAccessStatus.Unspecified;

                try
                {
                    // OS requires requestAccess 
                    accessStatus = await BackgroundExecutionManager.RequestAccessAsync();

                    Tracer.Trace(string.Format("Background access status:{0}", accessStatus),
                                                TRACE_ZONE.ALL,
                                                tracePath,
                                                "RegisterBluetoothTasks");
                }
                catch(Exception e)
                {
                    Tracer.Trace(string.Format("Failed to request background task access. Ex:{0}", e),
                                                 TRACE_ZONE.ALL,
                                                 tracePath,
                                                 "RegisterBluetoothTasks");
                }

                // Only the AllowedMayUseActiveRealTimeConnectivity grant lets registration
                // continue. Every other status, including a denial or a failed request, leaves the
                // device with no new tasks.
                if (accessStatus != BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity)
                {
                    return;
                }

                // Register tasks for gatt characteristics.
                RegisterGattTasks(prefix, leDevice, accessoryId);

                // Register bluetooth connection task.  
                RegisterConnectionTask(leDevice);
            });
        }

        /// <summary>
        /// Unregisters every background task whose name begins with the hex form of address, which
        /// covers both the GATT tasks and the "connection" task made for that device. Passing true
        /// to Unregister also cancels running instances.
        /// </summary>
        public static void RemoveBluetoothTasks(ulong address)
        {
            Tracer.Trace(string.Format("entry. Addr:{0}", address),
                                      TRACE_ZONE.ALL,
                                      tracePath,
                                      "RemoveBluetoothTasks");

            const string format = "{0:x}";
            var prefix = string.Format(format, address);

            var tasks = BackgroundTaskRegistration.AllTasks;

            foreach (var task in tasks)
            {
                // The prefix match catches both "<hex>connection" names and "<hex>{uuid}" names.
                if (task.Value.Name.StartsWith(prefix))
                {
                    task.Value.Unregister(true);

                    Tracer.Trace(string.Format("Unregistered task: {0}", task.Value.Name),
                                                TRACE_ZONE.ALL,
                                                tracePath,
                                                "RemoveBluetoothTasks");
                }
            }
        }

        /// <summary>
        /// Removes only the connection-change task, matched by exact name (hex address followed by
        /// "connection"). It stops after the first match because registration keeps at most one
        /// task of that name.
        /// </summary>
        public static void RemoveBtConnectionTask(ulong address)
        {
            Tracer.Trace(string.Format("entry. Addr:{0}", address),
                                       TRACE_ZONE.ALL,
                                       tracePath,
                                       "RemoveBtConnectionTask");

            const string format = "{0:x}connection";
            var taskName = string.Format(format, address);

            var tasks = BackgroundTaskRegistration.AllTasks;

            foreach (var task in tasks)
            {
                if (task.Value.Name.Equals(taskName))
                {
                    Tracer.Trace(string.Format("Unregistered connection task: {0}", task.Value.Name),
                                                TRACE_ZONE.ALL,
                                                tracePath,
                                                "RemoveBtConnectionTask");

                    task.Value.Unregister(true);
                    return;
                }
            }
        }

        /// <summary>
        /// Registers the connection-change task unless one of the same name exists. Because this
        /// method is async void, callers do not await it, so every failure is caught and traced
        /// here rather than reaching RegisterBluetoothTasks.
        /// </summary>
        static async void RegisterConnectionTask(BluetoothLEDevice leDevice)
        {
            const string format = "{0:x}connection";
            // Same naming rule as RemoveBtConnectionTask, e.g. address 0x1A2B3C4D5E6F gives
            // "1a2b3c4d5e6fconnection".
            var taskName = string.Format(format, leDevice.BluetoothAddress);

            try
            {
                // Support zero or exactly one connection task.
                var builder = new BackgroundTaskBuilder();
                builder.Name = taskName;
                // Names the class the system activates when the connection trigger fires.
                builder.TaskEntryPoint = "DeviceHub.Tasks.TreasureTag.BtConnectionBackgroundTask";

                var exist = false;

                var tasks = BackgroundTaskRegistration.AllTasks;

                // Scans all of the app's registered tasks, tracing each name, so that an address
                // gets at most one connection task.
                foreach (var task in tasks)
                {
                    Tracer.Trace(string.Format("Background task: {0}. Current: {1}. Address {2}",
                                               task.Value.Name,
                                               builder.Name,
                                               leDevice.BluetoothAddress),
                                 TRACE_ZONE.ALL,
                                 tracePath,
                                 "RegisterConnectionTask");

                    // An exact name match means this device already has its connection task, so
                    // the method returns without building a trigger.
                    if (task.Value.Name == builder.Name)
                    {
                        Tracer.Trace("Background task already registered",
                                      TRACE_ZONE.ALL,
                                      tracePath,
                                      "RegisterConnectionTask");

                        exist = true;
                        break;
                    }
                }

                if (exist)
                {
                    return;
                }

                Tracer.Trace("Background task not found. Register it.",
                             TRACE_ZONE.ALL,
                             tracePath,
                             "RegisterConnectionTask");

                // The trigger is built from the device id and fires when that device's connection
                // state changes.
                var connectionTrigger = await DeviceConnectionChangeTrigger.FromIdAsync(leDevice.DeviceId);

                // Enable keep alive connection
                if (connectionTrigger.CanMaintainConnection)
                {
                    // Asks the system to keep the connection alive. This is skipped when the
                    // trigger reports it cannot, and the task is then registered without it.
                    connectionTrigger.MaintainConnection = true;

                    Tracer.Trace(string.Format("Set up auto reconnection: {0}", builder.Name),
                                  TRACE_ZONE.ALL,
                                  tracePath,
                                  "RegisterConnectionTask");
                }

                builder.SetTrigger(connectionTrigger);

                // Reached only after the name check and the trigger setup. An exception from
                // either leaves no task registered and lands in the catch below.
                builder.Register();

                Tracer.Trace(string.Format("Registered connection task: {0}", builder.Name),
                                           TRACE_ZONE.ALL,
                                           tracePath,
                                           "RegisterConnectionTask");
            }
            catch (Exception e)
            {
                Tracer.Trace(string.Format("Failed to register connection trigger: Addr: {0}. Ex: {1}",
                                            leDevice.BluetoothAddress,
                                             e),
                             TRACE_ZONE.ALL,
                             tracePath,
                             "RegisterConnectionTask");
            }
        }

        /// <summary>
        /// Collects characteristics for the accessory type and registers one
        /// GattCharacteristicNotificationTrigger task for each, named prefix plus the
        /// characteristic UUID. Battery level is tried for every accessory, KeyPress only for
        /// TreasureTag and Valora, and MotionSensorAlert only for Valora.
        /// </summary>
        private static void RegisterGattTasks(string prefix, BluetoothLEDevice leDevice, AccessoryId accessoryId)
        {
            Tracer.Trace("entry.",
                         TRACE_ZONE.ALL,
                         tracePath,
                         "RegisterGattTasks");

            // Init settings to avoid racing condition when background task start. Background task also depends 
            // settings.
            var settings = SettingsFactory.ForDevice(leDevice.BluetoothAddress);

            // Register Battery and service changed characteristics for all DeviceHub orchestrator enabled devices.
            var characteristics = new List<GattCharacteristic>();

            // Each characteristic lookup has its own try block, so a device lacking one
            // characteristic still gets tasks for the others.
            try
            {
                new Gatt.Characteristic<int>(leDevice, GattServiceUuids.Battery,
                                                       GattCharacteristicUuids.BatteryLevel);

                var c = new Gatt.Characteristic<int>(leDevice, GattServiceUuids.Battery,
                                                               GattCharacteristicUuids.BatteryLevel).GattCharacteristic;

                // A null GattCharacteristic is left out of the list, so no task is attempted for
                // it.
                if (c != null)
                {
                    Tracer.Trace("Add battery char",
                                  TRACE_ZONE.ALL,
                                  tracePath,
                                  "RegisterGattTasks");

                    characteristics.Add(c);
                }
            }
            catch (Exception e)
            {
                var entry = "Failed to register battery task. Exception: " + e.ToString();

                Tracer.Trace(entry,
                             TRACE_ZONE.EXCEPTION,
                             tracePath,
                             "RegisterGattTasks");
            }

            // Example: a Valora passes both this check and the next, so up to three
            // characteristics are collected. A TreasureTag gets at most battery and KeyPress, and
            // any other id gets only battery.
            if (accessoryId == AccessoryId.TreasureTag || accessoryId == AccessoryId.Valora)
            {
                try
                {
                    var c = new Gatt.Characteristic<int>(leDevice, ExtendedGattServiceUuids.NokiaConfig,
                                                                  ExtendedGattCharacteristicUuids.KeyPress).GattCharacteristic;

                    if (c != null)
                    {
                        Tracer.Trace("Add keypress char",
                                      TRACE_ZONE.ALL,
                                      tracePath,
                                      "RegisterGattTasks");

                        characteristics.Add(c);
                    }
                }
                catch (Exception e)
                {
                    var entry = "Failed to register KeyPress. Exception: " + e.ToString();

                    Tracer.Trace(entry,
                                 TRACE_ZONE.EXCEPTION,
                                 tracePath,
                                 "RegisterGattTasks");
                }
            }

            if (accessoryId == AccessoryId.Valora)
            {
                try
                {
                    var c = new Gatt.Characteristic<int>(leDevice, ExtendedGattServiceUuids.NokiaConfig,
                                                                  ExtendedGattCharacteristicUuids.MotionSensorAlert).GattCharacteristic;

                    if (c != null)
                    {
                        Tracer.Trace("Add motion alert char",
                                      TRACE_ZONE.ALL,
                                      tracePath,
                                      "RegisterGattTasks");

                        characteristics.Add(c);
                    }
                }
                catch (Exception e)
                {
                    var entry = "Failed to register motion sensor. Exception: " + e.ToString();

                    Tracer.Trace(entry,
                                 TRACE_ZONE.EXCEPTION,
                                 tracePath,
                                 "RegisterGattTasks");
                }
            }

            // Registration runs per characteristic; a failure for one is traced and the loop moves
            // on to the next.
            foreach (var c in characteristics)
            {
                Tracer.Trace(string.Format("char uid: {0}", c.Uuid),
                            TRACE_ZONE.ALL,
                            tracePath,
                            "RegisterGattTasks");

                try
                {
                    // Support zero or exactly one of each GATT task.
                    var builder = new BackgroundTaskBuilder();
                    // The "B" format puts the UUID in braces, so names look like
                    // "1a2b3c4d5e6f{...}" and share the address prefix that RemoveBluetoothTasks
                    // matches on.
                    builder.Name = prefix + c.Uuid.ToString("B");
                    builder.TaskEntryPoint = "DeviceHub.Tasks.TreasureTag.GattBackgroundTask";

                    var exist = false;

                    var tasks = BackgroundTaskRegistration.AllTasks;

                    foreach (var task in tasks)
                    {
                        Tracer.Trace(string.Format("Background task: {0}. Current: {1}. Address {2:x}",
                                                   task.Value.Name,
                                                   builder.Name,
                                                   leDevice.BluetoothAddress),
                                     TRACE_ZONE.ALL,
                                     tracePath,
                                     "RegisterGattTasks");

                        // A name match means this characteristic's task exists from an earlier
                        // call. The continue below then skips to the next characteristic instead
                        // of registering a second one.
                        if (task.Value.Name == builder.Name)
                        {
                            Tracer.Trace("Background task already registered",
                                          TRACE_ZONE.ALL,
                                          tracePath,
                                          "RegisterGattTasks");

                            exist = true;
                            break;
                        }
                    }

                    if (exist)
                    {
                        continue;
                    }

                    Tracer.Trace("Background task not found. Register it.",
                                 TRACE_ZONE.ALL,
                                 tracePath,
                                 "RegisterGattTasks");

                    // The trigger fires the GATT task entry point when this characteristic sends a
                    // notification.
                    var trigger = new GattCharacteristicNotificationTrigger(c);

                    builder.SetTrigger(trigger);

                    builder.Register();
                }
                catch (Exception e)
                {
                    var entry = string.Format("Failed to register gatt trigger: Addr: {0} Char: {1:B} Ex: {2:x}",
                                               leDevice.BluetoothAddress,
                                               (c != null) ? c.Uuid : Guid.Empty,
                                               e);

                    Tracer.Trace(entry,
                                TRACE_ZONE.EXCEPTION,
                                tracePath,
                                "RegisterGattTasks");
                }
            }
        }
    }
}
