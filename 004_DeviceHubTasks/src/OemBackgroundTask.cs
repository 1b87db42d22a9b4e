/*
 * Registers each background task class in this package with Windows under its full type name,
 * first removing any registration that already has that name. Register builds a throwaway
 * OemBackgroundTask only to reach the instance method RegisterBackgroundTask, calls it once per
 * task type, and returns an action that is already complete because all the work has been done
 * synchronously. The one-argument overload ties a task to the ServicingComplete system trigger, so
 * it runs each time the app package is serviced. The two-argument overload uses an
 * ApplicationTrigger instead. UnregisterBackgroundTask performs only the removal step, and the
 * class's own Run does nothing.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using DeviceHub.Tasks.Tiles;
using DeviceHub.Tasks.TreasureTag;
using DeviceHub.Tasks.WirelessCharger;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using Windows.Management.Deployment;

namespace DeviceHub.Tasks
{
    public sealed class OemBackgroundTask : IBackgroundTask
    {
        public static IAsyncAction Register()
        {
            // The instance carries no state; it exists only because RegisterBackgroundTask is not
            // static.
            var backgroundTask = new OemBackgroundTask();
            backgroundTask.RegisterBackgroundTask(new BootBackgroundTask());
            backgroundTask.RegisterBackgroundTask(new PreInstallTask());
            backgroundTask.RegisterBackgroundTask(new UpdateTask());
            backgroundTask.RegisterBackgroundTask(new SoftwareUpdateTask());
            backgroundTask.RegisterBackgroundTask(new ToastNotificationTask());

            backgroundTask.RegisterBackgroundTask(new TileTask());

            // TreasureTag
            backgroundTask.RegisterBackgroundTask(new BtConnectionBackgroundTask());

            // WirelessCharger
            backgroundTask.RegisterBackgroundTask(new AutoReconnectTask());
            backgroundTask.RegisterBackgroundTask(new InviteToChargeTask());
            backgroundTask.RegisterBackgroundTask(new AppNotificationTask());
            backgroundTask.RegisterBackgroundTask(new NightModeTask());

            // Munchkin
            backgroundTask.RegisterBackgroundTask(new Munchkin.MunchkinTask());

            // Returning IAsyncAction keeps the public signature in Windows Runtime types, and
            // callers that await it continue at once.
            return Task.FromResult(0).AsAsyncAction();
        }

        public void Run(IBackgroundTaskInstance taskInstance)
        {
        }

        /// <summary>
        /// The Overload attribute gives this overload its own Windows Runtime name, so callers from
        /// other languages can tell the two overloads apart.
        /// </summary>
        [Overload("RegisterBackgroundTask1")]
        public void RegisterBackgroundTask(IBackgroundTask backgroundTask)
        {
            // The full type name serves as both the registration name and the entry point, and
            // this is what later lookups match on.
            var taskEntryPoint = backgroundTask.GetType().FullName;
            // Windows allows several registrations with the same name, so each match is removed
            // before registering again; cancelTask true also stops a running instance.
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == taskEntryPoint)
                {
                    task.Value.Unregister(cancelTask: true);
                }
            }

            // TaskEntryPoint must be the activatable class name for Windows to create the task;
            // Name is what the removal loops compare against.
            var builder = new BackgroundTaskBuilder
            {
                Name = taskEntryPoint,
                TaskEntryPoint = taskEntryPoint
            };

            // With oneShot false the trigger stays registered and fires after every servicing
            // event, not just the first.
            var trigger = new SystemTrigger(SystemTriggerType.ServicingComplete, oneShot: false);
            builder.SetTrigger(trigger);

            BackgroundTaskRegistration registration = builder.Register();
        }

        [DefaultOverload]
        [Overload("RegisterBackgroundTask2")]
        public void RegisterBackgroundTask(IBackgroundTask backgroundTask, string eventName)
        {
            var taskEntryPoint = backgroundTask.GetType().FullName;
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == taskEntryPoint)
                {
                    task.Value.Unregister(cancelTask: true);
                }
            }

            var builder = new BackgroundTaskBuilder
            {
                Name = taskEntryPoint,
                TaskEntryPoint = taskEntryPoint
            };

            // An ApplicationTrigger fires only when the app itself requests it, never on a system
            // event.
            var trigger = new ApplicationTrigger();
            builder.SetTrigger(trigger);

            BackgroundTaskRegistration registration = builder.Register();
        }

        /// <summary>
        /// Because this matches by full type name, it removes registrations made by either
        /// overload; if nothing matches, it does nothing.
        /// </summary>
        public void UnregisterBackgroundTask(IBackgroundTask backgroundTask)
        {
            var taskEntryPoint = backgroundTask.GetType().FullName;
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == taskEntryPoint)
                {
                    task.Value.Unregister(cancelTask: true);
                }
            }
        }
    }
}
