/*
 * Runs when its trigger fires and refreshes the quiet-zone state from the current network. It
 * reads the SSID of the internet connection profile when that profile is WLAN and stores it in the
 * quiet-zone settings. It then has the helpers refresh the active quiet-zone SSID and reapply
 * alert settings for all tags.
 */
using System;
using Windows.ApplicationModel.Background;
using Windows.Networking.Connectivity;
using Windows.Storage;
using Common.Utils;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;

namespace DeviceHub.Tasks.TreasureTag
{
    public sealed class WiFiBackgroundTask : IBackgroundTask
    {
        async public void Run(IBackgroundTaskInstance taskInstance)
        {
            // Run is async void, so this deferral is what keeps the task alive across the await;
            // the finally block completes it even after an exception.
            var Deferral = taskInstance.GetDeferral();

            Tracer.Trace("background task triggered");

            try
            {
                var QuietZone = new QuietZoneSettings();
                var ConnectedSsid = GetConnectedSsid();
                // The SSID is assigned before UpdateActiveWifiQuietZoneSsid and SetAllTagsAlerts
                // run.
                QuietZone.ConnectedWifiSsid = ConnectedSsid;
                WifiHelper.UpdateActiveWifiQuietZoneSsid();
                await TagAlertHelper.SetAllTagsAlerts();
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Exception: {0}", ex));
            }
            finally
            {
                Tracer.Trace("background task completed");
                Deferral.Complete();
            }
        }

        private static string GetConnectedSsid()
        {
            // An empty string is returned when there is no internet profile, when the profile is
            // not WLAN, or when its WLAN details are null.
            var ssid = string.Empty;
            var internetConnectionProfile = NetworkInformation.GetInternetConnectionProfile();
            if (internetConnectionProfile != null &&
                internetConnectionProfile.IsWlanConnectionProfile &&
                internetConnectionProfile.WlanConnectionProfileDetails != null)
            {
                ssid = internetConnectionProfile.WlanConnectionProfileDetails.GetConnectedSsid();
            }
            
            Tracer.Trace(string.Format("Connected SSID: {0}", ssid));
            return ssid;
        }
    }
}
