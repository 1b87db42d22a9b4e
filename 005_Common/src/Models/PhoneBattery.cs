/*
 * Holds the phone's battery level, charging flag and estimated time to full charge in a persisted
 * observable container, shared through a single instance. Callers push new readings through Level;
 * while IsCharging is true each push runs CalculateChargeTime, which turns the time and percentage
 * gained since the previous push into TicksUntilFull. TimeSpanToString formats that estimate, and
 * the platform's remaining discharge time, as localized text.
 */
namespace Common.Models
{
    using System;
    using Windows.Phone.Devices.Power;
    using Common.Utils;

    public class PhoneBattery : ObservableSettings
    {
        private const string BatteryLevelKey   = "batteryLevel";
        private const string IsChargingKey     = "charging";
        private const string TimeStampKey      = "TimeStamp";
        private const string PreviousBatteryLevelKey = "PreviousBatteryLevel";
        private const string TicksUntilFullKey = "TicksUntilFull";
        private const string BatteryLowTresholdKey = "batterylowtreshold";

        private static readonly PhoneBattery _instance = new PhoneBattery();

        private static string _chargeTimeString;
        
        private PhoneBattery():base("PhoneBattery")
        {
            var battery = Battery.GetDefault();
            // The live charge percent overwrites any stored level on each creation, while the
            // charging flag is seeded only when absent.
            this.Set(BatteryLevelKey, battery.RemainingChargePercent); 

            if (!this.ContainsKey(IsChargingKey))
                this.Set(IsChargingKey, false);
        }

        public static PhoneBattery Instance
        {
            get { return _instance; }
        }

        public int BatteryLowTreshold
        {
            // Get also stores the default of 30 when no threshold is saved.
            get { return (int)this.Get(BatteryLowTresholdKey, 30); } // BatLow is raised at 30% in WP
            set { this.Set(BatteryLowTresholdKey, value); }
        }

        public int Level
        {
            get
            {
                var value = (int)this.Get(BatteryLevelKey, null);
                return value;
            }
            set
            {
                var oldValue = this.Level;

                // Runs before the new level is stored, so the estimate sees old and new values; it
                // also runs when the level is unchanged, which only restarts the timestamp.
                if (IsCharging)
                {
                    CalculateChargeTime(oldValue, value);
                }
                
                if (value != oldValue)
                {
                    this.Set(BatteryLevelKey, value);
                    this.OnPropertyChanged("Level");
                    this.OnPropertyChanged("IsBatteryLow");
                }
            }
        }

        private void CalculateChargeTime(int oldValue, int newValue )
        {
            Tracer.Trace(">>>");
            
            // The getter defaults to the current time rather than 0, so this early return happens
            // only when 0 was stored.
            var prevTimeStamp = this.TimeStampTicks;
            Tracer.Trace("stored timestamp was: " + prevTimeStamp);
            // The timestamp is refreshed before the delta check, so a drop or no change restarts
            // the measured interval.
            this.TimeStampTicks = DateTime.UtcNow.Ticks;
            if (prevTimeStamp == 0)
            {
                Tracer.Trace("<<<");
                return;
            }
            

            Tracer.Trace("Timestamp: " + prevTimeStamp);
            var powerDelta = newValue - oldValue;

            if (powerDelta < 1)
            {
                return;
            }
            Tracer.Trace("powerdelta: " + powerDelta);

            long nowTicks = DateTime.UtcNow.Ticks;
            long timeDiff = nowTicks - prevTimeStamp;
            Tracer.Trace("timediff: " + timeDiff);
            
            Tracer.Trace("new value: " + newValue);
            // Integer division counts how many steps of the same size remain. Example: 50 to 60
            // percent over 600 seconds gives delta 10, (100-60)/10 = 4 steps, and 4 × 600 s = 40
            // minutes; 57 to 60 gives 40/3 = 13, truncated.
            var untilFull = (100 - newValue) / powerDelta;
            Tracer.Trace("until full: " + untilFull);
            
            long ticksUntilFull = timeDiff * untilFull;
            Tracer.Trace("ticks until full: " + ticksUntilFull);

            this.TicksUntilFull = ticksUntilFull;
            // Readers get the getter's recomputed, capped text; this assignment mainly raises the
            // ChargeTimeString change notification.
            this.ChargeTimeString = TimeSpanToString(TimeSpan.FromTicks(ticksUntilFull));
            Tracer.Trace("<<<");
        }

