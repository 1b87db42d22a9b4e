using System;
using Windows.ApplicationModel.Background;
using Common;
using System.Diagnostics;
using Windows.Foundation;

namespace DeviceHub.Tasks.Munchkin
{
    /// <summary>
    /// Holds its deferral and never completes it, so the task runs until the system ends it.
    /// </summary>
    public sealed class MunchkinTask : IBackgroundTask
    {
        private BackgroundTaskDeferral backgroundTask;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            backgroundTask = taskInstance.GetDeferral();

            // If RFID reading is enabled, start polling in the background in case we aren't already scanning
            try
            {
                // Check to see if we are already scanning (e.g. if foreground app is active)
                if (!Munchkin.IsScanningForTags())
                {
                    Munchkin.ResetScanningState();
                    // Runs on the task thread, so Run does not return while tags are being
                    // scanned.
                    Munchkin.ScanTags();     // Never returns
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output; the deferral is still not completed.
                Debug.WriteLine("MunchkinTask Exception: " + ex.ToString());
            }
        }
    }
}
