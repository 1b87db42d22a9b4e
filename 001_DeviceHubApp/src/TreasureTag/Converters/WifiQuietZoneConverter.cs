/*
 * Converts bound values for the Wi-Fi quiet zone UI, picking the conversion by the binding's
 * string parameter: booleans become a text color, guide text or a visibility, and an int becomes a
 * signal icon or a visibility. Unknown parameters give null, and ConvertBack always gives null.
 */
using Common.TreasureTag.QuietZone;
using Common.Utils;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DeviceHub.App.TreasureTag.Converters
{
    class WifiQuietZoneConverter : IValueConverter
    {
        private const string ParamWifiProfileTextColor = "WifiProfileTextColor";
        private const string ParamQuietZoneText = "QuietZoneText";
        // Param for signal strength icon
        private const string ParamSignalStrengthIcon = "SignalStrengthIcon";
        // Param to display/hide signal strengh icons
        private const string ParamSignalStrengthIconVisibility = "SignalStrengthIconVisibility";
        // Param to control visibility of active signal strength icon
        private const string ParamActiveSignalStrengthIconVisibility = "ActiveSignalStrengthIconVisibility";
        public object Convert(object value, Type targetType, object parameter, string language)
        {       
            Tracer.Trace(string.Format("value:{0} parameter:{1}", value, parameter));
            
            // A non-string parameter throws InvalidCastException here, while a null parameter
            // reaches the default case and returns null.
            string param = (string)parameter;

            // Each case casts value straight to bool or int, so a binding that supplies another
            // type throws instead of falling back.
            switch (param)
            {
                case ParamWifiProfileTextColor:
                    if ((bool)value)
                    {
                        return "#FFFFFFFF";
                    }

                    // Same white with alpha 0x64 (100 of 255), so disabled profile text is drawn
                    // partly transparent.
                    return "#64FFFFFF";

                case ParamQuietZoneText:
                    if ((bool)value)
                    {
                        return LocalizationManager.GetString("NLDevicehubQuietzoneguide1Text");
                    }

                    return LocalizationManager.GetString("NLDevicehubQuietzoneguide2Text");

                case ParamSignalStrengthIcon:
                    // Three cut-offs: 2 or less (negatives too) gives Wifi1, 3 gives Wifi2, 4
                    // gives Wifi3, and 5 or more gives the full Wifi icon; for example 4 maps to
                    // Wifi3.
                    int listIndex = (int)value;
                    if (listIndex <= 2)
                    {
                        return SegoeFont.SegoeMDL2Icon.Wifi1;
                    }
                    else if (listIndex == 3)
                    {
                        return SegoeFont.SegoeMDL2Icon.Wifi2;
                    }
                    else if (listIndex == 4)
                    {
                        return SegoeFont.SegoeMDL2Icon.Wifi3;
                    }
                    else
                    {
                        return SegoeFont.SegoeMDL2Icon.Wifi;
                    }
                
                case ParamSignalStrengthIconVisibility:
                    // Only exactly zero hides the icons; any other int, negatives included, shows
                    // them.
                    if ((int)value == 0)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }

                case ParamActiveSignalStrengthIconVisibility:
                    if ((bool)value == true)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }

                default:
                    return null;
            }            
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return null;
        }
    }
}
