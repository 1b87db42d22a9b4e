using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;
using DeviceHubWP;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;
using static DeviceHubWP.App;

namespace DeviceHub.App.Pages
{
    public sealed partial class AddDevicePage
    {
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();

        private readonly NavigationHelper navigationHelper;
        private DeviceDiscovery _discovery;
        private DispatcherTimer _discoveryTimer;
        /// <summary>
        /// The value is in milliseconds: discovery ends automatically after 30 seconds.
        /// </summary>
        private double _discoveryTimerInterval = 30000;
        private DispatcherTimer _helpTimer;
        /// <summary>
        /// The value is in milliseconds: the help link appears after 5 seconds of searching.
        /// </summary>
        private double _helpTimerInterval = 5000;
        private bool _isPairingOngoing;
        private BaseDevice _pairedDevice;
        private bool _isNavigated;

        public AddDevicePage()
        {
            Tracer.Trace(">>>");
            this.InitializeComponent();

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            // Create the Discovery timer.
            _discoveryTimer = new DispatcherTimer();
            _discoveryTimer.Interval = TimeSpan.FromMilliseconds(_discoveryTimerInterval);
            _discoveryTimer.Tick += _discoveryTimer_Tick;

            // Create the Help timer
            _helpTimer = new DispatcherTimer();
            _helpTimer.Interval = TimeSpan.FromMilliseconds(_helpTimerInterval);
            _helpTimer.Tick += _helpTimer_Tick;

            Window.Current.VisibilityChanged += OnWindowVisibilityChanged;

            var statusBar = StatusBar.GetForCurrentView();
            // The returned operation is not awaited, so the constructor does not wait for the
            // status bar to show.
            statusBar.ShowAsync();
        }

        private void OnWindowVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            // Discovery pauses while the app is hidden and resumes when it is shown again. This
            // handler is removed in OnNavigatedFrom so a page the user has left does not restart
            // discovery.
            if (e.Visible)
            {
                Tracer.Trace("Window visible.");
                // Start discovery.
                StartDiscovery();
            }
            else
            {
                Tracer.Trace("Window not visible.");
                StopDiscovery();
            }
        }

        private void _discoveryTimer_Tick(object sender, object e)
        {
            Tracer.Trace(">>>");
            StopDiscovery();
        }

