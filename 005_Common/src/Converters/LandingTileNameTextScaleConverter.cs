/*
 * Returns a font size parsed from the converter parameter. The bound value is ignored, and the
 * size is scaled down on low-density screens.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.Graphics.Display;
using Windows.System.Profile;

namespace Common.Converters
{
  public class LandingTileNameTextScaleConverter : IValueConverter
  {
    const double scaleFactor = 0.8;
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      //Handle tile textscaling only if device resolution is WVGA
      if ((Double)DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel <= 1.2)
      {
        // At a pixel ratio of 1.2 or less, parameter "20" gives 20 × 0.8 = 16. Any higher ratio
        // returns 20 unchanged.
        return ((double.Parse(parameter.ToString())) * scaleFactor);
      }
      else
      {
        return double.Parse(parameter.ToString());
      }
    }
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
