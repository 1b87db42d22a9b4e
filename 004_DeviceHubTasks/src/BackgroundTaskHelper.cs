using System;
using DeviceHub.Tasks.WirelessCharger;
using Common.WirelessCharger;
using Windows.ApplicationModel.Background;
using Common.Utils;
using Windows.Foundation;

namespace DeviceHub.Tasks
{
    public sealed partial class BackgroundTaskHelper
    {
        /// <summary>
        /// Replaces any existing "AppUpdateTask" registration with a fresh one, so repeated calls
        /// leave a single registration.
        /// </summary>
        public static async void RegisterSoftwareUpdateTask()
        {
            // The access request is awaited, so registration below runs only after
            // the user answers.
            var status = await BackgroundExecutionManager.RequestAccessAsync();

            const string appUpdateTaskName = "AppUpdateTask";

            // Unregister task before registering in case it was already registered
            foreach (var cur in BackgroundTaskRegistration.AllTasks)
                if (cur.Value.Name == appUpdateTaskName) cur.Value.Unregister(true);

            BackgroundTaskRegistrar.RegisterSoftwareUpdateTask();
        }

        public static IAsyncAction RegisterTasksOnLaunchOrUpdate()
        {
            return BackgroundTaskRegistrar.RegisterTasksOnLaunchOrUpdate();
        }
    }
}
