using Common;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The first-use step that shows how the tag's button is used: an animation started and
    /// stopped by the page, for the tag model it is told.
    /// </summary>
    public sealed partial class FtuButtonAnimationControl : UserControl
    {
        public AccessoryId _deviceId;

        public FtuButtonAnimationControl()
        {
            InitializeComponent();
        }

        public void SetDeviceType(AccessoryId deviceId)
        {
            _deviceId = deviceId;
        }

        public void StartAnimation()
        {
            ButtonStoryboard.Begin();
        }

        public void StopAnimation()
        {
            ButtonStoryboard.Stop();
        }
    }
}
