using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Common.Models;
using DeviceHub.App.Common;

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// Renames the accessory it is given: the name goes to the accessory's settings as its
    /// nickname. An empty name clears the nickname, so the accessory's own name shows again.
    /// </summary>
    public sealed partial class RenamePage : Page
    {
        private readonly NavigationHelper navigationHelper;
        private Device _device;

        public RenamePage()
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
            _device = e.Parameter as Device;
            if (_device != null)
            {
                NameTextBox.Text = _device.DisplayName;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }

        private void OnAppBarSaveButtonClick(object sender, RoutedEventArgs e)
        {
            if (_device != null)
            {
                _device.DisplayName = NameTextBox.Text;
            }

            this.navigationHelper.GoBack();
        }
    }
}
