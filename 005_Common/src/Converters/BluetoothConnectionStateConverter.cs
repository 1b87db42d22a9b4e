/*
 * Converts between BDS_* connection tokens, BluetoothDeviceState values and display words. Convert
 * sends strings and null to the token parser; it sends any other value to Enum.GetName. The parser
 * returns a word when the target type is String and an enum value otherwise. ConvertBack turns an
 * enum value back into its token.
 */
using System;
using Common.Utils;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class BluetoothConnectionStateConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A string (or null) input is parsed as a BDS_* token; anything else is taken to be a
        // BluetoothDeviceState value.
        if (value is string || value == null)
        {
            return ConvertFromString(value, targetType, parameter, language);
        }
        return ConvertFromConnectionState(value, targetType, parameter, language);
    }

    private object ConvertFromConnectionState(object value, Type targetType, object parameter, string language)
    {
      // The enum member's name is returned whatever the target type. Enum.GetName returns null for
      // a number that matches no member.
      return Enum.GetName(typeof(BtConnectionManager.BluetoothDeviceState), value);
    }

    private object ConvertFromString(object value, Type targetType, object parameter, string language)
    {
      String newValue = value as String;

      // Reached for a null input, because Convert sends null here.
      if (null == newValue)
      {
        return BtConnectionManager.BluetoothDeviceState.NotVisible;
      }
      // Matching is exact and case-sensitive, so "bds_connected" falls to the default branch.
      switch (newValue)
      {
        case "BDS_CONNECTING":    if( targetType == typeof(String) ) return "Connecting";
                                  else return BtConnectionManager.BluetoothDeviceState.Connecting;
        case "BDS_CONNECTED":     if( targetType == typeof(String) ) return "Connected";
                                  else return BtConnectionManager.BluetoothDeviceState.Connected;
        case "BDS_DISCONNECTING": if( targetType == typeof(String) ) return "Disconnecting";
                                  else return BtConnectionManager.BluetoothDeviceState.Disconnecting;
        case "BDS_PAIRING":       if( targetType == typeof(String) ) return "Pairing";
                                  else return BtConnectionManager.BluetoothDeviceState.Pairing;
        case "BDS_PAIRED":        if( targetType == typeof(String) ) return "Paired";
                                  else return BtConnectionManager.BluetoothDeviceState.Paired;
        case "BDS_UNPAIRING":     if( targetType == typeof(String) ) return "Unpairing";
                                  else return BtConnectionManager.BluetoothDeviceState.Unpairing;
        case "BDS_VISIBLE":       if( targetType == typeof(String) ) return "Visible";
                                  else return BtConnectionManager.BluetoothDeviceState.Visible;
        // Covers "BDS_UNKNOWN" and any other token. It gives "Unknown" for a String target and
        // NotVisible otherwise.
        default:                  if( targetType == typeof(String) ) return "Unknown";
                                  else return BtConnectionManager.BluetoothDeviceState.NotVisible;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        string language)
    {
      // Unboxing throws if value is null or is boxed as an unrelated type.
      BtConnectionManager.BluetoothDeviceState state = (BtConnectionManager.BluetoothDeviceState)value;
      switch (state)
      {
        case BtConnectionManager.BluetoothDeviceState.Connected:     return "BDS_CONNECTED";
        case BtConnectionManager.BluetoothDeviceState.Connecting:    return "BDS_CONNECTING";
        case BtConnectionManager.BluetoothDeviceState.Disconnecting: return "BDS_DISCONNECTING";
        case BtConnectionManager.BluetoothDeviceState.Paired:        return "BDS_PAIRED";
        case BtConnectionManager.BluetoothDeviceState.Pairing:       return "BDS_PAIRING";
        case BtConnectionManager.BluetoothDeviceState.Unpairing:     return "BDS_UNPAIRING";
        case BtConnectionManager.BluetoothDeviceState.Visible:       return "BDS_VISIBLE";
        // NotVisible has no token of its own. It becomes "BDS_UNKNOWN", which Convert turns back
        // into NotVisible, so the round trip is preserved.
        default:                                                     return "BDS_UNKNOWN";
      }
    }
  }
}
