using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using DeviceHub.App.Common;
using DeviceHub.App.Pages;
using DeviceHub.App.TreasureTag.ViewModels;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using DeviceHub.Tasks.Tiles;
using Windows.Devices.Geolocation;
using Common.Models;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using Common.Converters;
using DeviceHub.App.TreasureTag.UserControls;
using Windows.UI.Core;

namespace DeviceHub.App.TreasureTag.Pages
{
    public sealed partial class TreasureTagPage
    {
        private readonly NavigationHelper _navigationHelper;
        private TreasureTagDevice _treasureTagDevice;
        private IDeviceSettings _settings;
        public TreasureTagPageViewModel ViewModel { get; set; }

        private static readonly PropertyToAppBarStringConverter AppBarStringConverter = new PropertyToAppBarStringConverter();

        public TreasureTagPage()
        {
            InitializeComponent();

            _navigationHelper = new NavigationHelper(this);
            _navigationHelper.LoadState += NavigationHelper_LoadState;
            _navigationHelper.SaveState += NavigationHelper_SaveState;

            Loaded += TreasureTagPage_Loaded;
        }

        /// <summary>
        /// The parameter is a dictionary holding the tag under "device". The page, its controls and
        /// the view model are set up for that tag; handlers are removed before they are added, so a
        /// cached page shown again (back from the map or the quiet zones) keeps one of each.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            _treasureTagDevice = param["device"] as TreasureTagDevice;
            if (_treasureTagDevice == null)
            {
                Tracer.Trace("Invalid treasure tag device as a parameter.");
                return;
            }

            _settings = SettingsFactory.ForDevice(_treasureTagDevice.BluetoothAddress);
            if (ViewModel == null || ViewModel.TreasureTagDevice != _treasureTagDevice)
            {
                ViewModel = new TreasureTagPageViewModel(_treasureTagDevice);
            }
            DataContext = ViewModel;

            ConfigureTagSettingsBar.TreasureTagDevice = _treasureTagDevice;
            UseTagMainBar.Settings = _settings;

            foreach (var playControl in new[] { UseTagPlayControl, FindTagPlayControl })
            {
                playControl.AccessoryId = _treasureTagDevice.AccessoryId;
                playControl.PlayingStartedAction = TagPlayingStarted;
                playControl.PlayingCompletedAction = TagPlayingCompleted;
            }

            Map.AccessoryId = _treasureTagDevice.AccessoryId;
            Map.TagIcon = _settings.TagIcon;
            Map.IsConnected = _treasureTagDevice.IsConnected;
            Map.BackgroundBrush = _treasureTagDevice.BubbleBrush;
            Map.LastSeenInfo = _treasureTagDevice.LastSeenInformation;

            ViewModel.PropertyChanged -= OnAppBarSourcePropertyChanged;
            ViewModel.PropertyChanged += OnAppBarSourcePropertyChanged;
            _treasureTagDevice.PropertyChanged -= OnAppBarSourcePropertyChanged;
            _treasureTagDevice.PropertyChanged += OnAppBarSourcePropertyChanged;
            _treasureTagDevice.PropertyChanged -= OnTreasureTagDevicePropertyChanged;
            _treasureTagDevice.PropertyChanged += OnTreasureTagDevicePropertyChanged;
            Map.MapStatusChanged -= Map_MapStatusChanged;
            Map.MapStatusChanged += Map_MapStatusChanged;
            Window.Current.VisibilityChanged -= WindowVisibilityChanged;
            Window.Current.VisibilityChanged += WindowVisibilityChanged;

            // The quiet zones follow the phone's Wi-Fi state.
            WifiHelper.Init();

            SetValueCardPlayButton();
            UpdateAppBar();
            CheckUserConsent();
            InitDeviceDelayed();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Window.Current.VisibilityChanged -= WindowVisibilityChanged;
            ConfigureTagSettingsBar.ManageQuietZone -= OnConfigureTagSettingsBarManageQuietZone;

            if (_treasureTagDevice != null)
            {
                _treasureTagDevice.PropertyChanged -= OnTreasureTagDevicePropertyChanged;
                _treasureTagDevice.PropertyChanged -= OnAppBarSourcePropertyChanged;
                ViewModel.PropertyChanged -= OnAppBarSourcePropertyChanged;
                Map.MapStatusChanged -= Map_MapStatusChanged;

                // The map is closed before the trip to MapPage already, and on every other way out
                // here.
                if (e.SourcePageType != typeof(MapPage))
                {
                    Map.Close();
                }
            }

