/*
 * A background task whose Run is empty; with no deferral taken, Windows considers it finished as
 * soon as Run returns.
 */
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.AccessCache;
using Windows.Storage.Search;
using TonPounder.ServiceWrapper;
using Common.Media;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.WirelessCharger
{
    public sealed class InviteToChargeTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
        }
    }
}
