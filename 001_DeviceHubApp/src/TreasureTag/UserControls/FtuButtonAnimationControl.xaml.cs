using Common;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The first-use step that shows how the tag's button is used: an animation started and
    /// stopped by the page.
    /// </summary>
    public sealed partial class FtuButtonAnimationControl : UserControl
    {
        public FtuButtonAnimationControl()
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
            ButtonStoryboard.Begin();
        }

        public void StopAnimation()
        {
            ButtonStoryboard.Stop();
        }
    }
}
