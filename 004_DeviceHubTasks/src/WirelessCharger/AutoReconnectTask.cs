/*
 * Tries to reconnect to a cached AllJoyn device through DeviceScannerService. Run creates the
 * service, takes a deferral and starts the connection attempt. The deferral is completed here only
 * when the attempt reports an error.
 */
using System.Diagnostics;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Common;
using Common.Accessory;
using Common.Accessory.AllJoyn;
using Common.Accessory.MonoAccessory.Messages;
using Common.Accessory.WirelessCharger;
using Common.Accessory.WirelessCharger.Messages;
using Common.Devices;
using Common.Preferences;
using WirelessCharger.ServiceWrapper;
using static DeviceHub.Tasks.Common.Logging.ServiceLogger;

namespace DeviceHub.Tasks.WirelessCharger
{
    public sealed class AutoReconnectTask : IBackgroundTask
    {
        BackgroundTaskDeferral _deferral;
        /// <summary>
        /// The service is held in a field, so it stays referenced by the task after Run returns.
        /// </summary>
        private DeviceScannerService _service;

        [DebuggerStepThrough]
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            _service = new DeviceScannerService();
            if (_service != null)
            {
                _deferral = taskInstance.GetDeferral();

                Log("Attempting to connecting to any cached AllJoyn device");
                // A true return value means the connection attempt failed.
                var isError = _service.ConnectToCachedAllJoynDevice();
                // On success this method leaves the deferral open, so the task keeps running after
                // Run returns.
                if (isError)
                {
                    _deferral.Complete();
                }
            }
        }
    }
}