        public bool IsCharging
        {
            get
            {
                var value = (bool)this.Get(IsChargingKey, null);
                return value;
            }
            set
            {
                this.Set(IsChargingKey, value);
            }
        }

        public bool IsBatteryLow
        {
            // Low means not charging and at or below the threshold: with the default 30, level 30
            // is low and 31 is not.
            get { return !IsCharging && ! (this.Level > BatteryLowTreshold); }
        }

        public long TimeStampTicks
        {
            get
            {
                // When nothing is stored, the current time is returned and also saved by Get.
                var value = (long)this.Get(TimeStampKey, DateTime.UtcNow.Ticks);
                return value;
            }
            set
            {
                this.Set(TimeStampKey, value);
            }
        }

        public long TicksUntilFull
        {
            get
            {
                return (long)this.Get(TicksUntilFullKey, 0L);
            }
            set
            {
                this.Set(TicksUntilFullKey, value);
            }
        }

        public string ChargeTimeString
        {
            get
            {
                TimeSpan chargeTime = TimeSpan.FromTicks(this.TicksUntilFull);

                // NokiaDeviceHubDisplaysMaximumTimeChargingIfChargeTimeIsUnknown
                if (chargeTime.TotalHours > 3)
                {
                    // Estimates above three hours are shown as three hours, e.g. a five-hour
                    // estimate yields the hours text with 3.
                    chargeTime = TimeSpan.FromHours(3);
                }

                _chargeTimeString = TimeSpanToString(chargeTime);
                return _chargeTimeString;
            }
            set 
            { _chargeTimeString = value;
                this.OnPropertyChanged("ChargeTimeString");
            }
        }

        public static string DischargeTimeString
        {
            get
            {
                var battery = Battery.GetDefault();
                TimeSpan remainingDischarge = battery.RemainingDischargeTime;
        
                return TimeSpanToString(remainingDischarge);  
            }
        }
        
        public static string TimeSpanToString(TimeSpan timeSpan)
        {
            Tracer.Trace(">>>");
            var totalMinutes = timeSpan.TotalMinutes;
                        
            Tracer.Trace(totalMinutes.ToString());

            // Checks run from longest to shortest, so each branch covers only what earlier ones
            // left; exactly 24 hours is caught by the one-day test before the hours range.
            if (timeSpan.TotalDays > 1.0)
            {
                // NokiaDeviceHubChargingMoreThanADayText
                var moreThanADayText = LocalizationManager.GetString("NLNokiaDeviceHubChargingMoreThanADayText");
                return moreThanADayText;
            }

            if (timeSpan.TotalDays == 1.0)
            {
                // NokiaDeviceHubChargingOneDayText
                var oneDayText = LocalizationManager.GetString("NLNokiaDeviceHubChargingOneDayText");
                return oneDayText;
            }

            if (timeSpan.TotalHours >= 2.0 && timeSpan.TotalHours <= 24.0)
            {
                // NokiaDeviceHubChargingHoursText
                var hoursText = LocalizationManager.GetString("NLNokiaDeviceHubChargingHoursText");
                // Uses the Hours component, so 2 h 40 min shows as 2.
                return string.Format(hoursText, timeSpan.Hours);
            }

            if (timeSpan.TotalHours >= 1.0 && timeSpan.TotalHours < 2.0)
            {
                // NokiaDeviceHubChargingOneHourText

                return LocalizationManager.GetString("NLNokiaDeviceHubChargingOneHourText");
            }

            if (timeSpan.TotalMinutes > 1.0)
            {
                // NokiaDeviceHubChargingMinutesText
                var minutesText = LocalizationManager.GetString("NLNokiaDeviceHubChargingMinutesText");
                // Uses the Minutes component, so 45 min 30 s shows as 45.
                return string.Format(minutesText, timeSpan.Minutes);

            }

            if (timeSpan.TotalMinutes.Equals(1))
            {
                // NokiaDeviceHubChargingOneMinuteText
                return LocalizationManager.GetString("NLNokiaDeviceHubChargingOneMinuteText");
            }

            // Spans under one minute, and negative spans, fall through to an empty string.
            return string.Empty;
        }
    }
}
