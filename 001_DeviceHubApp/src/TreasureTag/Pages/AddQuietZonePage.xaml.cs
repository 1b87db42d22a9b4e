using Common.Models;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using DeviceHub.App.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Networking.Connectivity;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.TreasureTag.Pages
{
    /// <summary>
    /// Set up page for creating a new quiet zone. This page determines if there are known WiFi networks to be initialized
    /// and whether WiFi is on.
    /// </summary>
    public sealed partial class AddQuietZonePage
    {
        // The treasuretag device object
        private TreasureTagDevice _treasureTagDevice;
        // The observation collection for the WiFi View
        public ObservableCollection<WifiProfileData> WifiData { get; private set; }

        // Gets a list of WifiProfiles on the phone, which we can assume are known networks.
        public List<string> KnownWifiSsids
        {
            get
            {
                var ssids = new List<string>();
                // Every WLAN profile stored on the phone counts, whether or not it is in range or
                // connected now.
                IReadOnlyList<ConnectionProfile> connectionProfiles = NetworkInformation.GetConnectionProfiles();
                foreach (ConnectionProfile profile in connectionProfiles)
                {
                    if (profile.IsWlanConnectionProfile)
                    {
                        // The profile name is used as the SSID, so two profiles with the same name
                        // both appear.
                        var wifiData = new WifiProfileData { Ssid = profile.ProfileName, Name = profile.ProfileName };
                        ssids.Add(wifiData.Ssid);
                    }
                }
                return ssids;
            }
        }

        // a list of the wifi SSIDs in the phones connected Wifi profiles that we have no settings for in devicehub. 
        public List<string> UnSavedWifiProfileSsids
        {
            get
            {
                var unsavedProfiles = new List<string>();
                IReadOnlyList<ConnectionProfile> connectionProfiles = NetworkInformation.GetConnectionProfiles();
                // Matching against saved SSIDs is exact and case-sensitive through List.Contains.
                List<string> savedSsids = WifiQuietZoneListsSettings.Instance.GetSavedSsidList();

                foreach (ConnectionProfile profile in connectionProfiles)
                {
                    if (profile.IsWlanConnectionProfile)
                    {
                        var wifiData = new WifiProfileData { Ssid = profile.ProfileName, Name = profile.ProfileName };
                        if (!savedSsids.Contains(wifiData.Ssid))
                        {
                            unsavedProfiles.Add(wifiData.Ssid);
                        }
                    }
                }
                return unsavedProfiles;
            }
        }

        private readonly ObservableDictionary _defaultViewModel = new ObservableDictionary();
        private readonly NavigationHelper _navigationHelper;
        // the settings of the selected device
        private IDeviceSettings _settings;
        /// <summary>
        /// Constructor for the AddQuietZonePage. Sets the textblock localized strings and populates the WiFI status and list.
        /// </summary>
        public AddQuietZonePage()
        {
            // InitializeComponent must run before SetWifiContent, which touches named controls.
            this.InitializeComponent();
            _navigationHelper = new NavigationHelper(this);
            _navigationHelper.LoadState += NavigationHelper_LoadState;
            _navigationHelper.SaveState += NavigationHelper_SaveState;
            WifiData = new ObservableCollection<WifiProfileData>();
            // The list is filled here before any device is known, and filled again when the list
            // control loads.
            SetWifiContent();
        }

        /// <summary>
        /// when the wifi connectivity is changed.
        /// </summary>
        /// <param name="sender">helper object</param>
        /// <param name="e">empty event args</param>
        void WifiHelper_WifiConnectivityChanged(object sender, EventArgs e)
        {
            SetWifiContent();
        }
        /// <summary>
        /// Sets the header/status text for WiFi
        /// </summary>
        private void SetWifiContent()
        {
            // Both branches set WifiIsOffText before PopulateWiFiZoneList, because the list fill
            // reads that visibility to decide whether to list networks.
            if (WifiHelper.IsWifiEnabled)
            {
                WifiIsOffText.Visibility = Visibility.Collapsed;
                PopulateWiFiZoneList();
                WifiSettingsLink.Text = string.Format(
                                                                        LocalizationManager.GetString("NLPreciousWiFiSettingsText"),
                                                                    LocalizationManager.GetString("NLDeviceHubWifiSettingsText")); 
            }
            else
            {
                WifiIsOffText.Visibility = Visibility.Visible;
                PopulateWiFiZoneList();
                WifiSettingsLink.Text = string.Format(
                                                                        LocalizationManager.GetString("NLDeviceHubTurnWiFiOnText"),
                                                                        LocalizationManager.GetString("NLDeviceHubWifiSettingsText")); 
            }
        }
        /// <summary>
        /// naviate to event handler
        /// </summary>
        /// <param name="e">navigation event args</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedTo(e);

            // The handler removes itself on first Loaded, so it does not pile up when the page is
            // navigated to again.
            WiFiListControl.Loaded += WiFiMuteZoneListControl_Loaded;

            var treasureTagDevice = e.Parameter as TreasureTagDevice;
            
            // we need to know the selected device.
            if (treasureTagDevice == null)
            {
                // With no device passed in, no view model is set and no connectivity handler is
                // added, so later Wi-Fi changes don't refresh this page.
                return;
            }

            _treasureTagDevice = treasureTagDevice;
            _settings = SettingsFactory.ForDevice(treasureTagDevice.BluetoothAddress);

            // set the view model for the screen
            _viewModel = new AddQuietZonePageViewModel(_treasureTagDevice, _settings );
            DataContext = _viewModel;

            // Paired with the removal in OnNavigatedFrom; without that removal the static event
            // would keep this page alive.
            WifiHelper.WifiConnectivityChanged += WifiHelper_WifiConnectivityChanged;
        }
        
        /// <summary>
        /// on navigated from event handler
        /// </summary>
        /// <param name="e">navigation event args</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedFrom(e);

            // Runs on every navigation away, Cancel included, so the quiet zone state is checked
            // again after any edits from OK.
            WifiHelper.CheckWifiQuietZoneStatus(_treasureTagDevice);
            WifiHelper.WifiConnectivityChanged -= WifiHelper_WifiConnectivityChanged;
        }

        /// <summary>
        /// if the object is loaded
        /// </summary>
        /// <param name="sender">help object</param>
        /// <param name="e">routed event args</param>
        private void WiFiMuteZoneListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // removing the event handler 
            WiFiListControl.Loaded -= WiFiMuteZoneListControl_Loaded;
            //loads the WiFi Zone List, show the WiFi page
            PopulateWiFiZoneList();
        }

        /// <summary>
        /// Populates the WiFi  list for the quiet zones.
        /// </summary>
        private void PopulateWiFiZoneList()
        {
            // The list is rebuilt from scratch each time, so checkboxes ticked but not confirmed
            // with OK go back to their stored state.
            WifiData.Clear();

            // While Wi-Fi is off the list stays empty, which also hides the header, list and
            // buttons below.
            if (WifiIsOffText.Visibility != Visibility.Visible)
            {
                var quietZoneSettings = new QuietZoneSettings();
                var androidConnectedWifiSsid = quietZoneSettings.ConnectedWifiSsid;
                List<string> ssids = KnownWifiSsids;
                
                foreach (string ssid in ssids)
                {
                    var wifiSettings = new WifiQuietZoneSettings(ssid);
                
                    var name = wifiSettings.Name;
                    // The checkbox starts as the stored enabled flag; IsSelected holds the pending
                    // choice until OK copies it into IsEnabled.
                    var wifiItem = new WifiProfileData { Name = name, Ssid = ssid, IsEnabled = wifiSettings.IsEnabled, IsSelected = wifiSettings.IsEnabled };

                    // put the currently connected wifi at the top of the list
                    if (ssid == androidConnectedWifiSsid)
                    {
                        // If the connected SSID matched more than one profile, the last match
                        // would end up first.
                        WifiData.Insert(0, wifiItem);
                    }
                    else
                    {
                        WifiData.Add(wifiItem);
                    }
                }
            }

            // The same collection instance is assigned each time; its Clear, Add and Insert calls
            // update the list through change notifications.
            WiFiListControl.ItemsSource = WifiData;

            if (WifiData.Count == 0)
            {
                // hidden if there is no wifi known otherwise we overlap the content
                GridHeaderText.Visibility = Visibility.Collapsed;
                // With no entries, the empty list and buttons are hidden so they don't cover the
                // message text in the same row.
                WiFiListControl.Visibility = Visibility.Collapsed;
                ButtonsGrid.Visibility = Visibility.Collapsed;

            }
            else
            {
                GridHeaderText.Visibility = Visibility.Visible;
                WiFiListControl.Visibility = Visibility.Visible;
                ButtonsGrid.Visibility = Visibility.Visible;

            }

            // "No networks found" shows only when Wi-Fi is on and the list is empty; with Wi-Fi
            // off the Wi-Fi-off text shows instead.
            NoNetworksFoundText.Visibility = WifiIsOffText.Visibility != Visibility.Visible && WifiData.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        #region NavigationHelper registration

        /// <summary>
        /// The methods provided in this section are simply used to allow
        /// NavigationHelper to respond to the page's navigation methods.
        /// <para>
        /// Page specific logic should be placed in event handlers for the  
        /// <see cref="NavigationHelper.LoadState"/>
        /// and <see cref="NavigationHelper.SaveState"/>.
        /// The navigation parameter is available in the LoadState method 
        /// in addition to page state preserved during an earlier session.
        /// </para>
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return _navigationHelper; }
        }

        /// <summary>
        /// dictionary for the WiFi 
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return _defaultViewModel; }
        }

        /// <summary>
        /// Load state
        /// </summary>
        /// <param name="sender"> helper object</param>
        /// <param name="e">the LoadStateEventArgs</param>
        private static void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {       
        }

        /// <summary>
        /// save state
        /// </summary>
        /// <param name="sender">helper object</param>
        /// <param name="e">the SaveStateEventArgs </param>
        private static void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }
        #endregion NavigationHelper registration

        /// <summary>
        /// clicked on the wifi settings hyperlink. Goes to the phone wifi setting page.
        /// </summary>
        /// <param name="sender"> help object</param>
        /// <param name="e">event args</param>
        private void OnWifiSettingsTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The settings link is shown in both Wi-Fi states, so this runs whether Wi-Fi is on or
            // off.
            WifiHelper.NavigateToWifiSettings();
        }

        // the current viewmodel for the page
        private AddQuietZonePageViewModel _viewModel;

        /// <summary>
        /// After pressing OK, this function should be called to save new quiet zone.
        /// </summary>
        /// <param name="sender">ok button</param>
        /// <param name="e">click event args</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in WifiData)
            {
                // Only OK moves the selection into IsEnabled; Cancel leaves the stored flags as
                // they were.
                item.IsEnabled = item.IsSelected;              
            }
            // Navigating back raises OnNavigatedFrom, which checks the quiet zone status again.
            Frame.GoBack();
        }

        /// <summary>
        /// After pressing X, this function should be called to close the new quiet zone page without saving
        /// </summary>
        /// <param name="sender">cancel button</param>
        /// <param name="e">click event args</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Frame.GoBack();
        }
    }

    /// <summary>
    /// View model for the add quiet zone page.
    /// </summary>
    public class AddQuietZonePageViewModel
    {
        /// <summary>
        /// the device for the view model
        /// </summary>
        private readonly TreasureTagDevice _treasureTagDevice;
        /// <summary>
        /// The selected device settings
        /// </summary>
        private readonly IDeviceSettings _settings;

        /// <summary>
        /// View model for the page
        /// </summary>
        /// <param name="treasureTagDevice">the select device</param>
        /// <param name="settings">the device setting</param>
        public AddQuietZonePageViewModel(TreasureTagDevice treasureTagDevice, IDeviceSettings settings)
        {
            _treasureTagDevice = treasureTagDevice;
            _settings = settings;
        }

        /// <summary>
        /// the value card type of the device the settings come from
        /// </summary>
        public ValueCardType ValueCardType { get { return _settings.ValueCardType; } }
    }
}
