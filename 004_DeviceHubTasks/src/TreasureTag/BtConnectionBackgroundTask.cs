/*
 * Asks TreasureTagService to refresh the tag tiles and logs before and after. A deferral is held
 * across the call and completed once the call returns.
 */
using System.Diagnostics;
using Windows.ApplicationModel.Background;
using Common.Devices;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class BtConnectionBackgroundTask : IBackgroundTask
    {
        BackgroundTaskDeferral _deferral;

        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _deferral = taskInstance.GetDeferral();

            Log("Attempting to update Tag tiles");

            var service = new TreasureTagService();
            // This call runs synchronously, so the deferral below completes only after it returns.
            service.UpdateTagTiles();

            Log("Update Tag tiles completed");

            _deferral.Complete();
        }
    }
}