            _navigationHelper.OnNavigatedFrom(e);
        }

        private void OnAppBarSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAppBar();
        }

        /// <summary>
        /// The app bar follows the tag: the mute button's text and whether it can be used, whether
        /// the tag can be disconnected, and the pin button's text.
        /// </summary>
        private void UpdateAppBar()
        {
            AppBarMuteButton.Label = (string)AppBarStringConverter.Convert(ViewModel.IsMuted, typeof(string), "MuteUnmute", null);
            AppBarMuteButton.IsEnabled = ViewModel.IsManualMuteUnMuteEnabled;
            AppBarDisconnectButton.IsEnabled = _treasureTagDevice.IsConnected;
            AppBarPinButton.Label = (string)AppBarStringConverter.Convert(_treasureTagDevice.IsPinned, typeof(string), "Pin", null);
        }

        private void TreasureTagPage_Loaded(object sender, RoutedEventArgs e)
        {
            SetNoConsentDialog();
        }

        private void SetNoConsentDialog()
        {
            // Positions the consent dialog to start at the vertical offset of UseBubble within
            // LayoutRoot. It depends on layout having run, so it is repeated on load, on bubble
            // resize and on connection changes.
            MatrixTransform bubbleTransform = UseBubble.TransformToVisual(LayoutRoot) as MatrixTransform;
            NoConsentDialog.ControlMargin = new Thickness(0.0, bubbleTransform.Matrix.OffsetY, 0.0, 0.0);
        }

        private void OnMapTapped(object sender, TappedRoutedEventArgs e)
        {
            if (Map.IsMapEnabled)
            {
                Map.Close();

                // The page is cached before navigating so that coming back to it keeps its state
                // and selected pivot. The map is closed first and navigation happens only while
                // the map is enabled.
                NavigationCacheMode = NavigationCacheMode.Enabled;
                Helper.NavigateTo(typeof(MapPage), ViewModel.TreasureTagDevice);
            }
        }

        private void OnConfigureTagSettingsBarManageQuietZone(object sender, EventArgs e)
        {
            if (_settings.IsQuietZoneEnabled)
            {
                // Don't go to the quiet zone setting screen if user
                // does not have any paired TT devices.
                var addresses = TreasureTagsHelper.GetAllTreasureTagAddresses();
                // A null list and an empty list are treated the same: no navigation happens.
                if (addresses == null || addresses.Count <= 0)
                {
                    return;
                }
                // Same caching as the map navigation, so returning from the quiet zone page
                // restores this page.
                NavigationCacheMode = NavigationCacheMode.Enabled;
                Frame.Navigate(typeof(QuietZonePage), _treasureTagDevice);
            }
        }

        #region Find Pivot Related

        /// <summary>
        /// The tag can be played only while it is connected and has a value card.
        /// </summary>
        private void SetValueCardPlayButton()
        {
            var isEnabled = _treasureTagDevice.IsConnected && _treasureTagDevice.ValueCardType != ValueCardType.NoValueCard;
            UseTagPlayControl.IsEnabled = isEnabled;
            FindTagPlayControl.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Called when Find button is clicked in WP8 UseCard user control.
        /// Toggles the finding
        /// </summary>
        public void UseCardFindButtonClicked()
        {
            // Buttons should not be available to be clicked if device is not connected
            // and cardtype is 0 or there is connecting operation going on.
            if (ViewModel.TreasureTagDevice.IsConnected
                && !ViewModel.IsConnecting)
            {
                // Toggles the alert flag on the UI thread, and only while connected and not
                // connecting.
                Execute.OnUiThread(() =>
                {
                    if (ViewModel.IsTagAlertActive)
                    {
                        ViewModel.IsTagAlertActive = false;
                    }
                    else
                    {
                        ViewModel.IsTagAlertActive = true;
                    }
                });
            }
        }

        /// <summary>
        /// Called when find UI is completed (user clicks X to stop in WP8 UseCard user control,
        /// 30 sec timeout, or card type is set to 0 (or Settings -> Find state is set to stopFinding).
        /// </summary>
        public void UseCardCompleted()
        {
            Tracer.Trace("set false");
            ViewModel.IsTagAlertActive = false;
        }

        #endregion

        /// <summary>
        /// TagPlayingStarted and TagPlayingCompleted are called when tag is played to show Sound I/O notification
        /// </summary>
        public void TagPlayingStarted()
        {
            // Sound is shown as playing only while the tag is connected and no connect is in
            // progress. Otherwise the alert flag and swing animation are cleared.
            if (ViewModel.TreasureTagDevice.IsConnected && !ViewModel.IsConnecting)
            {
                Execute.OnUiThread(() =>
                {
                    // mark Sound I/O setting as ON when Tag starts finding
                    ViewModel.IsTagAlertActive = true;

                    // animate icon whenever Sound I/O is detected
                    Map.SwingAnimation = true;
                });
            }
            else
            {
                Execute.OnUiThread(() =>
                {
                    ViewModel.IsTagAlertActive = false;
                    Map.SwingAnimation = false;
                });
            }
        }

        /// <summary>
        /// TagPlayingStarted and TagPlayingCompleted are called when tag is played to show Sound I/O notification
        /// </summary>
        public void TagPlayingCompleted()
        {
            Execute.OnUiThread(() =>
            {
                // mark Sound I/O setting as OFF when Tag stops finding
                ViewModel.IsTagAlertActive = false;

                // stop animating the icon
                Map.SwingAnimation = false;
            });
        }

        private void OnPinClick(object sender, RoutedEventArgs e)
        {
            if (_treasureTagDevice != null)
            {
                // IsPinned is flipped only after the tile call returns, so if that call throws,
                // the flag still matches the tile.
                if (_treasureTagDevice.IsPinned)
                {
                    TileManager.RemoveDeviceTile(_treasureTagDevice.BluetoothAddress);
                    _treasureTagDevice.IsPinned = false;
                }
                else
                {
                    // Pinning passes the current connection state so the new tile shows it.
                    TileManager.CreateOrUpdateDeviceTile(_treasureTagDevice.BluetoothAddress,
                                                         (int)_treasureTagDevice.AccessoryId,
                                                         _treasureTagDevice.IsConnected);
                    _treasureTagDevice.IsPinned = true;
                }
            }
        }

        private void OnDisconnectClick(object sender, RoutedEventArgs e)
        {
           ViewModel.Disconnect();
        }

        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Connect();
        }

        private async void OnMuteUnmuteClick(object sender, RoutedEventArgs e)
        {
            await ViewModel.OnMuteTapped();

            // need to re-create the tile so DraggableTile can get the new content.
            TileManager.CreateOrUpdateDeviceTile(_treasureTagDevice.BluetoothAddress, 
                (int)_treasureTagDevice.AccessoryId, 
                _treasureTagDevice.IsConnected,
                null,
                CreateTileOptions.Update);
        }

        #region NavigationHelper registration

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation. Setting the
        /// NavigationCacheMode property in the ViewModel allows the page to be cached for
        /// fast navigation back to the page. Doing so may result in additional memory
        /// using of memory.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return _navigationHelper; }
        }

        #endregion

        #region NavigationHelper event handlers

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
            // On a first visit there is no saved state, so the pivot keeps its default item.
            if (e.PageState == null || e.PageState.Count <= 0)
            {
                return;
            }

            var pivot = e.PageState["pivot"] as string;
            if (pivot != null)
            {
                // The key is removed once read, so a later load without a new save does not
                // reapply an old pivot.
                e.PageState.Remove("pivot");
                if (pivot == Configure.Name)
                {
                    Pivot.SelectedItem = Configure;
                }
                if (pivot == Use.Name)
                {
                    Pivot.SelectedItem = Use;
                }
                if (pivot == Find.Name)
                {
                    Pivot.SelectedItem = Find;
                }
            }
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
            if (Pivot.SelectedItem != null)
            {
                // Stores the PivotItem name, matching Configure, Use or Find by name in LoadState.
                e.PageState["pivot"] = (Pivot.SelectedItem as PivotItem).Name;
            }
        }

        #endregion

        #region appbar eventhandlers

        private async void OnAppBarRemoveClicked(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself in ResetSettings, so a repeated Remove click before
            // completion adds it a second time, and cleanup then runs twice.
            _treasureTagDevice.UnpairCompleted += ResetSettings;
            _treasureTagDevice.Unpair();
        }

        /// <summary>
        /// Order matters: tile and per-device settings are removed before navigating away. Then the
        /// page goes back if it can, otherwise to MainPage, so it never stays on a removed tag.
        /// </summary>
        private void ResetSettings(object sender, UnpairCompletedEventArgs e)
        {
            _treasureTagDevice.UnpairCompleted -= ResetSettings;

            // Remove excess tiles and settings.
            TileManager.RemoveDeviceTile(e.BluetoothAddress);
            // Both the settings object's own data and the factory's entry for this address are
            // deleted.
            AccessorySettings settings = SettingsFactory.ForDevice(e.BluetoothAddress);
            settings.Delete();
            SettingsFactory.Delete(e.BluetoothAddress);

            if (NavigationHelper.CanGoBack())
            {
                NavigationHelper.GoBack();
            }
            else
            {
                Frame.Navigate(typeof(MainPage));
            }
        }

        #endregion appbar eventhandlers


        #region Consent check svc

        /// <summary>
        /// Rechecks Bluetooth state and consent each time the window becomes visible, since the
        /// user may have just changed settings and returned.
        /// </summary>
        private void WindowVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            if (e.Visible)
            {
                // Ensure that the Bluetooth capability of the device is on.
                if (!Helper.IsBluetoothOn)
                {
                    Helper.EnableBluetooth();
                }

                CheckUserConsent();
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it or catch its exceptions. The two try blocks keep
        /// lookup failures from escaping. Does nothing until ViewModel and its device are set.
        /// </summary>
        private async void CheckUserConsent()
        {
            if (ViewModel != null && ViewModel.TreasureTagDevice != null)
            {
                // The instantiating of the BluetoothLEDevice is usually done during discovery so if we're checking
                // in real cold start or from first page (bypassing discovery, e.g. pin to start or just tile),
                // we need to wait in order to get the right result from below code snippet.
                if (!Helper.IsBluetoothOn)
                {
                    // Gives Bluetooth time to come up after EnableBluetooth before the LE lookup.
                    // Without the wait, a cold start or tile launch can fail the lookup and
                    // wrongly show the consent dialog.
                    await Task.Delay(2000);
                }

                // Because the (v2) TT device object may have not yet been discovered, (e.g. initial scan not completed),
                // we don't have any BLE device connection information available.
                BluetoothLEDevice device = null;
                // This flag, not the device reference, decides which branch runs. A call that
                // completes but returns null still counts as success and goes on to the access
                // check.
                bool gotBluetoothLeDevice = false;
                try
                {
                    device = await BluetoothLEDevice.FromBluetoothAddressAsync(ViewModel.TreasureTagDevice.BluetoothAddress);
                    gotBluetoothLeDevice = true;
                }
                catch (Exception ex)
                {
                    Tracer.Trace("Failed to get Bluetooth LE device, this is expected if user consent has not been prompted. Exception: " + ex.ToString());
                }

                if (gotBluetoothLeDevice)
                {
                    var debugMsg = "LE device is null";
                    if (device != null)
                    {
                        debugMsg = "LE device is not null";
                    }

                    Tracer.Trace("Got LE device. " + debugMsg);

                    // The consent is unknown by default.
                    DeviceAccessStatus accessStatus = DeviceAccessStatus.Unspecified;
                    try
                    {
                        var deviceId = String.Empty;

                        // A null device is valid here. The ID then comes from stored settings, and
                        // if that is empty too, no access check is made.
                        if (device != null)
                        {
                            // The device was retrieved with the static FromBluetoothAddressAsync method.
                            // Read the device id directly from the regular property.
                            deviceId = device.DeviceId;
                        }
                        else
                        {
                            // The device was instantiated by the object constructor.
                            // We need to use a different property to read the device id.
                            deviceId = SettingsFactory.ForDevice(ViewModel.TreasureTagDevice.BluetoothAddress).DeviceId;
                        }

                        if (!String.IsNullOrEmpty(deviceId))
                        {
                            DeviceAccessInformation accessInfo = DeviceAccessInformation.CreateFromId(deviceId);
                            if (accessInfo != null)
                            {
                                // Read the current user consent to access the Bluetooth device.
                                accessStatus = accessInfo.CurrentStatus;

                                Tracer.Trace("Access status is: " + Enum.GetName(typeof(DeviceAccessStatus), accessStatus));
                            }
                            else
                            {
                                Tracer.Trace("Access information is null.");
                            }
                        }
                        else
                        {
                            Tracer.Trace("No Bluetooth device ID available, cannot create access information.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracer.Trace("Failed to get access information. Exception: " + ex.ToString());
                    }

                    // Fail-closed default: if the ID is empty, access info is null, or either
                    // lookup throws, the status stays Unspecified and this switch shows the
                    // Bluetooth-settings dialog. Only Allowed hides the dialog.
                    switch (accessStatus)
                    {
                        case DeviceAccessStatus.Allowed:
                            NoConsentDialog.Visibility = Visibility.Collapsed;
                            break;
                        // A user denial points to the privacy page for custom devices. System
                        // denial and unknown status share the Bluetooth pairing page below.
                        case DeviceAccessStatus.DeniedByUser:
                            // Prompt the user to change privacy settings in Windows Settings.
                            NoConsentDialog.Text = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubBLEfailedDialogInfoText"),
                                ViewModel.TreasureTagDevice.DisplayName);
                            NoConsentDialog.SettingsUri = "ms-settings:privacy-customdevices";
                            NoConsentDialog.ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubSettingsButtonText");
                            NoConsentDialog.Visibility = Visibility.Visible;
                            break;
                        case DeviceAccessStatus.DeniedBySystem:
                        case DeviceAccessStatus.Unspecified:
                            // Presumably device missing from Bluetooth settings.
                            NoConsentDialog.Text = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubBluetoothFixText"),
                                ViewModel.TreasureTagDevice.DisplayName);
                            NoConsentDialog.SettingsUri = "ms-settings-bluetooth:";
                            NoConsentDialog.ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubSettingsButtonText");
                            NoConsentDialog.Visibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // This means BluetoothLEDevice.FromBluetoothAddressAsync() raised an exception.
                    NoConsentDialog.Text = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubBluetoothFixText"),
                        ViewModel.TreasureTagDevice.DisplayName);
                    NoConsentDialog.SettingsUri = "ms-settings-bluetooth:";
                    NoConsentDialog.ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubSettingsButtonText");
                    NoConsentDialog.Visibility = Visibility.Visible;
                }

                // Update connectivity status of dialog.

                await ViewModel.TreasureTagDevice.RefreshUserConsent();
            }
        }

        private void UseBubble_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetNoConsentDialog();
        }

        #endregion


        #region UI polling / event listeners to keep it up to day
        private void Map_MapStatusChanged(object sender, StatusChangedEventArgs e)
        {
            _treasureTagDevice.UpdateFindBubbleTexts();
        }

        private void OnTreasureTagDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both card type and device state affect the play button and whether manual mute is
            // allowed. A connection change can alter firmware update availability and the bubble
            // layout.
            if (e.PropertyName == "ValueCardType" || e.PropertyName == "DeviceState")
            {
                SetValueCardPlayButton();
                ViewModel.UpdateManualMuteUnMuteEnabled();
            }
            else if (e.PropertyName == "ConnectionState")
            {
                ViewModel.TreasureTagDevice.UpdateFirmwareUpdateAvailability();
                SetNoConsentDialog();
            }
        }
        #endregion

        private void OnAppBarFWUpdateClicked(object sender, RoutedEventArgs e)
        {
            var navParams = new Dictionary<string, Object>();
            navParams.Add("device", _treasureTagDevice);
            Frame.Navigate(typeof(TTFirmwareUpdatePage), navParams);
        }

        private async void InitDeviceDelayed()
        {
            // Delays device Init by 500 ms. The quiet zone handler is attached only after Init, so
            // taps on it before then are ignored.
            await Task.Delay(500);
            _treasureTagDevice.Init();
            ConfigureTagSettingsBar.ManageQuietZone += OnConfigureTagSettingsBarManageQuietZone;
        }
    }
}
