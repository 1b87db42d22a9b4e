/*
 * Keeps one shared helper that finds the background task registration named by
 * WifiHelper.TaskName_SystemEvent_WiFiChange and re-raises that task's Completed event as its own
 * TaskCompleted event. The Instance getter creates the helper and subscribes on first access.
 * RegisterWifiTaskCompleted can be called again later to pick up a registration that did not exist
 * yet or has since been removed.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Networking.Connectivity;
using Common.Utils;

namespace Common.TreasureTag.QuietZone
{
    #region Wifi Task Launcher helper

    public class WiFiTaskCompletedHelper
    {
        private IBackgroundTaskRegistration _wifiTaskRegistration;
        private static WiFiTaskCompletedHelper _instance;

        public event EventHandler TaskCompleted;

        /// <summary>
        /// The first access creates the helper and tries to subscribe straight away; if no matching
        /// task is registered yet, _wifiTaskRegistration stays null until RegisterWifiTaskCompleted
        /// is called again.
        /// </summary>
        public static WiFiTaskCompletedHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WiFiTaskCompletedHelper();
                    _instance.RegisterWifiTaskCompleted();
                }
                return _instance;
            }
        }

        public void RegisterWifiTaskCompleted()
        {
            Tracer.Trace("", TRACE_ZONE.ALL);
            // Rescans only when nothing is held or the held TaskId is gone from AllTasks, so
            // repeated calls while the registration is live do nothing and add no second handler.
            if (_wifiTaskRegistration == null || !BackgroundTaskRegistration.AllTasks.ContainsKey(_wifiTaskRegistration.TaskId))
            {
                if (_wifiTaskRegistration != null)
                {
                    // Detaches from the stale registration before dropping it, so the handler is
                    // not left on a task that is no longer tracked.
                    _wifiTaskRegistration.Completed -= WifiTaskCompleted;
                    _wifiTaskRegistration = null;
                }
                // Matches by name only; the first registration with TaskName_SystemEvent_WiFiChange wins.
                foreach (var task in BackgroundTaskRegistration.AllTasks)
                {
                    if (task.Value.Name == WifiHelper.TaskName_SystemEvent_WiFiChange)
                    {
                        _wifiTaskRegistration = task.Value;
                        _wifiTaskRegistration.Completed += WifiTaskCompleted;
                        Tracer.Trace("Registered", TRACE_ZONE.ALL);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards with this helper as sender and null args, so subscribers learn only that the
        /// task finished, not how.
        /// </summary>
        public void WifiTaskCompleted(BackgroundTaskRegistration sender, BackgroundTaskCompletedEventArgs args)
        {
            Tracer.Trace("", TRACE_ZONE.ALL);
            if (TaskCompleted != null)
            {
                Tracer.Trace("Send event", TRACE_ZONE.ALL);
                TaskCompleted(this, null);
            }
        }
    }
    #endregion

}
