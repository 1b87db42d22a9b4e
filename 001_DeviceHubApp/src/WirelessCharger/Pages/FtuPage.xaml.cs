using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;

namespace DeviceHub.App.WirelessCharger.Pages
{
    /// <summary>
    /// The wireless charger's first-time use: done hands the charger back to the navigation
    /// controller, which opens its page.
    /// </summary>
    public sealed partial class FtuPage : Page
    {
        private NavigationHelper navigationHelper;
        private Device _device;

        public FtuPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// The parameter is the charger itself.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            _device = e.Parameter as Device;

            if (_device != null)
            {
                this.DataContext = _device;
            }
            else
            {
                Tracer.Trace("Device is null.");
            }
        }

        /// <summary>
        /// Back from the next page does not return to the first-time use.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
            Helper.RemovePageFromBackStack(this);
        }

        private void OnDoneButtonClick(object sender, RoutedEventArgs e)
        {
            if (_device != null)
            {
                FirstTimeUse.SetFtuStarted(_device.BluetoothAddress);
            }

            DeviceHubWP.App.NavigationController.OnFtuCompleted(_device);
        }
    }
}
