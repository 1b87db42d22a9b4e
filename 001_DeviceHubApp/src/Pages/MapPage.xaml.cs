using Common.Models;
using System.Diagnostics;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using System.Threading.Tasks;
using System.ComponentModel;
using Utils;
using System.Globalization;
using Windows.System;
using Common.Utils;
using DeviceHub.App.Utils;

// The Basic Page item template is documented at http://go.microsoft.com/fwlink/?LinkID=390556

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// A basic page that provides characteristics common to most applications.
    /// </summary>
    public sealed partial class MapPage : Page
    {
        private readonly Common.NavigationHelper _navigationHelper;
        private readonly Common.ObservableDictionary _defaultViewModel = new Common.ObservableDictionary();
        private Device _device;

        /// <summary>
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public Common.ObservableDictionary DefaultViewModel
        {
            get { return this._defaultViewModel; }
        }

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation and 
        /// process lifetime management
        /// </summary>
        public Common.NavigationHelper NavigationHelper
        {
            get { return this._navigationHelper; }
        }

        public MapPage()
        {
            this.InitializeComponent();

            this._navigationHelper = new Common.NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this._navigationHelper.OnNavigatedTo(e);

            // Bind the selected device only.
            _device = e.Parameter as Device;
            // Removing before adding keeps exactly one subscription if this page is navigated to
            // again for the same device, so each change is handled once. The parameter must be a
            // Device; anything else leaves _device null.
            _device.PropertyChanged -= OnDevicePropertyChanged;
            _device.PropertyChanged += OnDevicePropertyChanged;
            // Same remove-then-add pattern keeps a single handler on the map across repeated
            // navigations.
            Map.MapEnabledChanged -= OnMapEnabledChanged;
            Map.MapEnabledChanged += OnMapEnabledChanged;

            DataContext = _device;
            
            SetLastSeenInfoEnabled();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Handlers come off before _device is cleared so a late event cannot reach a page
            // whose device is already null.
            Map.MapEnabledChanged -= OnMapEnabledChanged;
            _device.PropertyChanged -= OnDevicePropertyChanged;

            _device = null;
            DataContext = null;

            // The map is closed on every departure, so a later OnNavigatedTo relies on the map
            // working again after Close.
            Map.Close();

            this._navigationHelper.OnNavigatedFrom(e);
        }

        private void OnMapEnabledChanged(object sender, EventArgs e)
        {
            // Only the switch to disabled leaves the page; re-enabling does nothing here.
            if (!Map.IsMapEnabled)
            {
                // Go to the device list when map is disabled.
                Frame.GoBack();
            }
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DeviceState changes refresh the last-seen state; other property changes are
            // ignored.
            if (e.PropertyName == nameof(Device.DeviceState))
            {
                "Device.DeviceState changed".Trace();
                SetLastSeenInfoEnabled();
            }
        }

        /// <summary>
        /// The map shows the device: its type, whether it is connected and where it was last seen.
        /// The last seen place and time are shown while the device is not connected.
        /// </summary>
        private void SetLastSeenInfoEnabled()
        {
            Map.AccessoryId = _device.AccessoryId;
            Map.DeviceClass = _device.DeviceClass;
            Map.BackgroundBrush = _device.BubbleBrush;
            Map.IsConnected = _device.IsConnected;
            Map.TouchEnabled = true;
            Map.LastSeenInfo = _device.LastSeenInformation;
            Map.LastSeenInfoEnabled = !_device.IsConnected;
        }

        private async void OnMyLocationButtonClick(object sender, RoutedEventArgs e)
        {
            await Map.CenterMap();
        }

        private async void OnNavigateButtonClick(object sender, RoutedEventArgs e)
        {
            await LaunchMaps();
        }

        private async Task LaunchMaps()
        {
            "".Trace();

            // Without last-seen information the button does nothing and no app is launched.
            if (_device.IsLastSeenInformationAvailable)
            {
                // Invariant culture keeps a dot as the decimal separator, so 60.17 never becomes
                // "60,17" and breaks the comma between latitude and longitude.
                string lat = _device.LastSeenInformation.Geopoint.Position.Latitude.ToString(CultureInfo.InvariantCulture);
                string lon = _device.LastSeenInformation.Geopoint.Position.Longitude.ToString(CultureInfo.InvariantCulture);
                await Windows.System.Launcher.LaunchUriAsync(new Uri("directions://v1.0/?destination.latlon=" + lat + "," + lon));
            }
        }
    }
}
