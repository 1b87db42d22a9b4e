/*
 * Turns a bool into Visible or Collapsed; a parameter starting with "inv", in any case, flips the
 * result.
 */
using System;
using Common.Utils;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class BoolToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      bool invert = false;

      if (parameter != null)
      {
        invert = (parameter as string).StartsWith("inv", StringComparison.OrdinalIgnoreCase);
      }

      // Null gives Collapsed even when inversion is requested.
      if (value == null)
        return Visibility.Collapsed;
      bool bValue = (bool)value;
      if (invert)
        bValue = !bValue;
      if (bValue)
        return Visibility.Visible;
      else
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      // Never converts back and always answers false.
      return false;
    }
  }
}
