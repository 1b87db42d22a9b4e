/*
 * Scales a design-time size to the current window, using a 480×800 reference. It works only for
 * double targets with a "scalex" or "scaley" parameter. Any other input is returned as is.
 */
using Common.Utils;
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class ScaleConverter : IValueConverter
  {

    /// <summary>
    /// Reference layout: width 480 for X and height 800 for Y.
    /// </summary>
    private double _designHeight = 800;
    private double _designWidth = 480;

    public const string ScaleXParameter = "scalex";    // Is the "factor-multiplier" for X (X breadth, width)
    public const string ScaleYParameter = "scaley";    // Is the "factor-multiplier" for Y (Y height)

    public object Convert(object value, Type targetType, object parameter, string language)
    {
      object retval = value;
      if (targetType == typeof(double))
      {
        string factorParameter = parameter as string;

        if (!String.IsNullOrEmpty(factorParameter))
        {
          // With a parameter, the value must be a boxed double, or the cast throws.
          double factor = (double)value;

          // Values below 1 are raised to 1, so 0.5 is treated as 1.
          if (factor < 1.0)
            factor = 1.0;

          // The parameter is matched in any case. In a 720-wide window, 10 scaled by "scalex"
          // gives 10 × 720/480 = 15. An unknown parameter returns the value unscaled.
          if (factorParameter.ToLowerInvariant() == ScaleXParameter)
          {
            retval = factor * (Window.Current.Bounds.Width / _designWidth);
          }
          else if (factorParameter.ToLowerInvariant() == ScaleYParameter)
          {
            retval = factor * (Window.Current.Bounds.Height / _designHeight);
          }
        }
        else
        {
          // Without a parameter the value is only traced and returned unchanged.
          Tracer.Trace("No parameter provided.");
        }
      }
      return retval;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
      throw new NotImplementedException();
    }
  }
}
