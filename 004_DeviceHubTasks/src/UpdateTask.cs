/*
 * Starts a stopwatch, takes a deferral and completes it at once, so Run does no other work.
 * TileUpdateCompleted completes the deferral if one exists and stops the stopwatch.
 */
using System.Diagnostics;
using DeviceHub.Tasks.Tiles;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Management.Deployment;
using Windows.Networking.BackgroundTransfer;
using Windows.Services.Store;
using Windows.UI.Notifications;

namespace DeviceHub.Tasks
{
    public sealed class UpdateTask : IBackgroundTask, ITileUpdateCallback
    {
        System.Diagnostics.Stopwatch _stopwatch;

        private BackgroundTaskDeferral _backgroundTask;

        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _stopwatch = new Stopwatch();
            _stopwatch.Restart();
            _backgroundTask = taskInstance.GetDeferral();

            // Completing right after taking the deferral makes the task end as soon as Run
            // returns.
            _backgroundTask.Complete();
        }

        public void TileUpdateCompleted()
        {
            // The null check skips completion when no deferral has been taken.
            if (_backgroundTask != null)
            {
                _backgroundTask.Complete();
            }

            _stopwatch.Stop();
        }
    }
}
