/*
 * A background task that records a tile marker in local settings and logs how long the run took.
 * Run starts a stopwatch, takes a deferral and then calls TileUpdateCompleted itself. That
 * callback writes the marker, completes the deferral and logs the elapsed time.
 */
using System;
using System.Diagnostics;
using Windows.ApplicationModel.Background;
using Windows.Storage;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.Tiles
{
    public sealed class TileTask : IBackgroundTask, ITileUpdateCallback
    {
        BackgroundTaskDeferral _deferral;
        Stopwatch _stopwatch;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _stopwatch = new Stopwatch();
            // Timing starts before the deferral is taken, so the logged time covers the whole run.
            _stopwatch.Restart();

            _deferral = taskInstance.GetDeferral();

            try
            {
                // This call has to come after GetDeferral, because TileUpdateCompleted completes
                // _deferral.
                TileUpdateCompleted();
            }
            catch(Exception ex)
            {
                Log(ex.ToString());
            }
        }

        public void TileUpdateCompleted()
        {            
            // Stores 0 under "TileTaskDeviceFixTag" in the app's local settings.
            ApplicationData.Current.LocalSettings.Values["TileTaskDeviceFixTag"] = 0;

            _deferral.Complete();
            _stopwatch.Stop();

            // The deferral is already complete at this point, so the task may be ending while this
            // line logs.
            Log("Tile update completed in {0}ms", _stopwatch.ElapsedMilliseconds);
        }
    }
}
