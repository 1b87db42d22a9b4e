/*
 * Shows one Bluetooth accessory, passed in the navigation parameter under the "device" key, and
 * hands that device to the child controls that show its settings, applications and events.
 * OnNavigatedTo binds the device, loads its per-address settings and attaches the button, map,
 * device and window handlers; OnNavigatedFrom detaches them and drops the device, so each visit
 * wires the page afresh. The helper's save and load events carry the selected pivot item's name
 * and the application grid's pending replacement id across suspension. Removing the device unpairs
 * it and, once unpairing completes, deletes its tile and stored settings and leaves the page.
 */
namespace DeviceHub.App.Pages
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Navigation;
    using Windows.UI.Popups;
    using Windows.Storage;

    using global::Common.Models;
    using global::Common.Utils;
    using global::Common.Converters;

    using DeviceHub.Tasks.Tiles;

    using Tracer = global::Common.Utils.Tracer;

    /// <summary>
    /// A lumia accessory page.
    /// </summary>
    public sealed partial class LumiaAccessoryPage : Page
    {
        /// <summary>
        /// Created once in the constructor; it forwards lifecycle events to
        /// NavigationHelper_LoadState and NavigationHelper_SaveState.
        /// </summary>
        private Common.NavigationHelper navigationHelper;
        private Common.ObservableDictionary defaultViewModel = new Common.ObservableDictionary();
        /// <summary>
        /// Set from the navigation parameter in OnNavigatedTo and cleared in OnNavigatedFrom; the
        /// click, map and pivot handlers read it in between.
        /// </summary>
        private BluetoothDevice _device;
        /// <summary>
        /// Settings looked up by the device's Bluetooth address; OnPinClick reads IsPinned from
        /// here to choose between removing and creating the tile.
        /// </summary>
        private AccessorySettings _settings;
        private ValueCardTypeToColor _valueCardTypeToColorConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="LumiaAccessoryPage"/> class.
        /// </summary>
        public LumiaAccessoryPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new Common.NavigationHelper(this);
            // Removing before adding keeps at most one subscription, because removing a handler
            // that is not attached does nothing; OnNavigatedTo repeats the same pairs for the same
            // reason.
            this.navigationHelper.LoadState -= this.NavigationHelper_LoadState;
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState -= this.NavigationHelper_SaveState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
        }

        /// <summary>
        /// Source: http://stackoverflow.com/questions/12770168/very-strange-garbage-collection-error-in-windows-8-local-applications
        /// </summary>
        ~LumiaAccessoryPage()
        {
            // do nothing, its a hack to prvent certain garbage colleciton bugs in winJS
        }

        /// <summary>
        /// Gets the NavigationHelper.
        /// </summary>
        /// See also: <see cref="Common.NavigationHelper"/>
        public Common.NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// Gets DefaultViewModel.
        /// </summary>
        public Common.ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// Handler called by <see cref="Common.NavigationHelper.LoadState"/>
        /// during application lifecycle events to initialize the view.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="LoadStateEventArgs" instance containing the event data./>.
        /// </param>
        private void NavigationHelper_LoadState(object sender, Common.LoadStateEventArgs e)
        {
            if (e.PageState != null)
            {
                // The "as string" cast turns a missing or non-string entry into null, so such an
                // entry is ignored.
                var restoredPivotName = e.PageState.ContainsKey("pivot") ? e.PageState["pivot"] as string : null;
                if (null != restoredPivotName)
                {
                    // Removing the key means a later LoadState on the same dictionary does not
                    // reapply this selection unless SaveState writes it again.
                    e.PageState.Remove("pivot");

                    // restore the previously selected pivot item.
                    if (restoredPivotName == this.Configure.Name)
                    {
                        this.Pivot.SelectedItem = this.Configure;
                    }
                    else if (restoredPivotName == this.Use.Name)
                    {
                        this.Pivot.SelectedItem = this.Use;
                    }
                    else if (restoredPivotName == this.Find.Name)
                    {
                        this.Pivot.SelectedItem = this.Find;
                    }
                }

                if (e.PageState.ContainsKey("command"))
                {
                    var restoredCommand = e.PageState["command"] as string;
                    // Puts back the id that SaveState stored; a non-string stored value becomes
                    // null here.
                    ApplicationGrid.ApplicationToBeReplaceId = restoredCommand;
                }
            }
        }

        /// <summary>
        /// Handle the event where we can restore the old view with the help of <see cref="Common.NavigationHelper.SaveState">
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="SaveStateEventArgs" instance containing the event data./>.
        /// </param>
        private void NavigationHelper_SaveState(object sender, Common.SaveStateEventArgs e)
        {
            if (this.Pivot.SelectedItem != null)
            {
                // Stores the item's Name, which LoadState later compares with the Configure, Use
                // and Find items.
                e.PageState["pivot"] =
                    (this.Pivot.SelectedItem as PivotItem).Name;
            }

            // Written only when an id is pending, so LoadState's ContainsKey check tells a pending
            // id from none.
            if (ApplicationGrid.ApplicationToBeReplaceId != null)
            {
                e.PageState["command"] = ApplicationGrid.ApplicationToBeReplaceId;
            }
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// Initialize the device on this page using information from navigation parameter.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.
        /// This parameter is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedTo, new { pageName = this.GetType().Name });
            this.navigationHelper.LoadState -= this.NavigationHelper_LoadState;
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState -= this.NavigationHelper_SaveState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            // Called after the handlers are re-attached, so state events the helper raises for
            // this navigation reach this page.
            this.navigationHelper.OnNavigatedTo(e);

            // Disabled on arrival; OnMapTapped switches this to Required just before leaving for
            // MapPage.
            this.NavigationCacheMode = NavigationCacheMode.Disabled;

            // The parameter must be a dictionary with a "device" entry; a value that is not a
            // BluetoothDevice leaves _device null and only a trace is written.
            var param = e.Parameter as Dictionary<string, object>;
            _device = param["device"] as BluetoothDevice;

            if (null != _device)
            {
                // Same address-keyed lookup that ResetSettings uses to delete these settings after
                // unpairing.
                _settings = SettingsFactory.ForDevice(_device.BluetoothAddress);
                // The first arrival fixes the current values as this address's defaults; later
                // arrivals change nothing.
                _settings.ResetDefaultSettings();

                this.DataContext = _device;
                this.SettingsControl.SetDataContext(_device);
                // Called here for the state on arrival and again from OnDevicePropertyChanged when
                // ValueCardType or DeviceState changes.
                this.SetFindPivotConnectColors();

                _device.PropertyChanged -= OnDevicePropertyChanged;
                _device.PropertyChanged += OnDevicePropertyChanged;
                this.Map.MapStatusChanged -= this.Map_MapStatusChanged;
                this.Map.MapStatusChanged += this.Map_MapStatusChanged;
                this.AppBarPinButton.Click -= this.OnPinClick;
                this.AppBarPinButton.Click += this.OnPinClick;
                this.AppBarDisconnectButton.Click -= this.OnDisconnectClick;
                this.AppBarDisconnectButton.Click += this.OnDisconnectClick;
                this.AppBarRemoveButton.Click -= this.OnAppBarRemoveClicked;
                this.AppBarRemoveButton.Click += this.OnAppBarRemoveClicked;
                this.ApplicationGrid.SetBluetoothDevice(_device);
                this.EventsControl.SetBluetoothDevice(_device);
                // The window outlives the page, so OnNavigatedFrom must remove this handler or it
                // keeps running after the page is gone.
                Window.Current.VisibilityChanged -= OnWindowVisibilityChanged;
                Window.Current.VisibilityChanged += OnWindowVisibilityChanged;
            }
            else
            {
                Tracer.Trace("Invalid Bluetooth device as a parameter.");
            }
        }

        private void OnWindowVisibilityChanged(object sender, Windows.UI.Core.VisibilityChangedEventArgs e)
        {
            // Runs on every visibility change, whether the window is hidden or shown, and turns
            // Bluetooth on only when it is off.
            if (!Helper.IsBluetoothOn)
                Helper.EnableBluetooth();
        }

        /// <summary>
        /// Invoked when this page will no longer be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.
        /// This parameter is typically used to configure the page.</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedFrom, new { pageName = this.GetType().Name });

            Window.Current.VisibilityChanged -= OnWindowVisibilityChanged;

            // Closing is skipped when the destination is MapPage, the route OnMapTapped takes
            // after it has already closed the map.
            if (e.SourcePageType != typeof(MapPage))
            {
                this.Map.Close();
            }

            // Detaching stops the device's property changes from reaching a page no longer shown;
            // clearing _device and DataContext drops the page's references to it.
            _device.PropertyChanged -= OnDevicePropertyChanged;
            _device = null;
            this.DataContext = null;
            this.AppBarPinButton.Click -= this.OnPinClick;
            this.AppBarDisconnectButton.Click -= this.OnDisconnectClick;
            this.AppBarRemoveButton.Click -= this.OnAppBarRemoveClicked;

            this.Map.MapStatusChanged -= this.Map_MapStatusChanged;

            // The helper's OnNavigatedFrom runs before the state handlers are detached, so any
            // SaveState it raises still reaches NavigationHelper_SaveState.
            this.navigationHelper.OnNavigatedFrom(e);
            this.navigationHelper.SaveState -= this.NavigationHelper_SaveState;
            this.navigationHelper.LoadState -= this.NavigationHelper_LoadState;
        }

        private void Map_MapStatusChanged(object sender, Windows.Devices.Geolocation.StatusChangedEventArgs e)
        {
            // Each map status change refreshes the device's find bubble texts.
            this._device.UpdateFindBubbleTexts();
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names trigger a colour update; all other changes are
            // ignored.
            if (e.PropertyName == "ValueCardType" || e.PropertyName == "DeviceState")
            {
                this.SetFindPivotConnectColors();
            }
        }

        private void SetFindPivotConnectColors()
        {
        }

        private void OnMapTapped(object sender, TappedRoutedEventArgs e)
        {
            // Taps are ignored while the map is disabled.
            if (this.Map.IsMapEnabled)
            {
                this.Map.Close();
                // Required lets the frame keep this page instance for the way back from MapPage,
                // unlike the Disabled mode set on arrival.
                this.NavigationCacheMode = NavigationCacheMode.Required;
                Helper.NavigateTo(typeof(MapPage), _device);
            }
        }

        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            if (_device != null)
            {
                // The current pin state comes from the stored settings; each click flips it,
                // removing the tile when pinned and creating one otherwise.
                if (_settings.IsPinned)
                {
                    TileManager.RemoveDeviceTile(_device.BluetoothAddress);
                    _device.IsPinned = false;
                }
                else
                {
                    // The tile gets the address, the accessory id as an int and whether the device
                    // is connected at the moment of the click.
                    TileManager.CreateOrUpdateDeviceTile(_device.BluetoothAddress, (int)_device.AccessoryId, _device.IsConnected);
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
            // Subscribing before Unpair ensures the completion event is not missed; ResetSettings
            // removes this subscription when it runs.
            _device.UnpairCompleted += this.ResetSettings;
            _device.Unpair();
        }

        private void ResetSettings(object sender, UnpairCompletedEventArgs e)
        {
            // If the sender is not a BluetoothDevice the handler cannot be detached, but cleanup
            // still proceeds using the address from the event data.
            var unpairedDevice = sender as BluetoothDevice;
            if (unpairedDevice != null)
            {
                unpairedDevice.UnpairCompleted -= this.ResetSettings;
            }
            TileManager.RemoveDeviceTile(e.BluetoothAddress);
            // The settings object for the address is deleted first, then the factory's entry for
            // that address.
            AccessorySettings settings = SettingsFactory.ForDevice(e.BluetoothAddress);
            settings.Delete();
            SettingsFactory.Delete(e.BluetoothAddress);

            // Returns to the previous page when the history allows, otherwise opens MainPage.
            if (this.NavigationHelper.CanGoBack())
            {
                this.NavigationHelper.GoBack();
            }
            else
            {
                this.Frame.Navigate(typeof(MainPage));
            }
        }

        private void OnVoiceGuidanceLanguageChanged(object sender, RoutedEventArgs e)
        {
        }

        private void OnPivotConnectButtonClick(object sender, RoutedEventArgs e)
        {
            // The button toggles the connection: it connects a disconnected device and disconnects
            // a connected one.
            if (!_device.IsConnected)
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
