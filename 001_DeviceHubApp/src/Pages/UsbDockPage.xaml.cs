using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;
using DeviceHub.App.Utils;

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// The USB dock's page: its name, connection and firmware version, and the way to its
    /// firmware update.
    /// </summary>
    public sealed partial class UsbDockPage : Page
    {
        private NavigationHelper navigationHelper;
        private UsbDockDevice _device;

        public UsbDockPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// The parameter is a dictionary with the dock under "device".
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            _device = param["device"] as UsbDockDevice;

            if (_device != null)
            {
                this.DataContext = _device;
            }
            else
            {
                Tracer.Trace("Invalid USB dock as a parameter.");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);

            this.DataContext = null;
        }

        private void OnFirmwareUpdateClick(object sender, RoutedEventArgs e)
        {
            // The update page checks the dock's firmware against the app's package.
            UsbDockFirmwareUpdate.TryNavigateToUpdatePage("checkupdate", _device.UsbSerialNumber);
        }
    }
}
