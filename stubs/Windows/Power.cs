// Stand-in for the platform's Windows.Phone.Devices.Power: the phone's battery, read from root/battery.txt
// ("<percent> [<minutes of discharge left>]"); without that file the phone is on mains power: 100 % and no
// discharge time.
using System;
using System.IO;
using DeviceHub.Stubs;

namespace Windows.Phone.Devices.Power
{
    public sealed class Battery
    {
        private Battery()
        {
        }

        public static Battery GetDefault() => new Battery();

        private static string[] Reading()
        {
            var file = Path.Combine(PhoneRoot.Path, "battery.txt");
            return File.Exists(file) ? File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        }

        public int RemainingChargePercent
        {
            get
            {
                var reading = Reading();
                return reading.Length > 0 ? int.Parse(reading[0]) : 100;
            }
        }

        public TimeSpan RemainingDischargeTime
        {
            get
            {
                var reading = Reading();
                return reading.Length > 1 ? TimeSpan.FromMinutes(double.Parse(reading[1], global::System.Globalization.CultureInfo.InvariantCulture)) : TimeSpan.Zero;
            }
        }
    }
}
