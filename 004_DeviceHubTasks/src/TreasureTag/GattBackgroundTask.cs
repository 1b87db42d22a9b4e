/*
 * A background task whose Run is empty; it takes no deferral, so Windows ends it as soon as Run
 * returns.
 */
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.UI.Xaml;
using Common.Accessory;
using Common.Accessory.MonoAccessory.Messages;
using Common.Devices;
using TreasureTag.ServiceWrapper;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class GattBackgroundTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
        }
    }
}
