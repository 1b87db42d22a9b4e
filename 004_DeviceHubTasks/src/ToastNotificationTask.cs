/*
 * Shows the notifications that the notification service has queued as toasts, or a fixed
 * placeholder toast when the queue is empty. Run takes a deferral and starts an async void method,
 * so Run returns at once while that method keeps the task alive. The method finishes by completing
 * the deferral in a finally block.
 */
using System;
using System.Runtime.Serialization.Json;
using DeviceHub.Common.Notifications;
using DeviceHub.ServiceWrapper;
using DeviceHub.ServiceWrapper.Services;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Networking.PushNotifications;
using Windows.Storage;
using Windows.UI.Notifications;

namespace DeviceHub.Tasks
{
    public sealed class ToastNotificationTask : IBackgroundTask
    {
        BackgroundTaskDeferral _deferral;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _deferral = taskInstance.GetDeferral();

            // Because the method is async void, Run cannot wait on it; the deferral held in
            // _deferral is what stops Windows from ending the task early.
            TryCreateToastNotification();
        }

        private async void TryCreateToastNotification()
        {
            // The work runs only when Run has stored a deferral.
            if (_deferral != null)
            {
                try
                {
                    var client = new ServiceClient<INotificationService>(Service.Notification);
                    var notifs = ((INotificationService)client).GetQueuedNotifications();

                    foreach (var n in notifs)
                    {
                        var notif = new NotificationService().CreateToastNotification(n);
                        // Each queued toast expires five seconds after it is shown, and Windows
                        // then removes it from the notification list.
                        notif.ExpirationTime = DateTime.Now.AddSeconds(5);

                        ToastNotificationManager.CreateToastNotifier().Show(notif);
                    }

                    // The placeholder appears only when the queue is empty, so every run shows at
                    // least one toast.
                    if (notifs.Count == 0)
                    {
                        // A single-line ToastGeneric toast with an empty launch argument and the
                        // text "DeviceHub Plugin Runtime".
                        string toastXmlString =
                          "<toast launch=\"\">"
                          + "<visual>"
                          + "<binding template=\"ToastGeneric\">"
                          + $"<text hint-maxLines=\"1\">DeviceHub Plugin Runtime</text>"
                          + "</binding>"
                          + "</visual>"
                          + "</toast>";

                        var toastXml = new Windows.Data.Xml.Dom.XmlDocument();
                        toastXml.LoadXml(toastXmlString);
                        ToastNotification toast = new ToastNotification(toastXml);
                        // The placeholder expires sooner than queued toasts: after three seconds
                        // instead of five.
                        toast.ExpirationTime = DateTime.Now.AddSeconds(3);

                        ToastNotificationManager.CreateToastNotifier().Show(toast);
                    }

                    client.Dispose();
                }
                finally
                {
                    // The finally block completes the deferral even when the service call or a
                    // toast throws.
                    _deferral.Complete();
                }
            }
        }
    }
}
