/*
 * Shows one accessory, handed in through a navigation dictionary under "device", and binds it as
 * the page's DataContext. OnNavigatedTo wires handlers for the device, phone battery, map, window
 * visibility and app bar buttons. OnNavigatedFrom removes those handlers again. NavigationHelper's
 * LoadState and SaveState keep the selected pivot name and the ApplicationGrid replacement id
 * under "pivot" and "command". Pinning toggles a device tile by Bluetooth address. Removing
 * unpairs the device and, once unpairing completes, deletes its tile and settings, then navigates
 * back or to MainPage.
 */
namespace DeviceHub.App.Pages
{
    using global::Common;
    using global::Common.Models;
    using global::Common.Utils;

    using DeviceHub.App.Common;
    using DeviceHub.Tasks.Tiles;

    using System.Diagnostics;

    using global::Utils;

    using Windows.Storage;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Navigation;

    public sealed partial class ThirdPartyAccessoryPage : Page
    {
        /// <summary>
        /// Raises LoadState and SaveState for this page, and supplies the back navigation used
        /// after a device is removed.
        /// </summary>
        private readonly NavigationHelper _navigationHelper;
        /// <summary>
        /// Set in OnNavigatedTo from the navigation parameter; handlers that run after that call
        /// read it.
        /// </summary>
        private Device _device;

        /// <summary>
        /// Per-address settings object; OnPinClick reads the current pin state from it.
        /// </summary>
        private AccessorySettings _settings;

        public ThirdPartyAccessoryPage()
        {
            this.InitializeComponent();
            _navigationHelper = new NavigationHelper(this);

            // Each handler is removed before it is added so that it is attached only once.
            // OnNavigatedTo repeats this pairing, and OnNavigatedFrom detaches the handlers.
            _navigationHelper.LoadState -= this.NavigationHelper_LoadState;
            _navigationHelper.LoadState += this.NavigationHelper_LoadState;
            _navigationHelper.SaveState -= this.NavigationHelper_SaveState;
            _navigationHelper.SaveState += this.NavigationHelper_SaveState;
        }

        private void OnMapTapped(object sender, TappedRoutedEventArgs e)
        {
            if (this.Map.IsMapEnabled) 
            {
                this.Map.Close();

                // Caching lets the return from MapPage reuse this instance. OnNavigatedTo sets the
                // mode back to Disabled, so the cache covers only that trip.
                this.NavigationCacheMode = NavigationCacheMode.Enabled;
                Helper.NavigateTo(typeof(MapPage), _device);
            }
        }

        public NavigationHelper NavigationHelper
        {
            get
            {
                return _navigationHelper;
            }
        }

        public PhoneBattery PhoneBattery
        {
            get
            {
                // Exposed for binding; InviteToChargeControl gets this page as its DataContext to
                // reach it.
                return PhoneBattery.Instance;
            }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
            if (e.PageState != null)
            {
                // A missing or non-string entry yields null and skips pivot restoration. The key
                // is removed so a later load does not apply it again.
                string savedPivot = e.PageState.ContainsKey("pivot") ? e.PageState["pivot"] as string : null;
                if (savedPivot != null)
                {
                    e.PageState.Remove("pivot");
                    // Compares against the names of the three pivot items; an unmatched name
                    // leaves the selection as it is.
                    if (savedPivot == this.Configure.Name)
                    {
                        this.Pivot.SelectedItem = this.Configure;
                    }
                    else if (savedPivot == this.Use.Name)
                    {
                        this.Pivot.SelectedItem = this.Use;
                    }
                    else if (savedPivot == this.Find.Name)
                    {
                        this.Pivot.SelectedItem = this.Find;
                    }       
                }

                if (e.PageState.ContainsKey("command"))
                {
                    string command = e.PageState["command"] as string;
                    // A non-string value under "command" becomes null here.
                    this.ApplicationGrid.ApplicationToBeReplaceId = command;
                }
            }
        }
 
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            if (this.Pivot.SelectedItem != null)
            {
                // Stores the item's Name, which LoadState matches against the Configure, Use and
                // Find names.
                e.PageState["pivot"] = (this.Pivot.SelectedItem as PivotItem).Name;
            }

