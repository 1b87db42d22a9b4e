using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  /// <summary>
  /// Gives the text in upper case, as the page headers show it. A null value gives an empty text.
  /// </summary>
  public class ToUpperCaseConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      return value == null ? string.Empty : value.ToString().ToUpper(CultureInfo.CurrentCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
