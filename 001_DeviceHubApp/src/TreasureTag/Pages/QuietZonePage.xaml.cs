/*
 * Shows the Wi-Fi networks saved as quiet zones for a TreasureTagDevice received through
 * navigation, and shows whether a quiet zone is active now. Navigating to the page stores the
 * device, subscribes to quiet-zone setting changes and Wi-Fi task completion, and fills the list
 * once its control has loaded. A change to the active quiet-zone SSID, or a completed Wi-Fi task,
 * raises IsQuietZoneActive again; the task event also rebuilds the list on the UI thread. Leaving
 * the page removes those two subscriptions, and tapping the add control opens AddQuietZonePage
 * with the same device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using DeviceHub.App.Common;
using Utils;

namespace DeviceHub.App.TreasureTag.Pages 
{
    public sealed partial class QuietZonePage : Page, INotifyPropertyChanged
    {
        private TreasureTagDevice _treasureTagDevice;

        /// <summary>
        /// Bound collection of rows. PopulateWiFiZoneList clears and refills this same instance
        /// instead of replacing it.
        /// </summary>
        public ObservableCollection<WifiProfileData> WifiData { get; private set; }
        public TreasureTagDevice TreasureTagDevice
        {
            get { return _treasureTagDevice; }
            set { _treasureTagDevice = value; }
        }

        private readonly QuietZoneSettings _quietZoneSettings = new QuietZoneSettings();
        private readonly NavigationHelper _navigationHelper;
        private readonly ObservableDictionary _defaultViewModel = new ObservableDictionary();

        public QuietZonePage()
        {
            InitializeComponent();

            WifiData = new ObservableCollection<WifiProfileData>();
            _navigationHelper = new NavigationHelper(this);
            _navigationHelper.LoadState += NavigationHelper_LoadState;
            _navigationHelper.SaveState += NavigationHelper_SaveState;

            // The link text is chosen once, from the Wi-Fi state at construction. It offers the
            // settings page when Wi-Fi is enabled and asks to turn Wi-Fi on otherwise.
            if (WifiHelper.IsWifiEnabled)
            {
                WifiSettingsLink.Text = string.Format(LocalizationManager.GetString("NLPreciousWiFiSettingsText"), LocalizationManager.GetString("NLDeviceHubWifiSettingsText"));
            }
            else
            {
                WifiSettingsLink.Text = string.Format(LocalizationManager.GetString("NLDeviceHubTurnWiFiOnText"), LocalizationManager.GetString("NLDeviceHubWifiSettingsText"));
            }


        }

        /// <summary>
        /// Invoked when the page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.  The Parameter
        /// property is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedTo(e);


            TreasureTagDevice treasureTagDevice = e.Parameter as TreasureTagDevice;
            // If the parameter is not a device, the page returns here. No handlers are attached,
            // DataContext is not set and the list is never filled.
            if (treasureTagDevice == null)
            {
                return;
            }
            
            TreasureTagDevice = treasureTagDevice;
            // The Loaded handler removes itself when it runs, so one Loaded event produces one
            // population.
            WiFiMuteZoneListControl.Loaded += OnWiFiMuteZoneListControlLoaded;
            _quietZoneSettings.PropertyChanged += OnQuietZoneSettingsPropertyChanged;
            WiFiTaskCompletedHelper.Instance.TaskCompleted += OnWifiTaskCompleted;

            ContentRoot.DataContext = this;

            // After a 100 ms delay, IsQuietZoneActive is raised again so bindings set up by the
            // DataContext assignment above re-read the value.
            Execute.OnUiThread(async () =>
            {
                await Task.Delay(100);
                OnPropertyChanged("IsQuietZoneActive");
            });

            TitleText.Text = LocalizationManager.GetString("NLDeviceHubQuietZoneTitleCapsText");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedFrom(e);

            // Only these two subscriptions need removing here, because the Loaded handler already
            // unsubscribes itself.
            _quietZoneSettings.PropertyChanged -= OnQuietZoneSettingsPropertyChanged;
            WiFiTaskCompletedHelper.Instance.TaskCompleted -= OnWifiTaskCompleted;
        }

        private void OnWiFiMuteZoneListControlLoaded(object sender, RoutedEventArgs e)
        {
            WiFiMuteZoneListControl.Loaded -= OnWiFiMuteZoneListControlLoaded;


            PopulateWiFiZoneList();
        }


        /// <summary>
        /// When the active SSID changes, each row re-reports WifiQuietZoneState so its template
        /// re-evaluates. The page-level flag follows.
        /// </summary>
        private void OnQuietZoneSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveWifiQuietZoneSsid")
            {
                foreach (var wifiSettings in WifiData)
                {
                    wifiSettings.NotifyPropertyChanged("WifiQuietZoneState");
                }

                OnPropertyChanged("IsQuietZoneActive");
            }
        }




        /// <summary>
        /// The handler body runs through Execute.OnUiThread, because it touches bound properties
        /// and the list.
        /// </summary>
        private void OnWifiTaskCompleted(object sender, System.EventArgs e)
        {
            Tracer.Trace("");

            Execute.OnUiThread(() =>
            {
                OnPropertyChanged("IsQuietZoneActive");
                PopulateWiFiZoneList();
            });
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value is computed on each read and has no backing field. Bindings only see a change
        /// when OnPropertyChanged("IsQuietZoneActive") is raised explicitly.
        /// </summary>
        public bool IsQuietZoneActive
        {
            get
            {
                // Both a null and an empty SSID count as no active quiet zone.
                if (string.IsNullOrEmpty(_quietZoneSettings.ActiveWifiQuietZoneSsid))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

        private void OnAddWifiZoneTapped(object sender, TappedRoutedEventArgs e)
        {
            // The same device is passed on, so the add page works with the device this page
            // received.
            Frame.Navigate(typeof (AddQuietZonePage), TreasureTagDevice);
        }


        /// <summary>
        /// Rebuilds the rows from the saved SSID list, reading each name and enabled flag through
        /// WifiQuietZoneSettings. The page flag is raised again afterwards.
        /// </summary>
        private void PopulateWiFiZoneList()
        {
            string connectedWifiSSID = _quietZoneSettings.ConnectedWifiSsid;

            List<string> wifiQuietZoneSsidList = WifiQuietZoneListsSettings.Instance.GetSavedSsidList();

            WifiData.Clear();

            foreach (var zoneSsid in wifiQuietZoneSsidList)
            {
                WifiQuietZoneSettings setting = new WifiQuietZoneSettings(zoneSsid);

                string name = setting.Name;
                Tracer.Trace(string.Format("name:{0}", name));
                WifiProfileData wifiProfileData = new WifiProfileData()
                {
                    Name = name,
                    Ssid = zoneSsid,
                    IsEnabled = setting.IsEnabled
                };

                // if connected wifi ssid is in the quiet zone wifi list, then set it as the top item in the list
                if (connectedWifiSSID == zoneSsid)
                {
                    WifiData.Insert(0, wifiProfileData);
                }
                else
                {
                    WifiData.Add(wifiProfileData);
                }
            }

            // ItemsSource is assigned on every rebuild, and it is always the same WifiData
            // instance.
            WiFiMuteZoneListControl.ItemsSource = WifiData;

            if (WifiData.Count == 0)
            {
                this.NoWifiNetworksSelectedText.Visibility = Visibility.Visible;
            }

            OnPropertyChanged("IsQuietZoneActive");

            Execute.OnUiThread(async () =>
            {
                await Task.Delay(100); // sleep a while, make sure the OnPropertyChanged has been flushed to screen lazily
                // IsActive is re-notified for every row, after the delay, once the rebuilt list is
                // bound.
                foreach (var wifiProfileData in WifiData)
                {
                    wifiProfileData.NotifyPropertyChanged("IsActive");
                }

            });
        }

        #region NavigationHelper registration

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation and 
        /// process lifetime management
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return _navigationHelper; }
        }


        /// <summary>
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return _defaultViewModel; }
        }

        /// <summary>
        /// No page state is restored on load or kept on save.
        /// </summary>
        private static void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }


        private static void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        #endregion

        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private void OnWifiSettingsTapped(object sender, TappedRoutedEventArgs e)
        {
            WifiHelper.NavigateToWifiSettings();
        }
    }
}
