/*
 * Runs after install or update. It clears the stored preinstall status, updates the service if
 * needed, and re-registers the background tasks. It then extracts the USB dock version data and
 * stores the updater's final status. The whole run is bracketed by telemetry start and stop
 * events, and the deferral is completed in every case.
 */
using System;
using Common.Utils;
using Windows.ApplicationModel.Background;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.Tasks
{
    public sealed class PreInstallTask : IBackgroundTask
    {
        #region IBackgroundTask implementation
        private BackgroundTaskDeferral _deferral;
        private DeviceHub.ServiceUpdater.BackgroundUpdate _updater;

        /// <summary>
        /// This is async void, so the deferral is what keeps the background task alive across the
        /// awaits below.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            string eventName = TelemetryEventNames.BackgroundTaskPreInstall;
            Common.Utils.Tracer.Trace(">>>", TRACE_ZONE.GENERAL_INFO);
            using (var telemetry = TelemetryClient.Current)
            {
                // Start measure
                telemetry.WriteStart(eventName);

                _deferral = taskInstance.GetDeferral();
                try
                {
                    _updater = new DeviceHub.ServiceUpdater.BackgroundUpdate();

                    // Removing status on update
                    var configManager = new DeviceHubConfig();
                    // A value of -1 stays stored if any later step throws, because the final
                    // status is written only after all the awaits succeed.
                    configManager.SetPreinstallTaskStatus(-1);

                    // A true result means an update was needed; it is logged as info and also sent
                    // with the stop event.
                    var updateIfRequired = await _updater.UpdateIfNeeded();
                    var updateStatus = updateIfRequired;

                    if (updateStatus)
                    {
                        // Init is needed
                        telemetry.WriteInfo(TelemetryEventNames.BackgroundTaskPreInstallUpdateNeeded);
                    }

                    // The tasks are registered again after the update check, so registrations
                    // match the updated service.
                    await BackgroundTaskRegistrar.RegisterTasksOnLaunchOrUpdate();


                    // Pre-populate usb dock info
                    var helper = new UsbDockFirmwareHelper();
                    await helper.ExtractVersionsData();


                    var serviceManager = new DeviceHubConfig();
                    var taskStatus = (int)_updater.Status;
                    serviceManager.SetPreinstallTaskStatus(taskStatus);
                    Common.Utils.Tracer.Trace("<<<");

                    // Stop measure
                    telemetry.WriteStop(eventName, new TelemetryPair<bool, string>(updateStatus, _updater.Status.ToString()));
                }
                catch (Exception ex)
                {
                    Common.Utils.Tracer.Trace(ex.ToString(), TRACE_ZONE.GENERAL_ERROR);
                }
                finally
                {
                    // The deferral is completed whether the steps above succeed or throw.
                    _deferral.Complete();
                }
            }

        }

        #endregion IBackgroundTask implementation
    }
}
