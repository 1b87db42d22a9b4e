/*
 * Waits one minute, then downloads and installs any Store updates for the app and its optional
 * packages. After that it makes sure that a second registration of this same class exists under a
 * name ending in "AfterUpdate", triggered on ServicingComplete. Run blocks on each step, so the
 * task stays alive without taking a deferral.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Management.Deployment;
using Windows.Networking.BackgroundTransfer;
using Windows.Services.Store;

namespace DeviceHub.Tasks
{
    public sealed class SoftwareUpdateTask : IBackgroundTask
    {
        /// <summary>
        /// 1000 * 60 = 60,000 ms, which is one minute.
        /// </summary>
        private const int BootDelayMs = 1000 * 60;

        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // Both waits block, because without a deferral the task ends as soon as Run returns,
            // which would cut the update short.
            Task.Delay(BootDelayMs).Wait();
            CheckForAppUpdates().Wait();

            // Setup our background task to run after a system service update
            string afterUpdateName = taskInstance.Task.Name.EndsWith("AfterUpdate", StringComparison.Ordinal)
                ? taskInstance.Task.Name
                : taskInstance.Task.Name + "AfterUpdate";
            // This early return stops a second identical registration from being added each time
            // the task runs.
            if (BackgroundTaskRegistration.AllTasks.Values.Any(t => t.Name == afterUpdateName))
            {
                return;
            }
            var builder = new BackgroundTaskBuilder
            {
                Name = afterUpdateName,
                TaskEntryPoint = typeof(SoftwareUpdateTask).FullName,
            };
            // A trigger with oneShot false keeps firing after every servicing event.
            var trigger = new SystemTrigger(SystemTriggerType.ServicingComplete, false);
            builder.SetTrigger(trigger);
            BackgroundTaskRegistration registration = builder.Register();
        }

        /// <summary>
        /// When the list is empty, nothing is downloaded; the result of an install is not
        /// inspected.
        /// </summary>
        private async Task CheckForAppUpdates()
        {
            StoreContext context = StoreContext.GetDefault();

            // Get the updates that are available.
            IReadOnlyList<StorePackageUpdate> updates = await context.GetAppAndOptionalStorePackageUpdatesAsync();

            // If any updates are available download them.
            if (updates.Count > 0)
            {
                // Start downloading necessary updates.
                StorePackageUpdateResult result = await context.DownloadAndInstallStorePackageUpdatesAsync(updates);
            }
        }
    }
}
