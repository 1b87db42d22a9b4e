/*
 * Fills the restart message from a localized string once, when the page is created.
 */
using Windows.UI.Xaml.Controls;
using Common.Utils;

namespace DeviceHub.App.Pages
{
    public sealed partial class RestartPage : Page
    {
        public RestartPage()
        {
            this.InitializeComponent();
            RestartText.Text = LocalizationManager.GetString("NLNokiaDeviceHubRestartToastText");
        }
    }
}
