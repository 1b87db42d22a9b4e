/*
 * Builds a ring action for each running tag whose Bluetooth id is Wi-Fi capable and asks
 * TreasureTagService to carry out each one. The task passes itself into every call. The list is
 * cleared and the deferral completed at the end, so the next run starts from scratch.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Windows.ApplicationModel.Background;
using Common.Accessory;
using Common.Accessory.TreasureTag;
using Common.Devices;
using TreasureTag.ServiceWrapper;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class WiFiBackgroundTask : IBackgroundTask
    {
        /// <summary>
        /// The list is null between runs; Run fills it only when it is null and clears it again
        /// before finishing.
        /// </summary>
        List<RingTagAction> _tagActions;
        BackgroundTaskDeferral _deferral;

        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _deferral = taskInstance.GetDeferral();

            if (_tagActions == null)
            {
                var service = new TreasureTagService();
                _tagActions = new List<RingTagAction>();

                // The using block disposes the client right after the running tag list has been
                // read.
                using (var client = new TreasureTagServiceClient())
                {
                    var runningTags = client.GetRunningTagInstances();
                    // Keeps only the tags whose DeviceId, built from the tag's Bluetooth id,
                    // reports WifiCapable.
                    foreach (var tag in runningTags.Where(rt => new DeviceId(rt.BluetoothId).WifiCapable))
                    {
                        _tagActions.Add(new RingTagAction(tag));
                        Log("Created ring tag action");
                    }
                }

                foreach (var action in _tagActions)
                {
                    Log("Taking ring action");

                    // A true return value means the action failed.
                    var isError = service.TakeRingTagAction(action.RingTagWindowsPhone, action.AccessoryId, this);
                    if (isError)
                    {
                        Log("Failed to take ring action");

                        _deferral.Complete();
                    }
                }
            }

            // Resetting the list lets the next run query the running tags again instead of reusing
            // this run's actions.
            _tagActions = null;
            Log("Background task complete");
            _deferral.Complete();
        }
    }
}
