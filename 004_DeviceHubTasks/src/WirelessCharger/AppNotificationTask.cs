/*
 * A background task whose Run is empty; it takes no deferral, so it finishes as soon as Run
 * returns.
 */
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace DeviceHub.Tasks.WirelessCharger
{
    public sealed class AppNotificationTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
        }
    }
}
