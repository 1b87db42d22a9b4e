/*
 * Dispatches OEM manufacturer-notification triggers to background tasks registered in local
 * settings. The Register methods store one settings value per task type and event name. Run reads
 * the trigger details repeatedly, and for each registered entry whose event matches, or is "all",
 * it creates the task by type name and runs it with the same task instance. The static Register
 * method hooks this class to the system trigger.
 */
using System;
using System.Linq;
using Common.Utils;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Storage;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.Tasks
{
    public sealed class OemBackgroundTask : IBackgroundTask, IOemBackgroundTaskClass
    {
        /// <summary>
        /// Name of the settings container that holds registrations; each value key has the form
        /// "&lt;assembly-qualified type name&gt;__&lt;event name&gt;" with the value true.
        /// </summary>
        private const string RootKey = "OemTasks";

        private ApplicationDataContainer _root;

        public OemBackgroundTask()
        {
            var settings = ApplicationData.Current.LocalSettings;
            // The Always disposition opens the container if it exists and creates it otherwise, so
            // the registration methods can use _root straight away.
            _root = settings.CreateContainer(RootKey, ApplicationDataCreateDisposition.Always);
        }

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Common.Utils.Tracer.Trace(">>>", TRACE_ZONE.GENERAL_INFO);
            // The deferral keeps the background task alive until the finally block completes it,
            // and that happens even when an exception is rethrown.
            var deferral = taskInstance.GetDeferral();
            try
            {
                OemTrigger oemTrigger;
                // The trigger is read again on every pass, so details that arrive while tasks are
                // running are also dispatched; the loop ends when there is no trigger or its
                // details are empty, and Reset is called after each pass.
                while ((oemTrigger = OemTrigger.ForTask(taskInstance, typeof(OemBackgroundTask))) != null && (oemTrigger.TriggerDetails != null && oemTrigger.TriggerDetails.Any()))
                {
                    Common.Utils.Tracer.Trace(String.Format("Got parameters:{0}", oemTrigger.TriggerDetails));
                    if (oemTrigger.TriggerDetails != null && oemTrigger.TriggerDetails.Count > 0)
                    {
                        // The indexer throws if "eventname" is missing; the outer catch traces the
                        // stack and rethrows.
                        var triggeredEvent = oemTrigger.TriggerDetails["eventname"];
                        foreach (var key in _root.Values.Keys)
                        {
                            // A key such as "Ns.Task, Asm__btdeviceevent" splits into exactly two
                            // parts; any other count makes the whole key the type name, with no
                            // event filter, so that task runs for every event.
                            var values = key.Split(new[] { "__" }, StringSplitOptions.RemoveEmptyEntries);

                            var taskTypeName = string.Empty;

                            if (values != null && values.Length == 2)
                            {
                                taskTypeName = values[0];
                                var eventKey = values[1];

                                // Entries registered under "all" run for every event, while other
                                // entries are skipped unless their name equals the triggered
                                // event.
                                if (triggeredEvent != eventKey && eventKey != "all")
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                taskTypeName = key;
                            }

                            // The assembly-qualified name lets Type.GetType load a type from
                            // another assembly; an unknown name or a type that cannot be created
                            // throws inside the inner try.
                            var taskTye = Type.GetType(taskTypeName);
                            try
                            {
                                var task = Activator.CreateInstance(taskTye) as IBackgroundTask;
                                if (task != null)
                                {
                                    // Each task gets the same task instance and reads its own
                                    // details through OemTrigger.ForTask with its own type.
                                    task.Run(taskInstance);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing entry is traced and skipped, so the remaining
                                // registrations still run.
                                string err = "Failed to create OEm background task instance for task name: " + taskTypeName + " " + ex;
                                Common.Utils.Tracer.Trace(err, TRACE_ZONE.GENERAL_ERROR);
                            }
                        }
                    }
                    OemTrigger.Reset();
                }
            }
            catch (Exception ex)
            {
                Common.Utils.Tracer.Trace(ex.StackTrace, TRACE_ZONE.GENERAL_ERROR);
                throw;
            }
            finally
            {
                Common.Utils.Tracer.Trace("<<<");
                deferral.Complete();
            }
        }

        public void RegisterBackgroundTask(IBackgroundTask backgroundTask)
        {
            // Without an event name the task is registered under "all" and runs on every trigger.
            RegisterBackgroundTask(backgroundTask, "all");
        }


        [Windows.Foundation.Metadata.DefaultOverloadAttribute()]
        public void RegisterBackgroundTask(IBackgroundTask backgroundTask, string eventName)
        {
            var fullyQualifiedName = backgroundTask.GetType().AssemblyQualifiedName;

            // An existing key means this type is already registered for this event, so duplicates
            // are ignored; one type can still hold a separate entry for each event.
            if (_root.Values.ContainsKey(fullyQualifiedName + "__" + eventName))
            {
                return;
            }

            _root.Values.Add(fullyQualifiedName + "__" + eventName, true);
        }

        public void RegisterBackgroundTask(IBackgroundTask backgroundTask, System.Collections.Generic.IList<string> eventNames)
        {
            // Each name is registered on its own, so names that already exist are skipped
            // individually.
            foreach (var eventName in eventNames)
            {
                RegisterBackgroundTask(backgroundTask, eventName);
            }
        }

        public void UnregisterBackgroundTask(IBackgroundTask backgroundTask)
        {
            string fullyQualifiedName = backgroundTask.GetType().AssemblyQualifiedName;

            // Removes every key that starts with the type name, so a task registered for
            // several events loses all of its entries.
            if (_root.Values.Any(i => i.Key.StartsWith(fullyQualifiedName)))
            {
                var tasks = _root.Values.Where(i => i.Key.StartsWith(fullyQualifiedName)).ToList();
                foreach (var task in tasks)
                {
                    _root.Values.Remove(task.Key);
                }
            }
        }

        public static IAsyncAction Register()
        {
            // The task is registered for a DeviceManufacturerNotificationTrigger under the name
            // "DH4.1-OemTask", and the returned Task is converted to an IAsyncAction for WinRT
            // callers.
            return Helper.RegisterBackgroundTask(
                "DeviceHub.Tasks.OemBackgroundTask",
                "DH4.1-OemTask",
                new DeviceManufacturerNotificationTrigger(
                "DeviceHub.Tasks.OemBackgroundTask",
                false), null).AsAsyncAction();
        }
    }
}
