/*
 * A background task whose Run is empty; because it takes no deferral, Windows ends it as soon as
 * Run returns.
 */
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Common.Media;
using Windows.Storage.AccessCache;
using TonPounder.ServiceWrapper;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.WirelessCharger
{
    public sealed class NightModeTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
        }
    }
}
