/*
 * Tracks whether the phone has a usable Wi-Fi connection and links Wi-Fi changes to tag quiet
 * zones. Init subscribes to network status changes and seeds the cached flag. Each later change
 * recomputes the flag and, when it flips, raises WifiConnectivityChanged on the UI thread, until
 * Close unsubscribes. RegisterWiFiTask records the current SSID and registers a network-change
 * background task unless one with its name exists. CheckWifiQuietZoneStatus stores the connected
 * SSID, marks a quiet zone active when that SSID is in the saved list, then refreshes all tag
 * alerts.
 */
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Networking.Connectivity;
using Windows.System;

namespace Common.TreasureTag.QuietZone
{
    public static class WifiHelper
    {
        /// <summary>
        /// Background task registrations are found and removed by this name, so it must stay unique
        /// among the app's tasks.
        /// </summary>
        internal const string TaskName_SystemEvent_WiFiChange = "TreasureTagWiFiTask";

        /// <summary>
        /// stored connected wifi state, updated by NetworkInformationOnNetworkStatusChanged.
        /// </summary>
        private static bool _isWifiEnabled;

        /// <summary>
        /// Gets a value indicating whether is wlan enabled.
        /// </summary>
        public static bool IsWifiEnabled
        {
            get
            {
                return _isWifiEnabled;
            }

            private set
            {
                // The event fires only when the value flips, so repeated network notifications
                // with no Wi-Fi change stay silent.
                if (value != _isWifiEnabled)
                {
                    _isWifiEnabled = value;
                    if (WifiConnectivityChanged != null)
                    {
                        // Handlers run on the UI thread with a null sender and property-changed
                        // arguments naming IsWifiEnabled.
                        Execute.OnUiThread(() => WifiConnectivityChanged(null, new System.ComponentModel.PropertyChangedEventArgs("IsWifiEnabled")));
                    }
                }
            }
        }  

        /// <summary>
        /// Event to notify when wifi connectivity has changed.
        /// </summary>
        public static event EventHandler WifiConnectivityChanged;

        public static void Init()
        {
            // Removing before adding keeps a single subscription when Init is called more than
            // once.
            NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;
            NetworkInformation.NetworkStatusChanged += NetworkInformation_NetworkStatusChanged;
            // Writing the field directly sets the starting value without raising
            // WifiConnectivityChanged.
            _isWifiEnabled = GetWifiEnabled();
        }

        public static WifiProfileData GetConnectedWifiProfileDetails()
        {
            Tracer.Trace("entry");

            // If no Wi-Fi profile reports a connected SSID, the returned data keeps its defaults.
            WifiProfileData profileData = new WifiProfileData();
            var connectionProfiles = NetworkInformation.GetConnectionProfiles();

            foreach (var connection in connectionProfiles)
            {
                if (connection.IsWlanConnectionProfile)
                {
                    var wlanConnectionProfileDetails = connection.WlanConnectionProfileDetails;
                    string ssid = wlanConnectionProfileDetails.GetConnectedSsid();

                    if (ssid != string.Empty)
                    {
                        // The first WLAN profile with a non-empty connected SSID wins, and its
                        // profile name is stored as both Ssid and Name.
                        profileData.Ssid = connection.ProfileName;
                        profileData.Name = connection.ProfileName;
                        break;
                    }
                }
            }

            Tracer.Trace(string.Format("exit. Ssid:{0}", profileData.Ssid));
            return profileData;
        }

        /// <summary>
        /// Gets a value indicating whether wifi if connected.
        /// </summary>
        /// <returns>true - connected to a Wifi Network.</returns>
        private static bool GetWifiEnabled()
        {
            var connectionProfiles = NetworkInformation.GetConnectionProfiles();
            foreach (var connection in connectionProfiles)
            {
                // Wi-Fi counts as enabled when any WLAN profile has connectivity above None,
                // including local-only access.
                if (connection.IsWlanConnectionProfile && connection.GetNetworkConnectivityLevel() != NetworkConnectivityLevel.None)
                {
                    return true;
                } 
            }  
            
            return false;
        }

        /// <summary>
        /// Update wlan state. 
        /// Notify all interested objects.
        /// </summary>
        /// <param name="sender">not used.</param>
        private static void NetworkInformation_NetworkStatusChanged(object sender)
        {
            IsWifiEnabled = GetWifiEnabled();            
        }

