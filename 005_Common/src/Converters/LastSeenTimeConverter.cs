/*
 * Formats a last-seen time as localized text relative to now. The result is a date for old times,
 * or a day, hour or minute count for recent ones. When the parameter holds a place name,
 * location-aware resource strings are used instead, and the place is passed into them.
 */
using System;
using Common.Utils;
using Windows.UI.Xaml.Data;

namespace Common.Converters
{
    public class LastSeenTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value must be a boxed DateTime, or the cast throws.
            DateTime lastSeenTime = (DateTime)value;

            // Zero ticks is DateTime.MinValue, taken to mean never seen, so nothing is shown.
            if (lastSeenTime.Ticks == 0)
            {
                return string.Empty;
            }

            // The difference from UtcNow and the later ToLocalTime calls both treat lastSeenTime
            // as UTC. A time in the future gives a negative span and falls through to the "right
            // now" text.
            DateTime nowTime = DateTime.UtcNow;
            TimeSpan diffTime = nowTime - lastSeenTime;

            if (parameter == null)
            {
                // The checks run from the largest span down, and the first match wins. At 50
                // hours, TotalDays is about 2.08, giving the days text with 2. At 36 hours, it is
                // 1.5, giving the single-day text.
                if (diffTime.TotalDays > 365)
                {
                    DateTime t = lastSeenTime.ToLocalTime();
                    return t.ToString("d MMMM yyyy");
                }
                if (diffTime.TotalDays > 5)
                {
                    DateTime t = lastSeenTime.ToLocalTime();
                    return t.ToString("d MMMM");
                }
                if (diffTime.TotalDays >= 2)
                {
                    // Casting to int truncates, so 4.9 days shows as 4.
                    return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDaysText"), (int)diffTime.TotalDays);
                }
                if (diffTime.TotalDays >= 1)
                {
                    return LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDayText");
                }
                if (diffTime.TotalHours >= 2)
                {
                    return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenHoursText"), (int)diffTime.TotalHours);
                }
                if (diffTime.TotalHours >= 1)
                {
                    return LocalizationManager.GetString("NLNokiaDeviceHubLastSeenHourText");
                }
                if (diffTime.TotalMinutes >= 2)
                {
                    return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenMinutesText"), (int)diffTime.TotalMinutes);
                }
                if (diffTime.TotalMinutes >= 1)
                {
                    return LocalizationManager.GetString("NLNokiaDeviceHubLastSeenMinuteText");
                }
                return LocalizationManager.GetString("NLNokiaDeviceHubLastSeenRightNowText");
            }

            // A parameter that is not a string yields a null place, which string.Format renders as
            // empty.
            string place = parameter as string;

            // Year-one values other than zero ticks get a place-only text with no time.
            if (lastSeenTime.Year == 1)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenNearNoTimeText"), place);
            }
            if (diffTime.TotalDays > 365)
            {
              // Here the date comes before the place, while the later formats pass the place
              // first. The order must match the placeholders in each resource string.
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDMYLocationText"), lastSeenTime.ToLocalTime().ToString("d MMMM yyyy"), place);
            }
            if (diffTime.TotalDays > 5)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDMLocationText"), place, lastSeenTime.ToLocalTime().ToString("d MMMM"));
            }
            if (diffTime.TotalDays >= 2)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDaysLocationText"), place, (int)diffTime.TotalDays);
            }
            if (diffTime.TotalDays >= 1)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenDayLocationText"), place);
            }
            // 150 minutes has TotalHours 2.5, which gives the hours text with 2.
            if (diffTime.TotalHours >= 2)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenHoursLocationText"), place, (int)diffTime.TotalHours);
            }
            if (diffTime.TotalHours >= 1)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenHourLocationText"), place);
            }
            if (diffTime.TotalMinutes >= 2)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenMinutesLocationText"), place, (int)diffTime.TotalMinutes);
            }
            if (diffTime.TotalMinutes >= 1)
            {
              return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenMinuteLocationText"), place);
            }
            return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubLastSeenNearbyRightNowText"), place);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
