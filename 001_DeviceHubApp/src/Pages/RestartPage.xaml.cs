using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.Pages
{
    public sealed partial class RestartPage : Page
    {
        public RestartPage()
        {
            this.InitializeComponent();
        }
    }
}
