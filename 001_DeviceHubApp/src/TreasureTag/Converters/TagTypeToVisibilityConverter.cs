using System;
using Common;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml;

namespace DeviceHub.App.TreasureTag.Converters
{
    /// <summary>
    /// convert the tag type to a Visibility value
    /// </summary>
    class TagTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Verfiy the target type
            if (targetType != typeof(Visibility))
            {
                // Any target other than Visibility gets the value back unchanged, so the cast
                // below only runs for Visibility bindings.
                return value;
            }

            var accessoryId = (AccessoryId) value;

            if (parameter != null)
            {
                // With a parameter set, only a parameter starting with "mot" (any case) together
                // with an FMD tag gives Visible; every other parameter value collapses the
                // element, SRID included.
                var acceptFmd = (parameter as string).StartsWith("mot", StringComparison.OrdinalIgnoreCase);
                if (acceptFmd && accessoryId == AccessoryId.FMD)
                {
                    return Visibility.Visible;                    
                }

                return Visibility.Collapsed;
            }

            // if the tag is either SRID or FMD, then we display the wifi settings otherwise we hide it
            var retVal = Visibility.Collapsed;

            // Without a parameter, SRID and FMD tags both show the element and every other
            // accessory id hides it.
            if (accessoryId == AccessoryId.SRID || accessoryId == AccessoryId.FMD)
            {
                retVal = Visibility.Visible;
            }

            return retVal;

        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only one-way bindings are supported; a two-way binding throws here.
            throw new NotSupportedException();
        }
    }
}
