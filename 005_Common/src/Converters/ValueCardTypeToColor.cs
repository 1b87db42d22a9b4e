using System;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace Common.Converters
{
  /// <summary>
  /// Gives the brush of a value card: the Find card has the tag colour, every other card the
  /// accent colour that connected accessories use. Always a SolidColorBrush, whatever the
  /// target type.
  /// </summary>
  public class ValueCardTypeToColor : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      Color color;
      if (value is ValueCardType && (ValueCardType)value == ValueCardType.Find)
      {
        color = Helper.HexToColor(Definitions.ValueCardColor);
      }
      else
      {
        color = (Color)Application.Current.Resources["SystemColorControlAccentColor"];
      }

      return new SolidColorBrush(color);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
