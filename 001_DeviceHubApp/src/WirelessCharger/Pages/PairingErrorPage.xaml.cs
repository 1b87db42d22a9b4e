using System.Collections.Generic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Utils;
using DeviceHub.App.Common;

namespace DeviceHub.App.WirelessCharger.Pages
{
    /// <summary>
    /// The wireless charger's pairing help: someone else has paired the charger, and it can be
    /// reset.
    /// </summary>
    public sealed partial class PairingErrorPage : Page
    {
        private readonly NavigationHelper _navigationHelper;

        public PairingErrorPage()
        {
            InitializeComponent();

            this._navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this._navigationHelper; }
        }

        /// <summary>
        /// The parameter is a dictionary with the charger's name under "command".
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this._navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            var accessoryName = (string)param["command"];

            SomeoneUsingText.Text = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubMyrskySomeonePairedText"), accessoryName);
            YouCanResetText.Text = LocalizationManager.GetString("NLNokiaDeviceHubResetWLCText");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this._navigationHelper.OnNavigatedFrom(e);
        }
    }
}
