/*
 * Picks localized app-bar label text for a bool property. The converter parameter selects the
 * property: "MuteUnmute", "Notifications" or "Pin". It returns null for a target type other than
 * String, for a missing or unknown parameter, or for a parameter that is not a string.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Graphics.Display;
using Windows.System.Profile;
using Common.Utils;

namespace Common.Converters
{
  public class PropertyToAppBarStringConverter : IValueConverter
  {
    private const string MuteUnmutePropertyName     = "MuteUnmute";
    private const string PinPropertyName            = "Pin";
    private const string NotificationsPropertyName  = "Notifications";

    public object Convert(object value, Type targetType, object parameter, string language)
    {
      // Only an exact String target is served, so a binding that asks for object gets null.
      if( targetType != typeof(String) )
      {
        return null;
      }
      string sParamValue = parameter as string;
      if (null == parameter)
      {
        return null;
      }

      switch( sParamValue )
      {
        case MuteUnmutePropertyName:
          {
            // The value must be a boxed bool in each case, or the cast throws.
            bool bMuted = (bool) value;

            // True gives the play-alarm option text and false gives the alert-off text. Swapping
            // the two keys swaps the labels.
            return bMuted ? LocalizationManager.GetString("NLPreciousPlayAlarmOnTagOptionText") :
                            LocalizationManager.GetString("NLDevicehubAlertofftagText");
          }
        case NotificationsPropertyName:
          {
            bool bNotificationsEnabled = (bool)value;

            return bNotificationsEnabled ? LocalizationManager.GetString("NLNokiaDeviceHubAppBarNotificationsOnText") : 
                                           LocalizationManager.GetString("NLNokiaDeviceHubAppBarNotificationsOffText");
          }
        case PinPropertyName:
          {
            bool bPinned = (bool)value;

            // Pinned gives the unpin label and unpinned gives the pin-to-start label, so the label
            // names the opposite of the current state.
            return bPinned ? LocalizationManager.GetString("NLNokiaDeviceHubAppBarUnpinText") : LocalizationManager.GetString("NLNokiaDeviceHubAppBarPinToStartText");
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
