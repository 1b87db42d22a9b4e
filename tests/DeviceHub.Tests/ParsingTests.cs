/*
 * Feed fixed strings, and one registry value, into the library's parsers and converters, and check
 * both good results and how each treats malformed input. The configuration test writes its
 * registry value first, because DhConfig reads the configuration from there.
 */
using System;
using System.Collections.Generic;
using Common.Converters;
using Common.Models;
using Common.Utils;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>The library's text formats: service events, the service configuration, class of device, toast arguments, NFC tags.</summary>
    public class ParsingTests : PhoneTest
    {
        [Fact]
        public void DeviceStateEventIsKeyValueLinesWithFirstKeyWinning()
        {
            // Both \r\n and \n end a line; a line without "|" is dropped and a repeated key keeps
            // its first value, so three fields remain.
            var fields = DeviceStateEventParser.Parse("eventname|btdeviceevent\r\nname|BH-121\r\nname|other\nbroken line\nbtaddress|00:1a:7d:da:71:13\r\n");

            Assert.Equal("btdeviceevent", fields["eventname"]);
            Assert.Equal("BH-121", fields["name"]);
            Assert.Equal("00:1a:7d:da:71:13", fields["btaddress"]);
            Assert.Equal(3, fields.Count);
        }

        [Fact]
        public void ServiceConfigurationComesFromTheServiceAndNamesItsFolders()
        {
            Write(@"registry\SOFTWARE\OEM\Nokia\DeviceHub\Config",
                @"DhRoot=c:\dh\|oemTriggerRoot=c:\dh\t\|deviceFileRoot=c:\dh\d\|SvcPath=c:\dh\s\|SvcDll=svc.dll|firmwareRoot=c:\dh\f\|appIconRoot=c:\dh\i\|knowndevice_ab_cd=Tag");

            var configuration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());

            Assert.Equal(@"c:\dh\d\", configuration.DeviceFolder);
            Assert.Equal(@"c:\dh\t\", configuration.OemTriggerFolder);
            Assert.Equal("svc.dll", configuration.SvcDll);
            // knowndevice_ab_cd becomes key "abcd": the prefix is dropped and the underscores
            // removed.
            Assert.Equal("Tag", configuration.KnownDevices["abcd"]);
        }

        [Fact]
        public void ServiceConfigurationMissingAKeyThrows()
        {
            // Only DhRoot is given, so the first missing key surfaces as KeyNotFoundException
            // rather than as a partial configuration.
            Assert.Throws<KeyNotFoundException>(() => ServiceConfiguration.Parse("DhRoot=c:\\dh\\"));
        }

        [Fact]
        public void ClassOfDeviceSplitsTheThreeBytes()
        {
            // 2360324 is 0x240404: the top byte 0x24 is the service major and the middle byte 0x04
            // the device major.
            var headset = ClassOfDevice.Parse("2360324");

            Assert.Equal(ClassOfDevice.ClassOfDeviceMajorType.AudioVideo, headset.DeviceMajor);
            Assert.Equal((ClassOfDevice.ClassOfServiceMajorType)0x24, headset.ServiceMajor);
            // Unparsable text gives Miscellaneous instead of an exception.
            Assert.Equal(ClassOfDevice.ClassOfDeviceMajorType.Miscellaneous, ClassOfDevice.Parse("not a number").DeviceMajor);
        }

        [Fact]
        public void ToastArgumentsParseIntoPairs()
        {
            // Item1 reports that the text was well formed, and Item2 maps each key to its value.
            var parsed = Helper.ParseToastArguments("{type=toast,target=accessorypage,targetparameter=1234}");

            Assert.True(parsed.Item1);
            Assert.Equal("accessorypage", parsed.Item2["target"]);
            Assert.Equal("1234", parsed.Item2["targetparameter"]);
        }

        [Fact]
        public void ToastArgumentsRejectBadInput()
        {
            // A key without "=" makes the result not well formed, but the pair before it is still
            // kept.
            var corrupt = Helper.ParseToastArguments("{type=toast,target}");
            Assert.False(corrupt.Item1);
            Assert.Equal("toast", corrupt.Item2["type"]);

            // A character outside the allowed set leaves Item1 true but empties the pairs.
            var forbidden = Helper.ParseToastArguments("{type=toast;rm}");
            Assert.True(forbidden.Item1);
            Assert.Empty(forbidden.Item2);

            // Whitespace alone fails the allowed-character check.
            Assert.False(Helper.ContainsOnlyAllowedToastArgumentCharacters("  "));
        }

        [Fact]
        public void NfcTagSkipsAPairWithoutValueAndRefusesASerialThatIsNoNumber()
        {
            // The trailing ";" makes an empty pair, which is skipped, and the serial becomes the
            // Bluetooth address.
            Assert.Equal(123456789UL, NfcDevice.CreateFromUri(new Uri("nokia-accessories:?p=dt910;sn=123456789;")).BluetoothAddress);
            // A serial that is not a number gives null instead of a device.
            Assert.Null(NfcDevice.CreateFromUri(new Uri("nokia-accessories:?p=dt910;sn=12ab")));
        }

        [Fact]
        public void LastSeenTextsFollowTheElapsedTime()
        {
            var converter = new LastSeenTimeConverter();

            // Tick zero gives empty text.
            Assert.Equal(string.Empty, converter.Convert(new DateTime(0), null, null, null));
            Assert.Equal("NLNokiaDeviceHubLastSeenHoursText", converter.Convert(DateTime.UtcNow.AddHours(-3), null, null, null));
            // 90 minutes counts as one hour and gives the singular key, while three hours above
            // gives the plural one.
            Assert.Equal("NLNokiaDeviceHubLastSeenHourText", converter.Convert(DateTime.UtcNow.AddMinutes(-90), null, null, null));
            Assert.Equal("NLNokiaDeviceHubLastSeenRightNowText", converter.Convert(DateTime.UtcNow, null, null, null));
            // A time long past, given with a parameter ("Home"), gives the near-no-time text.
            Assert.Equal("NLNokiaDeviceHubLastSeenNearNoTimeText", converter.Convert(new DateTime(1, 1, 2), null, "Home", null));
            // Ten days back is shown as a local date with the day and the month's name.
            Assert.Equal(DateTime.UtcNow.AddDays(-10).ToLocalTime().ToString("d MMMM"), converter.Convert(DateTime.UtcNow.AddDays(-10), null, null, null));
        }
    }
}
