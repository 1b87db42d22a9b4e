/*
 * Shows the error page for an accessory that could not be paired and offers a route to reset help.
 * OnNavigatedTo reads the accessory id and name from the navigation parameter, then fills the
 * image and localized texts. Both the button click and the tap path end in HowToReset_Tapped,
 * which forwards the accessory id to ResetHelpPage.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Common;
using Common.Utils;
using DeviceHub.App.Common;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Input;

namespace DeviceHub.App.TreasureTag.Pages
{
    public sealed partial class PairingErrorPage
    {
        private AccessoryId _accessoryId;
        private string _accessoryName;

        private readonly NavigationHelper _navigationHelper;

        public PairingErrorPage()
        {
            InitializeComponent();

            this._navigationHelper = new NavigationHelper(this);
            this._navigationHelper.LoadState += NavigationHelper_LoadState;
            this._navigationHelper.SaveState += NavigationHelper_SaveState;
            
            // Binding to the page itself exposes NavigationHelper to the markup.
            DataContext = this;
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            this._navigationHelper.OnNavigatedTo(e);

            // The parameter must be a dictionary holding both "device" and "command"; otherwise
            // the indexing below throws.
            var param = e.Parameter as Dictionary<string, object>;
            _accessoryId = (AccessoryId)param["device"];
            // The "command" entry carries the accessory name shown in the message.
            _accessoryName = (string)param["command"];

            // Any other accessory id keeps the image set in markup.
            if (_accessoryId == AccessoryId.TreasureTagReal)
                ErrorImage.Source = new BitmapImage(new Uri("ms-appx:///Assets/VisualAssets/Error_Tutorial_Treasure_Tag_Mini_Intro.png"));

            var someoneString = LocalizationManager.GetString("NLNokiaDeviceHubTreasureTagSomeonePairedText");
            SomeoneUsingText.Text = string.Format(someoneString, _accessoryName);

            YouCanResetText.Text = LocalizationManager.GetString("NLNokiaDeviceHubTreasureTagYouCanResetText");
        }
        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // Detaches the click handler when leaving the page.
            HowToResetButton.Click -= OnHowToResetButton_Click;

            this._navigationHelper.OnNavigatedFrom(e);
        }

        public NavigationHelper NavigationHelper
        {
            get { return this._navigationHelper; }
        }

        /// <summary>
        /// No state is restored, so the page relies entirely on the navigation parameter.
        /// </summary>
        private static void NavigationHelper_LoadState(object sender, LoadStateEventArgs e) { }

        private static void NavigationHelper_SaveState(object sender, SaveStateEventArgs e) { }

        private void OnHowToResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Passing null is harmless because HowToReset_Tapped never reads its event args.
            HowToReset_Tapped(sender, null);
        }
        void HowToReset_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Only the accessory id is forwarded; the name is not.
            var prms = new Dictionary<string, object>()
            {
                { "device", _accessoryId },
            };
            Frame.Navigate(typeof(ResetHelpPage), prms);
        }
    }
}
