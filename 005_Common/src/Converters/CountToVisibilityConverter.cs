/*
 * Shows an element when an int count is positive; a parameter starting with "inv" reverses this.
 * Zero and negative counts behave alike.
 */
using Common.Utils;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class CountToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      bool invert = false;

      if (!String.IsNullOrEmpty((string)parameter))
      {
        string stringValue = (string)parameter;
        if (stringValue.StartsWith("inv", StringComparison.OrdinalIgnoreCase))
        {
          invert = true;
        }
      }

      // The value must be a boxed int; other numeric types make the cast throw.
      int count = (int)value;

      if (count == 0)
      {
        return invert ? Visibility.Visible : Visibility.Collapsed;
      }
      else
      {
        // A negative count also counts as not greater: -3 gives Collapsed, or Visible when
        // inverted.
        bool countGreater = count > 0;

        if (invert)
        {
          return countGreater ? Visibility.Collapsed : Visibility.Visible;
        }
        else
        {
          return countGreater ? Visibility.Visible : Visibility.Collapsed;
        }
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
