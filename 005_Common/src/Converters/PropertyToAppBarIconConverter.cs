/*
 * Picks an app-bar icon URI for a bool property. The parameter names the property: "MuteUnmute" or
 * "Pin". Any other parameter, or a missing one, gives null.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Graphics.Display;
using Windows.System.Profile;

namespace Common.Converters
{
  public class PropertyToAppBarIconConverter : IValueConverter
  {
    private const string MuteUnmutePropertyName     = "MuteUnmute";
    private const string PinPropertyName            = "Pin";

    public object Convert(object value, Type targetType, object parameter, string language)
    {
      string sParamValue = parameter as string;
      // A parameter that is not a string passes this check, but sParamValue is then null, so the
      // switch falls to default and returns null.
      if (null == parameter)
      {
        return null;
      }

      switch( sParamValue )
      {
        case MuteUnmutePropertyName:
          {
            // The value must be a boxed bool for these cases, or the cast throws.
            bool muted = (bool)value;

            return muted ? new Uri("ms-appx:///Assets/VisualAssets/AppBar_NotificationOn.png") : 
                           new Uri("ms-appx:///Assets/VisualAssets/AppBar_NotificationOff.png");
          }
        case PinPropertyName:
          {
            bool bPinned = (bool)value;

            // A pinned item gets the unpin image, and an unpinned one gets the pin image.
            return bPinned ? new Uri("ms-appx:///Assets/VisualAssets/AppBar_UnPin.png") : 
                             new Uri("ms-appx:///Assets/VisualAssets/AppBar_Pin.png");
          }
        default:
          return null;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
