/*
 * Chains converters: each converter in list order receives the previous output, and all share one
 * targetType, parameter and language. An empty group returns the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
  public class ValueConverterGroup : List<IValueConverter>, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, string language)
    {
      return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType,
          parameter, language));
    }
    public object ConvertBack(object value, Type targetType, object parameter,
        string language)
    {
      throw new NotImplementedException();
    }
  }
}
