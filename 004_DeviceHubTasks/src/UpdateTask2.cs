/*
 * Does post-update work in the background. It records a task status of -1 and runs the updater. It
 * then removes the tag application, whose result decides which localized toast text is shown. Next
 * it extracts dock firmware data, re-registers the background tasks and updates the service
 * configuration, and records the updater's status. Last, it updates the legacy tiles and blocks
 * until the ITileUpdateCallback callback sets an event, because completing the deferral ends the
 * task at once. Telemetry start and stop events bracket the whole run, inside a using block.
 */
using Windows.ApplicationModel.Background;
using Common.Utils;
using DeviceHub.ServiceUpdater;
using DeviceHub.ServiceWrapper;
using DeviceHub.Tasks.Tiles;
using System;
using System.Diagnostics.Contracts;
using System.Threading;
using System.Threading.Tasks;
using Common.TreasureTag;

namespace DeviceHub.Tasks
{
    /// <summary>
    /// The main update task.
    /// </summary>
    public sealed class UpdateTask : IBackgroundTask, ITileUpdateCallback
    {
        /// <summary>
        /// The deferral is kept as a field so Run can complete it only after all awaited work and
        /// the tile wait have finished.
        /// </summary>
        BackgroundTaskDeferral _deferral;
        /// <summary>
        /// This updater is shared with CompleteUpdateAndRegisterTasks, which uses it to update the
        /// service configuration and read its Status.
        /// </summary>
        BackgroundUpdate _updater;

        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            using (TelemetryEventSource Telemetry = TelemetryClient.Current)
            {
                Telemetry.WriteStart(TelemetryEventNames.BackgroundTaskUpdate);

                Tracer.Trace(">>>");
                _updater = new BackgroundUpdate();

                var Config = new DeviceHubConfig();
                // The -1 stays recorded if the run ends before CompleteUpdateAndRegisterTasks
                // writes the updater's status.
                Config.SetAppUpdateTaskStatus(-1);

                // Store the deferral object.
                _deferral = taskInstance.GetDeferral();

                // Check if update has been completed. 
                var UpdateNeeded = await _updater.UpdateIfNeeded();

                if (UpdateNeeded)
                {
                    // Write info event if the update was needed.
                    Telemetry.WriteInfo(TelemetryEventNames.BackgroundTaskUpdateUpdateNeeded);
                }
                
                // The default toast text is replaced by the other localized text only when removal
                // returns true; a toast is shown in both cases.
                var TagAppRemoved = ApplicationUpdateUtility.RemoveTreasureTagApplication(Telemetry);
                var toastText = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewDHappToastText");
                if (TagAppRemoved)
                {
                    toastText = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewTTappToastText");
                }

                Common.Utils.Utils.ShowToast(toastText, false, string.Empty);
                await CompleteUpdateAndRegisterTasks();

                TileManager.UpdateLegacyTiles(this);

                // Wait for tile update completion - after tile update will
                // TileUpdateCompleted() method be invoked and _legacyTileUpdateCompletionEvent
                // will be set. This is needed because BackgroundTaskDeferral._deferral.Complete() 
                // kills background task immediately.
                _legacyTileUpdateCompletionEvent.WaitOne();

                Tracer.Trace("<<<");
                Telemetry.WriteStop(
                    TelemetryEventNames.BackgroundTaskUpdate, new { updateNeeded = UpdateNeeded, status = _updater.Status.ToString() });

                // Signal that our work is done.
                _deferral.Complete();
            }
        }

        /// <summary>
        /// The event starts unsignalled and only TileUpdateCompleted sets it. Because a
        /// ManualResetEvent stays signalled once set, a callback that arrives before WaitOne still
        /// lets Run continue.
        /// </summary>
        private ManualResetEvent _legacyTileUpdateCompletionEvent
            = new ManualResetEvent(false);

        /// <summary>
        /// This is reached through the this reference that Run passes to UpdateLegacyTiles, and it
        /// releases the WaitOne in Run.
        /// </summary>
        public void TileUpdateCompleted()
        {
            Tracer.Trace("Legacy secondary tile update completed 1/2");
            _legacyTileUpdateCompletionEvent.Set();
            Tracer.Trace("Legacy secondary tile update completed 2/2");
        }

        private async Task CompleteUpdateAndRegisterTasks()
        {
            Tracer.Trace(">>>");

            // Configuration for updated usb dock device
            var Firmware = new UsbDockFirmwareHelper();
            await Firmware.ExtractVersionsData();

            await BackgroundTaskRegistrar.RegisterTasksOnLaunchOrUpdate();

            bool ServiceUpdated;

            // The assignment inside the condition stores and tests the result in one step; only a
            // true result leads to the reboot check.
            if (ServiceUpdated = _updater.UpdateServiceConfig())
            {
                Tracer.Trace("Successfully updated service configuration.");

                if (_updater.IsRebootNeeded())
                {
                    Tracer.Trace("Phone reboot required after service update.");
                    _updater.ShowToast(
                        "!Device hub updated. Please restart phone to complete update.", true);
                }
                else
                {
                    Tracer.Trace("Service updated, no phone reboot required.");
                }
            }
            else
            {
                Tracer.Trace("Failed/no-need to update service configuration.");
            }

            var Config = new DeviceHubConfig();
            // The updater's Status is cast to int here and replaces the -1 written at the start of
            // Run.
            Config.SetAppUpdateTaskStatus((int)_updater.Status);

            Tracer.Trace("<<<");
        }
    }
}
