/*
 * Runs a software update check as a background task. It holds a deferral across the awaited
 * CheckForUpdates call and completes it in finally. Exceptions are traced and not rethrown, so a
 * failed check ends the task normally.
 */
using System;
using Common.SoftwareUpdate;
using Common.Utils;
using Windows.ApplicationModel.Background;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.Tasks
{
    public sealed class SoftwareUpdateTask : IBackgroundTask
    {
        #region IBackgroundTask implementation
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            Common.Utils.Tracer.Trace(">>>", TRACE_ZONE.GENERAL_INFO);
            var taskDeferral = taskInstance.GetDeferral();
            try
            {
                SoftwareUpdateManager sw = new SoftwareUpdateManager();
                // A null argument is passed to CheckForUpdates, and the call is awaited before the
                // deferral completes.
                await sw.CheckForUpdates(null);
            }
            catch (Exception ex)
            {
                Common.Utils.Tracer.Trace(ex.StackTrace, TRACE_ZONE.GENERAL_ERROR);
            }
            finally
            {
                
                Common.Utils.Tracer.Trace("<<<");
                taskDeferral.Complete();
            }

        }
        #endregion IBackgroundTask implementation
    }
}
