/*
 * Registers the app's background tasks when it launches or is updated, and separately registers a
 * daily software update task. RegisterTasksOnLaunchOrUpdate wraps RegisterDeviceTasks in an
 * IAsyncAction. RegisterDeviceTasks first awaits OemBackgroundTask.Register, then uses one
 * OemBackgroundTask instance to register tile, charger, Bluetooth, battery, notification and USB
 * dock tasks, plus the auto-reconnect tasks. For installs that are neither first-time nor without
 * paired devices, it then runs the TreasureTag post-update step, reads the service configuration
 * and scans the device folder for paired devices. RegisterSoftwareUpdateTask stands apart and does
 * nothing if a task with its name already exists.
 */
namespace DeviceHub.Tasks
{
    using Common;
    using Common.Models;
    using Common.TreasureTag;
    using Common.Utils;
    using Common.WirelessCharger;
    using DeviceHub.ServiceUpdater;
    using DeviceHub.ServiceWrapper;
    using global::DeviceHub.Tasks.Tiles;
    using global::DeviceHub.Tasks.WirelessCharger;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Windows.ApplicationModel.Background;
    using Windows.Foundation;

    public sealed class BackgroundTaskRegistrar
    {
        /// <summary>
        /// Task.WhenAll over the one-element array completes when RegisterDeviceTasks completes and
        /// faults if it faults, so the returned IAsyncAction reports that single task's outcome.
        /// </summary>
        public static IAsyncAction RegisterTasksOnLaunchOrUpdate()
        {
            Task[] tasks = new Task[]{
                RegisterDeviceTasks()
            };
            return Task.WhenAll(tasks).AsAsyncAction();
        }

        private static async Task RegisterDeviceTasks()
        {
            // This call is awaited before the task manager is created, so every registration below
            // starts only after it finishes.
            await OemBackgroundTask.Register();

            // 1. Register Tiles tasks.
            var taskManager = new OemBackgroundTask();
            taskManager.RegisterBackgroundTask( new Tiles.TileUpdateTask() );

            // 2. Register WirelessCharger tasks.
            taskManager.UnregisterBackgroundTask( new global::DeviceHub.Tasks.WirelessCharger.NightModeTask2() );

            // The same task type is unregistered just above and then registered again under
            // "nightmode", so each run replaces any existing registration instead of keeping one
            // from an earlier install.
            taskManager.RegisterBackgroundTask( new global::DeviceHub.Tasks.WirelessCharger.NightModeTask2(), "nightmode" );

            var bluetoothEventTask = new ToastNotificationTask2();
            taskManager.RegisterBackgroundTask( bluetoothEventTask, "btdeviceevent" );

            var batteryEventTask = new global::DeviceHub.Tasks.WirelessCharger.InviteToChargeTask2();
            taskManager.RegisterBackgroundTask( batteryEventTask, "batteryevent" );

            // notifications
            var appNotifyTask = new global::DeviceHub.Tasks.WirelessCharger.AppNotificationTask2();
            taskManager.RegisterBackgroundTask( appNotifyTask, "appnotify" );

            // usb event
            taskManager.RegisterBackgroundTask( new global::DeviceHub.Tasks.Munchkin.MunchkinTask2(), "usbdocktoastevent" );

            // register AutoReconnect tasks
            global::Common.WirelessCharger.BackgroundTaskHelper.RegisterAutoReconnectTasks();

            // 3. TreasureTag clean up.
            InstallationStatus installationStatus = Helper.GetInstallationStatus();
            // Both checked statuses skip the cleanup and the device scan entirely; every other
            // status takes the else branch.
            if( installationStatus == InstallationStatus.FirstTimeInstall || installationStatus == InstallationStatus.NoPairedDevicesFound )
            {
                // do nothing
            }
            else
            {
                // treasure tag backup mapping clean up
                TreasureTagUpdateHelper.ExecutePostUpdate();

                DeviceHubConfig config = new DeviceHubConfig();

                string configurationData = config.GetDeviceHubConfig();
                // If the configuration string is null, empty or whitespace, the code only traces
                // the failure, and no parsing or scan happens.
                if( !string.IsNullOrWhiteSpace( configurationData ) )
                {
                    ServiceConfiguration configuration = ServiceConfiguration.Parse( configurationData );
                    // A null result is traced as a failed lookup, while an empty list is traced as
                    // having no paired devices.
                    IList<Device> deviceList = DeviceParser.Scan( configuration.DeviceFolder, null );

                    if( deviceList != null )
                    {
                        if( deviceList.Count > 0 )
                        {
                            bool isTTPaired = false;
                            foreach( var device in deviceList )
                            {
                                if( device.AccessoryId == AccessoryId.TreasureTag )
                                {
                                    if( isTTPaired == false )
                                    {
                                        isTTPaired = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Tracer.Trace( "No paired devices." );
                        }
                    }
                    else
                    {
                        Tracer.Trace( "Failed to get paired device list." );
                    }
                }
                else
                {
                    Tracer.Trace( "Failed to get service configuration data." );
                }
            }
        }

        public static void RegisterSoftwareUpdateTask()
        {
            // Registrations are matched by this name, so repeated calls leave at most one task
            // registered under it.
            string taskName = "SoftwareUpdateTask";

            // Check if the task already registered
            if( BackgroundTaskRegistration.AllTasks.Any( i => i.Value.Name == taskName ) )
            {
                return;
            }

            var builder = new BackgroundTaskBuilder();
            builder.Name = taskName;
            builder.TaskEntryPoint = "DeviceHub.Tasks.SoftwareUpdateTask";
            // The freshness interval is 1 * 24 * 60 = 1440 minutes, and passing false for oneShot
            // makes the trigger repeat instead of firing once.
            builder.SetTrigger( new MaintenanceTrigger( 1 * 24 * 60, false ) ); // every 1 day
            // Both conditions must hold when the trigger fires, so the task runs only when the
            // user is away and internet access is available.
            builder.AddCondition( new SystemCondition( SystemConditionType.UserNotPresent ) );
            builder.AddCondition( new SystemCondition( SystemConditionType.InternetAvailable ) );
            builder.Register();
        }
    }
}
