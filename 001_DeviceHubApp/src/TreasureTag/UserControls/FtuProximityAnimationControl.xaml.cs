using Common;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The first-use step that shows how the tag reacts to distance: an animation started and
    /// stopped by the page.
    /// </summary>
    public sealed partial class FtuProximityAnimationControl : UserControl
    {
        public FtuProximityAnimationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The animation is the same for every tag model.
        /// </summary>
        public void SetDeviceType(AccessoryId deviceId)
        {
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