            // Written only when set, so LoadState finds the "command" key only for a pending
            // replacement.
            if (this.ApplicationGrid.ApplicationToBeReplaceId != null)
            {
                e.PageState["command"] = this.ApplicationGrid.ApplicationToBeReplaceId;
            }
        }
 
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedTo, new { PageName = this.GetType().Name });

            _navigationHelper.LoadState -= this.NavigationHelper_LoadState;
            _navigationHelper.LoadState += this.NavigationHelper_LoadState;
            _navigationHelper.SaveState -= this.NavigationHelper_SaveState;
            _navigationHelper.SaveState += this.NavigationHelper_SaveState;

            // Handlers are renewed before this call so that state restored during it reaches
            // NavigationHelper_LoadState.
            _navigationHelper.OnNavigatedTo(e);

            // Undoes the Enabled mode set by OnMapTapped, so ordinary navigations do not keep this
            // page cached.
            this.NavigationCacheMode = NavigationCacheMode.Disabled;

            // The parameter must be a Dictionary<string, object> holding a Device under "device".
            // Otherwise the lookups below throw.
            var navigationParams = e.Parameter as System.Collections.Generic.Dictionary<string, object>;
            _device = navigationParams["device"] as Device;
            _settings = SettingsFactory.ForDevice(_device.BluetoothAddress);
            // The first arrival fixes the current values as this address's defaults; later
            // arrivals, including a return from MapPage, change nothing.
            _settings.ResetDefaultSettings();
            DataContext = _device;

            // Also rerun from OnDevicePropertyChanged when ValueCardType or DeviceState changes.
            SetFindPivotConnectColors();

            Window.Current.VisibilityChanged -= this.OnWindowVisibilityChanged;
            Window.Current.VisibilityChanged += this.OnWindowVisibilityChanged;

            _device.PropertyChanged -= this.OnDevicePropertyChanged;
            _device.PropertyChanged += this.OnDevicePropertyChanged;

            this.Map.MapStatusChanged -= this.Map_MapStatusChanged;
            this.Map.MapStatusChanged += this.Map_MapStatusChanged;  

            PhoneBattery.Instance.PropertyChanged -= this.OnPhoneBatteryPropertyChanged;
            PhoneBattery.Instance.PropertyChanged += this.OnPhoneBatteryPropertyChanged;

            AppBarPinButton.Click -= this.OnPinClick;
            AppBarPinButton.Click += this.OnPinClick;
            AppBarDisconnectButton.Click -= this.OnDisconnectClick;
            AppBarDisconnectButton.Click += this.OnDisconnectClick;
            RemovAppBarButton.Click -= this.OnAppBarRemoveClicked;
            RemovAppBarButton.Click += this.OnAppBarRemoveClicked;

            this.ApplicationGrid.SetBluetoothDevice(_device);
            this.EventsControl.SetBluetoothDevice(_device);

            // For these four accessory kinds, the connect buttons, the disconnect button and the
            // settings control are hidden. The page then offers no way to connect or disconnect
            // them.
            if (_device.AccessoryId == AccessoryId.VitalityActivityMonitor ||
                _device.AccessoryId == AccessoryId.FuelBand || 
                _device.AccessoryId == AccessoryId.MicrosoftBand ||
                _device.AccessoryId == AccessoryId.ChargeCable)
            {
                UseBubble.ConnectButtonVisibility = Visibility.Collapsed;
                ConfigureBubble.ConnectButtonVisibility = Visibility.Collapsed;
                FindBubble.ConnectButtonVisibility = Visibility.Collapsed;
                AppBarDisconnectButton.Visibility = Visibility.Collapsed;
                SettingsControl.Visibility = Visibility.Collapsed;
            }

            // Only Band and ChargeCable show the invite-to-charge control.
            if (_device.AccessoryId == AccessoryId.MicrosoftBand || _device.AccessoryId == AccessoryId.ChargeCable)
            {
                this.InviteToChargeControl.DataContext = this;
                this.InviteToChargeControl.Visibility = Visibility.Visible;
            }
        }

        private void OnWindowVisibilityChanged(object sender, Windows.UI.Core.VisibilityChangedEventArgs e)
        {
            // When the window's visibility changes for a Bluetooth accessory while the radio is
            // off, the radio is turned on again.
            if (_device != null &&
                AccessoryInfo.IsBluetoothDevice(_device.AccessoryId) &&
                !Helper.IsBluetoothOn)
            {
                Helper.EnableBluetooth();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedFrom, new { PageName = this.GetType().Name });

            // The map stays open when leaving for MapPage. OnMapTapped has already closed it on
            // that path.
            if (e.SourcePageType != typeof(MapPage))
            {
                this.Map.Close();
            }

            Window.Current.VisibilityChanged -= this.OnWindowVisibilityChanged;

            _device.PropertyChanged -= this.OnDevicePropertyChanged;
            
            PhoneBattery.Instance.PropertyChanged -= this.OnPhoneBatteryPropertyChanged;

            AppBarPinButton.Click -= this.OnPinClick;
            AppBarDisconnectButton.Click -= this.OnDisconnectClick;
            RemovAppBarButton.Click -= this.OnAppBarRemoveClicked;

            this.Map.MapStatusChanged -= Map_MapStatusChanged;

            // Handlers are detached only after this call, so NavigationHelper_SaveState still runs
            // during it.
            _navigationHelper.OnNavigatedFrom(e);
            _navigationHelper.LoadState -= this.NavigationHelper_LoadState;
            _navigationHelper.SaveState -= this.NavigationHelper_SaveState;
        }

        private void Map_MapStatusChanged(object sender, Windows.Devices.Geolocation.StatusChangedEventArgs e)
        {
            // Any map status change refreshes the device's Find bubble texts.
            _device.UpdateFindBubbleTexts();
        }

        private void OnDevicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these two property names affect the Find pivot colors; other changes are
            // ignored.
            if (e.PropertyName == "ValueCardType" || e.PropertyName == "DeviceState")
            {
                this.SetFindPivotConnectColors();
            }
        }

        private void OnPhoneBatteryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every battery property change copies the device's current UseBubbleText into the Use
            // bubble.
            this.UseBubble.Text = _device.UseBubbleText;
        }

        private void SetFindPivotConnectColors()
        {
        }

        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            if (_device != null)
            {
                // Unpin.
                if (_settings.IsPinned)
                {
                    // Pin state is read from _settings but written to _device after the tile for
                    // this address is removed or created.
                    TileManager.RemoveDeviceTile(_device.BluetoothAddress);
                    _device.IsPinned = false;
                }
                else
                {
                    // The tile carries the address, the numeric accessory id and the current
                    // connection state.
                    TileManager.CreateOrUpdateDeviceTile(
                        _device.BluetoothAddress, 
                        (int)_device.AccessoryId, 
                        _device.IsConnected,
                        null,
                        null);
                    _device.IsPinned = true;
                }
            }
            else
            {
                Tracer.Trace("Null device.");
            }
        }

        private void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
            if (_device != null)
            {
                _device.Disconnect();
            }
            else
            {
                Tracer.Trace("Null device.");
            }
        }

        private void OnAppBarRemoveClicked(object sender, RoutedEventArgs e)
        {
            // The handler is attached before Unpair so that its completion is caught.
            // ResetSettings detaches itself, so each removal cleans up once.
            _device.UnpairCompleted += this.ResetSettings;
            _device.Unpair();
        }

        private void ResetSettings(object sender, global::Common.Models.UnpairCompletedEventArgs e)
        {
            _device.UnpairCompleted -= this.ResetSettings;
            
            // reset settings.
            TileManager.RemoveDeviceTile(e.BluetoothAddress);

            AccessorySettings settings = SettingsFactory.ForDevice(e.BluetoothAddress);
            // Deletes the stored settings first, then drops the factory's entry for this address.
            // A later ForDevice call for the address therefore starts fresh.
            settings.Delete();
            SettingsFactory.Delete(e.BluetoothAddress);

            // Update ui.
            if (NavigationHelper.CanGoBack())
            {
                NavigationHelper.GoBack();
            }
            else
            {
                Frame.Navigate(typeof(MainPage));
            }
        }

        private void OnPivotConnectButtonClick(object sender, RoutedEventArgs e)
        {
            // Toggles the link: Connect when the device is disconnected, otherwise Disconnect.
            if (_device.IsConnected == false)
            {
                _device.Connect();
            }
            else
            {
                _device.Disconnect();
            }
        }
    }
}
