/*
 * Shows localized reset instructions and keeps the AccessoryId that the page was opened for, with
 * back-button handling through NavigationHelper.
 */
using System.Collections.Generic;
using Common;
using Common.Utils;
using DeviceHub.App.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.TreasureTag.Pages
{
    /// <summary>
    /// Tells how to reset a tag that someone else has paired. The parameter is a dictionary
    /// holding the tag's AccessoryId under "device".
    /// </summary>
    public sealed partial class ResetHelpPage : Page
    {
        private readonly NavigationHelper _navigationHelper;
        private AccessoryId _accessoryId;

        public ResetHelpPage()
        {
            InitializeComponent();

            _navigationHelper = new NavigationHelper(this);
        }

        public NavigationHelper NavigationHelper
        {
            get { return _navigationHelper; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            // A null or non-dictionary parameter throws NullReferenceException here. A missing
            // device key throws KeyNotFoundException, and a value of another type fails the cast.
            _accessoryId = (AccessoryId)param["device"];

            // Both texts are set again on every arrival.
            TitleText.Text = LocalizationManager.GetString("NLNokiaDeviceHubResetDialogTitleText");
            ResetText.Text = LocalizationManager.GetString("NLNokiaDeviceHubResetDialogText");
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedFrom(e);
        }
    }
}
