using Common;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The first-use step that shows how the tag reacts to distance: an animation started and
    /// stopped by the page, for the tag model it is told.
    /// </summary>
    public sealed partial class FtuProximityAnimationControl : UserControl
    {
        public AccessoryId _deviceId;

        public FtuProximityAnimationControl()
        {
            InitializeComponent();
        }

        public void SetDeviceType(AccessoryId deviceId)
        {
            _deviceId = deviceId;
        }

        public void StartAnimation()
        {
            ProximityStoryboard.Begin();
        }

        public void StopAnimation()
        {
            ProximityStoryboard.Stop();
        }
    }
}
