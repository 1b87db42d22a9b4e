using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Utils;
using Common.WirelessCharger;
using DeviceHub.App.Common;

namespace DeviceHub.App.WirelessCharger.Pages
{
    /// <summary>
    /// The wireless charger's page, opened on the pivot item the navigation names.
    /// </summary>
    public sealed partial class ChargerPage : Page
    {
        private NavigationHelper navigationHelper;
        private WirelessChargerDevice _device;

        public ChargerPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// The parameter is a dictionary with the charger under "device" and the name of the pivot
        /// item to show under "pivot".
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            _device = param["device"] as WirelessChargerDevice;

            object pivotName;
            if (param.TryGetValue("pivot", out pivotName))
            {
                // A name matching no pivot item leaves the default selection.
                foreach (PivotItem item in this.Pivot.Items)
                {
                    if (item.Name == pivotName as string)
                    {
                        this.Pivot.SelectedItem = item;
                    }
                }
            }

            if (_device != null)
            {
                this.DataContext = _device;
            }
            else
            {
                Tracer.Trace("Invalid wireless charger as a parameter.");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);

            this.DataContext = null;
        }
    }
}
