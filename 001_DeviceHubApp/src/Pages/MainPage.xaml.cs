/*
 * Lists the app's paired devices and routes user actions on them: tap to open a device page, and
 * context-menu items to rename, connect, disconnect, pin or unpair. While the page is shown, a
 * five-second timer asks the shared paired-device container to rescan, and a subscription to the
 * app-wide Bluetooth radio state keeps IsBluetoothOn current for binding. Both the timer and the
 * subscription are set up in OnNavigatedTo and torn down in OnNavigatedFrom, so the two calls must
 * stay paired. Unpairing wired headsets is handled locally, while Bluetooth devices finish
 * asynchronously through OnUnpairCompleted, which removes the device's tiles and settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using Common;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;
using DeviceHub.App.Utils;
using DeviceHub.Tasks.Tiles;
using Windows.Storage;

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// Main page that lists the paired devices.
    /// </summary>
    public sealed partial class MainPage : Page, INotifyPropertyChanged, BtConnectionManager.IBtCommandCallback
    {
        private readonly NavigationHelper navigationHelper;
        public ObservableCollection<Device> PairedDevices { get; private set; }
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();

        private DispatcherTimer _scanTimer;
        private bool _isBluetoothOn;
        private BluetoothRadioState _bluetoothRadioState;

        public MainPage()
        {
            InitializeComponent();

            var statusBar = StatusBar.GetForCurrentView();
            // Don't wait for this, because it isn't possible. The compiler warns to set return value.
            // Need to refactor this if more things depend on the results of this call.
            statusBar.ShowAsync();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            // The radio state object belongs to the app rather than the page, so any handler
            // attached to it must be detached when leaving, or it would keep updating this page.
            this._bluetoothRadioState = DeviceHubWP.App.BluetoothConnection;

            // The page binds to the collection exposed by the app's paired-device container, so
            // rescans driven by the timer show up in the list without further work here.
            PairedDevices = DeviceHubWP.App.PairedDeviceContainer.PairedDevices;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
        }

        private void OnBluetoothRadioStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recomputes the flag from the current status on every property change, so it follows
            // the radio whichever property of the state object changed.
            IsBluetoothOn = _bluetoothRadioState.ConnectionStatus == BluetoothRadioState.Status.On;
        }

        /// <summary>
        /// Gets the <see cref="NavigationHelper"/> associated with this <see cref="Page"/>.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }
        /// <summary>
        /// Gets the view model for this <see cref="Page"/>.
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// Event handler for a tap on a device in the list.
        /// </summary>
        private void OnScannedDeviceTapped(object sender, TappedRoutedEventArgs e)
        {
            var button = sender as Grid;
            if (button == null)
            {
                return;
            }

            // The tapped element must be a Grid whose DataContext is a Device; any other sender or
            // context is ignored silently.
            var device = button.DataContext as Device;
            if (device == null)
            {
                return;
            }

            // DataContext may contain a copy of the same device as found by ScanForDevices. Paired devices added manually, and subscriptions have to be used.
            var pairedDevice = new List<Device>(DeviceHubWP.App.PairedDeviceContainer.PairedDevices).Find(i => i.BluetoothAddress == device.BluetoothAddress);
            if (pairedDevice != null)
            {
                device = pairedDevice;
            }

            // Bluetooth is only switched on for accessory types that AccessoryInfo classifies as
            // Bluetooth, so other kinds of device open without touching the radio.
            if (AccessoryInfo.IsBluetoothDevice(device.AccessoryId))
            {
                Helper.EnableBluetooth();
            }

            NavigationController.NavigateToDeviceSpecificPage(DeviceHubWP.App.RpcInterface, device, "Use", null);
        }

        /// <summary>
        /// Populates the page with content passed during navigation.  Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            // Runs each time the page state is saved, marking every listed device, not only the
            // one the user interacted with.
            foreach (var device in PairedDevices)
            {
                // To avoid considering this session device as a fresh connection-we shouldn't add to tile
                device.IsFreshConnectionConfirmed = true;
            }
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            // A fresh timer is created on each navigation to the page; OnNavigatedFrom detaches
            // and stops the previous one, so ticks do not pile up across visits.
            _scanTimer = new DispatcherTimer();
            _scanTimer.Tick += this.scanTimer_Tick;
            _scanTimer.Interval = TimeSpan.FromSeconds(5);
            _scanTimer.Start();

            // Runs one scan immediately so the list refreshes at once instead of after the first
            // five-second interval.
            this.scanTimer_Tick(this, null);

            _bluetoothRadioState.PropertyChanged += OnBluetoothRadioStatePropertyChanged;

            // The change handler only fires on later changes, so the current status is read once
            // here to initialise the bound flag.
            IsBluetoothOn = _bluetoothRadioState.ConnectionStatus == BluetoothRadioState.Status.On;
        }

        // This function rescans the paired devices
        private void scanTimer_Tick(object sender, object e)
        {
            Tracer.Trace("mainpage ui update timer");
            DeviceHubWP.App.PairedDeviceContainer.ScanDevices();
            
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
            // Detaching the handler and stopping the timer both prevent further rescans after the
            // page is left.
            _scanTimer.Tick -= this.scanTimer_Tick;
            _scanTimer.Stop();
            _bluetoothRadioState.PropertyChanged -= OnBluetoothRadioStatePropertyChanged;
        }

        private void OnRenameClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
            {
                return;
            }

            // Menu items inherit the DataContext of the list entry they belong to, which is how
            // the selected device is found here and in the other menu handlers.
            var device = menu.DataContext as Device;
            if (device == null)
            {
                return;
            }

            Frame.Navigate(typeof(RenamePage), device);
        }

        private void OnUnpairClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
            {
                return;
            }

            var device = menu.DataContext as Device;
            if (device == null)
            {
                return;
            }

            // Wired headsets are removed through the RPC interface instead of Device.Unpair, and
            // the same fixed key is passed to both tile removal and settings deletion; the return
            // keeps them away from the Bluetooth path below.
            if (device.AccessoryId == AccessoryId.WIRED_HEADSET_MONO)
            {
                DeviceHubWP.App.RpcInterface.RemoveWiredHeadset(false);

                TileManager.RemoveDeviceTile(0xFFFFFFFFFFFFFFFEUL);
                TileManager.UpdateApplicationTile();
                SettingsFactory.Delete(0xFFFFFFFFFFFFFFFEUL);

                return;
            }

            // Same as the mono case, but with the stereo flag and a different fixed key.
            if (device.AccessoryId == AccessoryId.WIRED_HEADSET_STEREO)
            {
                DeviceHubWP.App.RpcInterface.RemoveWiredHeadset(true);

                TileManager.RemoveDeviceTile(ulong.MaxValue);
                TileManager.UpdateApplicationTile();
                SettingsFactory.Delete(ulong.MaxValue);

                return;
            }

            Helper.EnableBluetooth();

            // Safe unpair is enabled for this address before the unpair request is issued.
            DeviceHubWP.App.RpcInterface.EnableSafeUnpair(device.BluetoothAddress, true);

            // The handler is attached before Unpair is called so that completion cannot be raised
            // before anyone is listening.
            device.UnpairCompleted += OnUnpairCompleted;
            device.Unpair();
        }

        private void OnUnpairCompleted(object sender, UnpairCompletedEventArgs e)
        {
            var device = sender as Device;
            if (device != null)
            {
                // Detaches itself so that a later unpair of the same device object does not run
                // this cleanup twice.
                device.UnpairCompleted -= OnUnpairCompleted;
            }

            // Uses the address carried in the event arguments, so cleanup still runs when the
            // sender is not a Device.
            TileManager.RemoveDeviceTile(e.BluetoothAddress);
            TileManager.UpdateApplicationTile();

            // The device's settings are deleted through the settings object and then through the
            // factory by address.
            var settings = SettingsFactory.ForDevice(e.BluetoothAddress);
            settings.Delete();
            SettingsFactory.Delete(e.BluetoothAddress);
        }

        private void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
            {
                return;
            }

            var device = menu.DataContext as Device;
            if (device == null)
            {
                return;
            }

            Helper.EnableBluetooth();

            device.Disconnect();
        }

        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
            {
                return;
            }

            var device = menu.DataContext as Device;
            if (device == null)
            {
                return;
            }

            Helper.EnableBluetooth();

            device.Connect();
        }

        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
            {
                return;
            }

            var device = menu.DataContext as Device;
            if (device == null)
            {
                return;
            }

            // Toggles pinning: a pinned device loses its tile, an unpinned one gets a tile built
            // from its address, accessory type and current connection state, and IsPinned is
            // updated to match.
            if (device.IsPinned)
            {

                TileManager.RemoveDeviceTile(device.BluetoothAddress);

                device.IsPinned = false;
            }
            else
            {
                TileManager.CreateOrUpdateDeviceTile(device.BluetoothAddress, (int)device.AccessoryId, device.IsConnected, null);

                device.IsPinned = true;
            }
        }

        private void OnHoldingPairedDevice(object sender, HoldingRoutedEventArgs e)
        {
            // Opens the flyout attached in markup to the held element; a sender that is not a
            // FrameworkElement would make the cast throw.
            FlyoutBase.ShowAttachedFlyout((FrameworkElement)sender);

        }

        void OnMapTapped(object sender, TappedRoutedEventArgs e)
        {
            // Builds the same string arguments each time and passes them to MapPage as the
            // navigation parameter.
            var args = new Dictionary<string, string>();

            args.Add("type", "toast");
            args.Add("target", "map");
            args.Add("lat", "60.17149");
            args.Add("lon", "24.8279959");
            args.Add("name", "Windows-Phone");
            args.Add("time", "2015-04-01T08:05:54.0567629+00:00");

            Frame.Navigate(typeof(MapPage), args);

        }

        public bool IsBluetoothOn
        {
            get
            {
                return _isBluetoothOn;
            }
            set
            {
                // Raises the change notification on every assignment, even when the value is
                // unchanged.
                _isBluetoothOn = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName]String propertyName = null)
        {
            // No exceptions can be caught here because debug output cannot be taken when in background transfer mode-see windows phone 8.1 background.
            if (Helper.IsBackgroundTask )
            {
                return;
            }

            // The handler is copied to a local first so that an unsubscription between the null
            // check and the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Bindings must be updated on the UI thread, and the radio state change that ends
                // up here may arrive on another thread.
                Execute.OnUiThread(() => handler(this,
                    new PropertyChangedEventArgs(propertyName)));
            }
        }

        /// <summary>
        /// Callback from the Bluetooth command interface; both arguments are ignored and only a
        /// trace line is written.
        /// </summary>
        public void CommandCompleted(int pvContext, int hrError)
        {
            Tracer.Trace("Bt radio should be on");
        }

        private void OnAppBarAddDeviceButtonClick(object sender, RoutedEventArgs e)
        {
            // Bluetooth is switched on before opening the add-device page.
            Helper.EnableBluetooth();

            Frame.Navigate(typeof(AddDevicePage));
        }

        private void OnAppBarAboutButtonClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(AboutPage));
        }

        private void OnAppBarLvtTestsButtonClick(object sender, RoutedEventArgs e)
        {
            Frame.Navigate(typeof(LvtTestsPage));
        }

        async private void OnAppBarLocationButtonClick(object sender, RoutedEventArgs e)
        {
            // Awaited inside an async void handler, so an exception from the settings navigation
            // is not passed back to the caller.
            await NavigationController.NavigateToLocationSettings();
        }
    }
}
