/*
 * Chooses a low-battery tile image from a battery percentage, and returns no image at 25 or above.
 */
using System;
using Common.Utils;
using Windows.UI.Xaml.Media.Imaging;

namespace Common.Utils
{
    public static class ImageUtils
    {
        public static BitmapImage GetBatteryLevelImage(int batteryLevel)
        {
            string imageUri = null;
            // The bands are below 5, 5 to 14, and 15 to 24. For example, 12 gives the
            // "LowBattery10" asset, and 30 leaves imageUri null, so null is returned.
            if (batteryLevel < 5)
            {
                imageUri = @"ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery0.png";
            }
            else if (batteryLevel < 15)
            {
                imageUri = @"ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery10.png";
            }
            else if (batteryLevel < 25)
            {
                imageUri = @"ms-appx:///Assets/VisualAssets/Ic_TileState_LowBattery20.png";
            }

            if (string.IsNullOrEmpty(imageUri))
            {
                return null;
            }

            return new BitmapImage(new Uri(imageUri));
        }
    }
}
