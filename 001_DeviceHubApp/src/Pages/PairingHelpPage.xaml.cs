/*
 * Code-behind that only loads the page's XAML, with no state or handlers.
 */
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.Pages
{
    public sealed partial class PairingHelpPage : Page
    {
        public PairingHelpPage()
        {
            this.InitializeComponent();
        }
    }
}
