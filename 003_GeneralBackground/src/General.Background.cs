/*
 * Registers and runs a Windows background task that a device manufacturer notification trigger
 * starts. Register hands RequestAccessAndRegister to Execute.OnUiThread, which requests background
 * access before registering TestTask under a fixed name. When the trigger fires, Run keeps the
 * task instance open with a deferral while OemTrigger.ForTask is called.
 */
using System;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Background;
using Common.Utils;

namespace General.Background
{
    public sealed class TestTask : IBackgroundTask
    {
        public async void Run([global::System.Runtime.InteropServices.InAttribute] IBackgroundTaskInstance taskInstance)
        {
            // Completing the deferral only after OemTrigger.ForTask has returned keeps the task
            // instance open for that call.
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();

            DateTime start_time = DateTime.Now;
            global::Common.Utils.OemTrigger.ForTask(taskInstance, typeof(TestTask));
            var d = (DateTime.Now - start_time);

            deferral.Complete();
        }

        public static void Register()
        {
            Execute.OnUiThread(RequestAccessAndRegister);
        }

        private static async void RequestAccessAndRegister()
        {
            await BackgroundExecutionManager.RequestAccessAsync();

            // The entry point string names this class, and the trigger is built with that same
            // string.
            RegisterBackgroundTask(
                "General.Background.TestTask",
                "DH4-TestTask", 
                new DeviceManufacturerNotificationTrigger("General.Background.TestTask", false),
                condition: null
            );
        }

        public static BackgroundTaskRegistration RegisterBackgroundTask(
            [global::System.Runtime.InteropServices.In] string taskEntryPoint,
            [global::System.Runtime.InteropServices.In] string taskName,
            [global::System.Runtime.InteropServices.In] IBackgroundTrigger trigger,
            [global::System.Runtime.InteropServices.In] IBackgroundCondition condition
        )
        {
            // The lookup by name makes repeat calls return the earlier registration instead of
            // adding a duplicate; its entry point and trigger are not compared.
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == taskName)
                {
                    return (BackgroundTaskRegistration)task.Value;
                }
            }

            var builder = new BackgroundTaskBuilder();
            builder.Name = taskName;
            builder.TaskEntryPoint = taskEntryPoint;
            builder.SetTrigger(trigger);

            // A null condition, as RequestAccessAndRegister passes, registers the task with no
            // condition.
            if (condition != null)
            {
                builder.AddCondition(condition);
            }

            var registration = builder.Register();
            return registration;
        }
    }
}
