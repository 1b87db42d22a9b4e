/*
 * Computes an app-bar button's enabled state from a bool property, named by the parameter as
 * "IsPinned" or "IsConnected". A target type other than bool, or an unknown parameter, gives null.
 */
using System;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class PropertyToAppbarButtonEnabledConverter : IValueConverter
  {
    private const string IsPinnedPropertyName     = "IsPinned";
    private const string IsConnectedPropertyName  = "IsConnected";

    public object Convert(object value, Type targetType, object parameter, string language)
    {
      if( targetType != typeof(bool) )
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
        case IsPinnedPropertyName:
          {
            bool bPinned = (bool)value;

            // Inverted: the button is enabled exactly when the item is not pinned.
            return !bPinned;
          }
        case IsConnectedPropertyName:
          {
            bool bConnected = (bool)value;

            // Passed through: enabled exactly when connected.
            return bConnected;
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