        private void StartDiscovery()
        {
            Tracer.Trace(">>>");

            // This guard stops a second inquiry from starting, which would also attach the
            // collection handler twice and restart both timers.
            if (!_discovery.IsInquiryOngoing)
            {
                _discovery.DiscoveredDevices.CollectionChanged += DiscoveredDevices_CollectionChanged;

                DiscoveredDevicesList.Visibility = Visibility.Visible;
                DiscoveryProgressBar.Visibility = Visibility.Visible;

                // start the help timer.
                if (_helpTimer.IsEnabled)
                {
                    _helpTimer.Stop();
                }
                _helpTimer.Start();

                // Start the discovery timer
                if (_discoveryTimer.IsEnabled)
                {
                    _discoveryTimer.Stop();
                }
                _discoveryTimer.Start();

                // The inquiry is started last, after the handler is attached and the timers are
                // running, so no early result is missed.
                _discovery.Inquire();
            }
            else
            {
                Tracer.Trace("Inquiry already ongoing");
            }
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Stop discovery.
        /// </summary>
        /// <param name="isDelayed">If true, the inquiry will wait for 3 seconds before stopping; otherwise, the inquiry will stop immediately.</param>
        private async void StopDiscovery(bool isDelayed = false)
        {
            Tracer.Trace(">>>");

            // Detaching first means no further additions can hide the progress bar after discovery
            // has been stopped. The same handler may already be detached, since the navigation
            // cleanup and the timer tick both call this method.
            _discovery.DiscoveredDevices.CollectionChanged -= DiscoveredDevices_CollectionChanged;

            DiscoveryProgressBar.Visibility = Visibility.Collapsed;
            _discoveryTimer.Stop();
            if (_discovery.DiscoveredDevices.Count == 0)
            {
                DiscoveredDevicesList.Visibility = Visibility.Collapsed;
                NoAccessoryFoundTextBlock.Visibility = Visibility.Visible;
            }

            // device discovery classlib and BluetoothConnectionService seem to have a race condition.
            // very quick disappear and re-appear of accessories that are still listed in our settings as paired
            // was causing discovery to nuke the data for those accessories from our database before the BT connection could grab the
            // accessory info from our database for attempted reconnect. Small delay here.
            if (isDelayed)
            {
                int delayInMilliseconds = 3000;
                Tracer.Trace("Delaying discovery stop by " + delayInMilliseconds + " milliseconds.");
                // The inquiry keeps running during this wait. Because the method is async void,
                // callers return before the stop happens, and any exception here goes to the
                // dispatcher rather than to them.
                await System.Threading.Tasks.Task.Delay(delayInMilliseconds);
            }

            // check that this page is still visible as the first conditional inside
            // the event handler may not have been hit if the user managed to navigate too quickly away.
            // The page's content is still in the backstack and visible, that's why we're checking that the page is still visible.
            if (!_isNavigated)
            {
                Tracer.Trace("Stopping inquiry.");
                _discovery.StopInquiry();
            }
            else
            {
                Tracer.Trace("Not stopping inquiry as currently (back) in discovery view.");
            }
            Tracer.Trace("<<<");
        }


        private void _helpTimer_Tick(object sender, object e)
        {
            // The timer is stopped at once so it fires a single time for each discovery start.
            _helpTimer.Stop();
            CantFindAccessoryTextBlock.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation and process lifetime management
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Tracer.Trace(">>>");
            this.navigationHelper.OnNavigatedTo(e);

            // The radio's connection manager both runs the inquiry and reports what it finds;
            // only accessories the service knows are listed.
            var connectionManager = Helper.BtConnectionManager;
            _discovery = new DeviceDiscovery(connectionManager, connectionManager);
            _discovery.IsSupportedDevice = FilterOutNonLumiaAccessories;
            DiscoveredDevicesList.ItemsSource = _discovery.DiscoveredDevices;

            StartDiscovery();
            Tracer.Trace("<<<");
        }

        private void OnNearbyAccessoryTapped(object sender, TappedRoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            var device = element == null ? null : element.DataContext as BaseDevice;
            if (device == null || _isPairingOngoing)
            {
                return;
            }

            // The page goes back once the accessory shows up as paired (NavigationController).
            _isPairingOngoing = true;
            NavigationController.WaitForDevicePairing(device.BluetoothAddress);
            device.InAppPairingCompleted += OnPairingCompleted;
            device.Pair();
        }

        private void OnPairingCompleted(object sender, PairingCompletedEventArgs e)
        {
            var device = (BaseDevice)sender;
            device.InAppPairingCompleted -= OnPairingCompleted;
            _isPairingOngoing = false;

            // On success the phone's service writes the accessory's device file, and the navigation
            // controller opens its first-time setup (or goes back) once it shows up as paired. A
            // refused pairing opens the error page of the accessory's kind.
            if (e.HResult == 0)
            {
                _pairedDevice = device;
                return;
            }

            Tracer.Trace("Pairing failed: " + e.HResult.ToString("X"));
            var parameters = new Dictionary<string, object>
            {
                { "device", device.AccessoryId },
                { "command", e.Name },
            };
            if (device.AccessoryId == AccessoryId.WirelessCharger)
            {
                Frame.Navigate(typeof(WirelessCharger.Pages.PairingErrorPage), parameters);
            }
            else
            {
                Frame.Navigate(typeof(TreasureTag.Pages.PairingErrorPage), parameters);
            }
        }

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        private async void DeviceInAppPairingCompleted(object sender, PairingCompletedEventArgs e)
        {
            Tracer.Trace(">>>");
            var device = sender as BaseDevice;
            if (device != null)
            {
                // Save the paired device reference.
                _pairedDevice = device;
                if (e.FirstTimeUse)
                {
                    // The user is paring the device for the first time.
                    var dialog = new MessageDialog(LocalizationManager.GetString("PairingRequestFirstTimeUseMessage"),
                        LocalizationManager.GetString("PairingRequestTitle"));
                    dialog.Commands.Add(new UICommand(LocalizationManager.GetString("OKButtonLabel"),
                        delegate { device.Pair(); }));
                    var asyncOperation = dialog.ShowAsync();
                    await asyncOperation;
                }
                else
                {
                    device.Pair();
                }
            }
            Tracer.Trace("<<<");
        }

        private void DiscoveredDevices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Tracer.Trace("Device count is: " + _discovery.DiscoveredDevices.Count);

            // found an accessory.
            if (_discovery.DiscoveredDevices.Count > 0)
            {
                // Only the progress bar is hidden here; the discovery timer keeps running until it
                // stops the inquiry.
                DiscoveryProgressBar.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _isNavigated = false;
            Tracer.Trace(">>>");

            // Unsubscribing comes first so that a visibility change during teardown cannot restart
            // discovery.
            Window.Current.VisibilityChanged -= OnWindowVisibilityChanged;

            // Stop the help visibility timer.
            _helpTimer.Stop();
            // Both timers are stopped so that a tick after leaving the page cannot touch this
            // page's controls.
            _discoveryTimer.Stop();

            // Remove the event handler.
            _discovery.DiscoveredDevices.CollectionChanged -= DiscoveredDevices_CollectionChanged;

            this.navigationHelper.OnNavigatedFrom(e);

            // We always need to clean up upon page leaving, including cases where the user uses OS navigation from Add Device.
            NavigationController.WaitForDevicePairing(0);

            // Remove the spurious Add Device page from back stack if needed.
            if (_pairedDevice != null && FirstTimeUse.IsFirstTimeUseFlowSupported(_pairedDevice) && FirstTimeUse.IsFirstTime(_pairedDevice.BluetoothAddress))
            {
                // This assumes the last back stack entry is the Add Device page. LastOrDefault
                // gives null on an empty stack, so Remove then finds nothing to remove.
                Frame.BackStack.Remove(Frame.BackStack.LastOrDefault());
            }

            StopDiscovery();

            Tracer.Trace("<<<");
        }

        private bool FilterOutNonLumiaAccessories(string name)
        {
            foreach (var accessory in DeviceHubWP.App.ServiceConfiguration.KnownDevices.Values)
            {
                // Both strings are lowercased so that matching ignores case. Any known name that
                // appears inside the accessory name counts as a match.
                if (name.ToLower().Contains(accessory.ToLower()))
                {
                    return true;
                }
            }
            // An empty list of known devices makes every name fail this check.
            return false;
        }

        private void OnRetryButtonButtonClick(object sender, RoutedEventArgs e)
        {
            this.RetryButton.Visibility = Visibility.Collapsed;
            this.NoAccessoryFoundTextBlock.Visibility = Visibility.Collapsed;
            DiscoveredDevicesList.Visibility = Visibility.Visible;

            // StartDiscovery restarts the timers, reattaches the collection handler and checks
            // whether an inquiry is already running.
            StartDiscovery();
        }

        private void OnCantFindAccessoryTextTapped(object sender, TappedRoutedEventArgs e)
        {
            Tracer.Trace(">>>");
            // stop discovery
            StopDiscovery();

            // navigate to help page.
            Frame.Navigate(typeof(PairingHelpPage));
        }


        private void OnScrollViewerPointerCaptureLost(object sender, PointerRoutedEventArgs e)
        {
            Tracer.Trace(">>>");
            // When a scroll or drag gesture ends, a stopped inquiry is restarted and given a fresh
            // timeout.
            if (!_discovery.IsInquiryOngoing)
            {
                _discovery.Inquire();

                if (_discoveryTimer.IsEnabled)
                {
                    _discoveryTimer.Stop();
                }
                _discoveryTimer.Start();
            }
            Tracer.Trace("<<<");
        }
   }
}
