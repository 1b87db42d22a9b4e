/*
 * Shows a low-battery icon. The battery level is a dependency property that defaults to zero. The
 * icon getter picks a glyph by threshold and also hides the element named UserControl when the
 * level is above 20.
 */
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.UserControls
{
    public sealed partial class BatteryLow : UserControl
    {
        public static readonly DependencyProperty BatteryLevelProperty = DependencyProperty.Register(
            "BatteryLevel", typeof (int), typeof (BatteryLow), new PropertyMetadata(0));

        public BatteryLow()
        {
            InitializeComponent();
        }

        public int BatteryLevel
        {
            get { return (int) GetValue(BatteryLevelProperty); }
            set { SetValue(BatteryLevelProperty, value); }
        }

        public SegoeFont.SegoeMDL2Icon BatteryIcon
        {
            get
            {
                // Visibility changes only as a side effect of reading BatteryIcon, so it updates
                // only when something reads the icon.
                UserControl.Visibility = BatteryLevel > 20 ? Visibility.Collapsed : Visibility.Visible;
                // For example, 15 gives Battery2 and stays visible, 50 gives Battery5 and is
                // collapsed, and 0 or any negative level gives Battery0.
                if (BatteryLevel <= 1)
                    return SegoeFont.SegoeMDL2Icon.Battery0;
                if (BatteryLevel <= 10)
                    return SegoeFont.SegoeMDL2Icon.Battery1;
                if (BatteryLevel <= 20)
                    return SegoeFont.SegoeMDL2Icon.Battery2;
                return SegoeFont.SegoeMDL2Icon.Battery5;
            }
        }
    }
}