        /// <summary>
        /// Register Wi-Fi Background Task
        /// </summary>
        public static async Task RegisterWiFiTask()
        {
            Tracer.Trace("entry");

            // The connected SSID is saved on every call, even when the task is already registered.
            QuietZoneSettings quietZoneSettings = new QuietZoneSettings();            
            string currentSsid = WifiHelper.GetConnectedWifiProfileDetails().Ssid;
            quietZoneSettings.ConnectedWifiSsid = currentSsid;

            bool isSystemAlreadyExists = false;
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                Tracer.Trace(string.Format("Background task: {0}. Current: {1}", task.Value.Name, TaskName_SystemEvent_WiFiChange));
                if (task.Value.Name == TaskName_SystemEvent_WiFiChange)
                {
                    Tracer.Trace("Wifi task already registered.");
                    isSystemAlreadyExists = true;
                    break;
                }
            }

            if (!isSystemAlreadyExists)
            {
                // Any exception from the access request, the builder or the completion hookup is
                // logged and not rethrown.
                try
                {
                    Tracer.Trace("Wifi task not found. Register it.");
                    
                    await BackgroundExecutionManager.RequestAccessAsync();

                    var builder = new BackgroundTaskBuilder();
                    builder.Name = TaskName_SystemEvent_WiFiChange;
                    builder.TaskEntryPoint = "DeviceHub.Tasks.TreasureTag.WiFiBackgroundTask";
                    // The second argument, false, makes the trigger fire on every network state
                    // change rather than once.
                    var trigger = new SystemTrigger(SystemTriggerType.NetworkStateChange, false);
                    builder.SetTrigger(trigger);
                    builder.Register();

                    WiFiTaskCompletedHelper.Instance.RegisterWifiTaskCompleted();
                }
                catch (Exception ex)
                {
                    Tracer.Trace(string.Format("Failed to register Wifi task. Ex:{0}", ex));
                }
            }
        }

        public static void UnregisterWiFiTrigger()
        {
            foreach (var task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name.Equals(TaskName_SystemEvent_WiFiChange))
                {
                    // Passing true also cancels a running instance of the task; every registration
                    // with this name is removed.
                    task.Value.Unregister(true);
                    Tracer.Trace(string.Format("Unregistered task: {0}", task.Value.Name));
                }
            }           
        }

        public static async void NavigateToWifiSettings()
        {
            await Launcher.LaunchUriAsync(new Uri("ms-settings-wifi:"));
        }

        /// <summary>
        /// Update Tag alerts after wifi connection has changed.
        /// </summary>
        /// <param name="device">device</param>
        public static void CheckWifiQuietZoneStatus(TreasureTagDevice device)
        {
            device.QuietZoneSettings.ConnectedWifiSsid = WifiHelper.GetConnectedWifiProfileDetails().Ssid;
            // UpdateActiveWifiQuietZoneSsid reads the connected SSID back from settings, so it
            // must run after the write above.
            UpdateActiveWifiQuietZoneSsid();

            // The alert refresh is queued on the UI thread, and this method returns before the
            // refresh finishes.
            Execute.OnUiThread(async () =>
            {
                //Give the device a moment to kick into QuietMode, this changes SetAlert immediate results.
                await Task.Delay(500);
                await TagAlertHelper.SetAllTagsAlerts();
            });
        }

        public static bool IsDeviceMutedByQuietZone(ulong address)
        {
            QuietZoneSettings quietZoneSettings = new QuietZoneSettings();
            AccessorySettings accessorySettings = Utils.SettingsFactory.ForDevice(address);

            // True only when both conditions hold: an active quiet-zone SSID exists and the device
            // has quiet zone enabled. With "Home" active but the device's flag off, the result is
            // false.
            if (!string.IsNullOrEmpty(quietZoneSettings.ActiveWifiQuietZoneSsid) && accessorySettings.IsQuietZoneEnabled)
            {
                return true; 
            }
            
            return false;
        }  

        public static void UpdateActiveWifiQuietZoneSsid()
        {
            QuietZoneSettings settings = new QuietZoneSettings();
            List<string> ssidList = WifiQuietZoneListsSettings.Instance.GetSavedSsidList();

            // With connected SSID Home and a saved list of Home and Office, Home becomes active.
            // List.Contains compares case-sensitively, so home would not match. An empty connected
            // SSID always clears the active one.
            if (!string.IsNullOrEmpty(settings.ConnectedWifiSsid) && ssidList.Contains(settings.ConnectedWifiSsid))
            {
                settings.ActiveWifiQuietZoneSsid = settings.ConnectedWifiSsid;
            }
            else
            {
                settings.ActiveWifiQuietZoneSsid = string.Empty;
            }  
        }

        /// <summary>
        /// Release Wifi resources
        /// </summary>
        public static void Close()
        {
            // After this, IsWifiEnabled keeps its last value until Init subscribes again.
            NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;
        }
    }
}
