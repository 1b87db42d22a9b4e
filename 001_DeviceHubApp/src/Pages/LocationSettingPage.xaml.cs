/*
 * Shows the app's stored location permission in a toggle. On arrival the toggle is set from
 * ApplicationSettings, and every later toggle stores the new value and passes it to
 * Helper.UpdateLocationUsageToService. NavigationHelper handles the back button and page state.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Utils;
using DeviceHub.App.Common;

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// The app's own location setting (phones before Windows 10): whether the app may use the
    /// phone's location. A change is saved and passed on to the accessory service.
    /// </summary>
    public sealed partial class LocationSettingPage : Page
    {
        private readonly NavigationHelper navigationHelper;
        /// <summary>
        /// False until the toggle has been set from the stored setting, and OnLocationToggled
        /// ignores toggles before then.
        /// </summary>
        private bool _initialized;

        public LocationSettingPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
            // Changing IsOn here can itself raise the toggled event, which is why _initialized is
            // set only after this line.
            LocationToggleSwitch.IsOn = new ApplicationSettings().IsLocationUsageAllowed;
            _initialized = true;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private void OnLocationToggled(object sender, RoutedEventArgs e)
        {
            if (!_initialized)
            {
                return;
            }

            var applicationSettings = new ApplicationSettings();
            // Stores the toggle's new value before the same value is passed on to the service.
            applicationSettings.IsLocationUsageAllowed = LocationToggleSwitch.IsOn;
            Helper.UpdateLocationUsageToService(applicationSettings, LocationToggleSwitch.IsOn);
        }
    }
}
