/*
 * Drive the real app through the phone stub with scripted taps and typing, then check the screen
 * text, the radio and service calls it prints (bt:, rpc:) and the files it leaves. InReach writes
 * the service configuration and the radio's surroundings, OpenAddDevicePage starts the app and
 * waits on the add page, and Pair taps one listed accessory and waits for the page that follows.
 * SetUpKept reads back from settings.json whether first-time setup was recorded for an address.
 * Sessions end with QuitCleanly inside using, and saved settings are checked only after the
 * session has closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Pages;
using DeviceHub.Stubs;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// Adding an accessory, pairing and first-time setup, played as a person plays the phone: the service's
    /// configuration naming the accessories it knows, the accessories in the radio's reach (bt/inrange.txt) and their
    /// answers to pairing (bt/pairing.txt), the app started, typed commands, and what it prints and writes.
    /// </summary>
    public class PairingTests : AppTest
    {
        /// <summary>
        /// Root of the service's folders in the configuration below; each folder key adds a
        /// subfolder to it.
        /// </summary>
        private const string Folder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\";

        /// <summary>The headset (listed first), the tag, the charger, and a speaker the service does not know.</summary>
        private void InReach()
        {
            // One registry value of key=value pairs joined by "|"; each knowndevice_ key names an
            // accessory the service knows.
            var config = string.Join("|",
                "DhRoot=" + Folder, "oemTriggerRoot=" + Folder + @"OemTriggers\", "deviceFileRoot=" + Devices,
                "SvcPath=" + Folder + @"Service\", "SvcDll=DeviceHubService.dll", "firmwareRoot=" + Folder + @"Firmware\",
                "appIconRoot=" + Folder + @"AppIcons\",
                "knowndevice_bh121=BH-121", "knowndevice_tag=Treasure Tag", "knowndevice_charger=Wireless Charger");
            Write("registry/SOFTWARE/OEM/Nokia/DeviceHub/Config", config);
            // One accessory per line: address, name, class of device and signal strength. The
            // speaker has no signal strength and no known name, and the tests expect it never to
            // be listed.
            Write("bt/inrange.txt",
                "001A7DDA7113|BH-121|0x240404|-60\n" +
                "D03972AABB01|Nokia Treasure Tag|0|-70\n" +
                "D03972CCDD02|Nokia Wireless Charger|0|-50\n" +
                "0022FDAA0001|Some Speaker|0x240414\n");
        }

        /// <summary>
        /// Device files go to the configured device folder; Map turns that phone path into the
        /// test's path on disk.
        /// </summary>
        private string DeviceFile(string name) => PhoneRoot.Map(Devices + name);

        /// <summary>The app started (its first use done), the add page open with the accessories listed.</summary>
        private AppSession OpenAddDevicePage()
        {
            // Configuration and radio state are written before the app starts, so its first search
            // already sees them.
            InReach();
            SetUp();
            var app = Start();
            // Opening the add page starts a General inquiry, which shows in that command's output.
            Assert.Contains("bt: inquiry General", app.Type("tap AppBarAddDeviceButton"));
            // Discovery runs asynchronously, so the screen is polled until all three known
            // accessories are listed in this order.
            app.ScreenUntil(screen => screen.Contains("items=[BH-121 | Nokia Treasure Tag | Nokia Wireless Charger]"), "the accessories in reach to be listed");
            return app;
        }

        /// <summary>Taps the I-th accessory found; the page that opens once pairing has ended.</summary>
        private static string Pair(AppSession app, int index, string page)
        {
            // The index follows the listed order: 0 is the headset, 1 the tag, 2 the charger.
            app.Type("tap DiscoveredDevicesList[" + index + "]");
            // Waits on the "page:" line including its newline, so a page name cannot match as a
            // prefix of a longer one; returns the screen text at that moment.
            return app.ScreenUntil(screen => screen.Contains("page: " + page + "\n"), page + " to open");
        }

        /// <summary>Whether the app keeps this accessory as set up (its FirstTimeUse flag, saved in the settings).</summary>
        private bool SetUpKept(ulong address)
        {
            var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root, "AppData", "settings.json")));
            // Entries are keyed by the decimal address; a missing container or entry yields null
            // through ?. and therefore false.
            var values = json["containers"]?["FirstTimeUse"]?["values"];
            return values?[address.ToString()] != null;
        }

        [Fact]
        public void AddPageListsTheKnownAccessoriesInReachAndLeavingStopsTheInquiry()
        {
            using (var app = OpenAddDevicePage())
            {
                var screen = app.Screen();
                Assert.Contains("DiscoveredDevicesList[1]  ContentControl  \"Nokia Treasure Tag\"", screen);
                // The unknown speaker is in reach but never listed.
                Assert.DoesNotContain("Some Speaker", screen);

                // Hiding the app stops the inquiry, and showing it starts the inquiry again.
                Assert.Contains("bt: inquiry None", app.Type("hide"));
                Assert.Contains("bt: inquiry General", app.Type("show"));
                // A second BH-121 with a new address comes into reach while the search runs; it is
                // appended, so two entries share a name.
                File.AppendAllText(Path.Combine(Root, "bt", "inrange.txt"), "001A7DDA7199|BH-121|0x240404|-55\n");
                app.ScreenUntil(s => s.Contains("items=[BH-121 | Nokia Treasure Tag | Nokia Wireless Charger | BH-121]"), "the accessory that came in reach after the search started again");
                // Leaving the page stops the inquiry and returns to the main page.
                Assert.Contains("bt: inquiry None", app.Type("back"));
                Assert.Contains("page: DeviceHub.App.Pages.MainPage", app.Screen());
                app.QuitCleanly();
            }
        }

        [Fact]
        public void PairingWritesTheDeviceFileAndOpensTheFirstTimeSetupForItsKind()
        {
            using (var app = OpenAddDevicePage())
            {
                Pair(app, 0, "DeviceHub.App.Pages.FtuPage");
                // The pair request goes to the radio with the address from inrange.txt.
                Assert.Contains("bt: pair 001A7DDA7113", app.Output);
                // The device file is key|value lines: the address in lowercase colon form, and the
                // class of device 0x240404 from inrange.txt written in decimal as 2360324.
                Assert.Equal(
                    new[] { "eventname|btdeviceevent", "name|BH-121", "btaddress|00:1a:7d:da:71:13", "cod|2360324", "state|BDS_PAIRED" },
                    File.ReadAllLines(DeviceFile("bt_001A7DDA7113")));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void AppFirstTimeSetupOfAHeadsetSavesTheLocationConsentAndOpensItsPage()
        {
            using (var app = OpenAddDevicePage())
            {
                Pair(app, 0, "DeviceHub.App.Pages.FtuPage");
                app.Type("tap LocationCheckBox");
                // Three Next taps walk the headset setup through to its accessory page.
                for (var i = 0; i < 3; i++) app.Type("tap NextButton");
                Assert.Contains("page: DeviceHub.App.Pages.ThirdPartyAccessoryPage", app.Screen());
                app.Type("back");
                Assert.Contains("page: DeviceHub.App.Pages.MainPage", app.Screen());
                app.QuitCleanly();
            }
            var settings = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root, "AppData", "settings.json")));
            // Each saved value is an array whose element 1 holds the value; after the checkbox tap
            // the consent reads False.
            Assert.Equal("False", (string)settings["containers"]["ApplicationSettings"]["values"]["LocationUsageAllowed"][1]);
            // Setup is recorded once the walk has ended.
            Assert.True(SetUpKept(Headset));
        }

        /// <summary>A name typed and then cleared leaves the tag its own name.</summary>
        [Fact]
        public void TagFirstTimeSetupSavesTheNameAndIconAndWalksTheSteps()
        {
            using (var app = OpenAddDevicePage())
            {
                Pair(app, 1, "DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage");
                app.Type("type NameTextBox Keys");
                // Typing with no text clears the box, so the name typed before is dropped.
                app.Type("type NameTextBox");
                app.Type("tap NextButton");
                // Each Next shows the next step: icon choice, proximity animation, button
                // animation, then the paired list.
                Assert.Contains("TagIconSelector  FtuReminderSelectionControl  enabled  visible", app.Screen());
                // Picks icon 3, which is later saved as TagIconType "3".
                app.Type("pick TagIconSelector.TagIconSelector 3");
                app.Type("tap NextButton");
                Assert.Contains("ProximityAnimationControl  FtuProximityAnimationControl  enabled  visible", app.Screen());
                app.Type("tap NextButton");
                Assert.Contains("ButtonAnimationControl  FtuButtonAnimationControl  enabled  visible", app.Screen());
                app.Type("tap NextButton");
                // The list still shows the tag's own name, because the nickname was cleared.
                Assert.Contains("items=[Nokia Treasure Tag Paired]", List(app.Screen()));
                app.Type("tap PairedDevicesList[0]");
                Assert.Contains("page: DeviceHub.App.TreasureTag.Pages.TreasureTagPage", app.Screen());
                app.QuitCleanly();
            }
            // The nickname is saved as empty text rather than left unset.
            Assert.Equal("", (string)SettingsOf(Tag)["NickName"][1]);
            Assert.Equal("3", (string)SettingsOf(Tag)["TagIconType"][1]);
            Assert.True(SetUpKept(Tag));
        }

        [Fact]
        public void ChargerFirstTimeSetupEndsOnTheList()
        {
            using (var app = OpenAddDevicePage())
            {
                // The charger's setup page shows the accessory's name and needs only Done.
                Assert.Contains("NameText  TextBlock  \"Nokia Wireless Charger\"", Pair(app, 2, "DeviceHub.App.WirelessCharger.Pages.FtuPage"));
                app.Type("tap DoneButton");
                Assert.Contains("items=[Nokia Wireless Charger Paired]", List(app.Screen()));
                app.QuitCleanly();
            }
            Assert.True(SetUpKept(Charger));
        }

        /// <summary>
        /// No flow of the app reaches this page (FirstTimeUse.IsFirstTimeUseFlowSupported is false for every accessory
        /// NavigateToFtuPage sends there), so the test opens it in the app as NavigateToFtuPage does. An accessory of
        /// no known name (AccessoryId.Unknown, which is AccessoryId.None) gets no connect action from it.
        /// </summary>
        [Fact]
        public void LegacyFirstTimeSetupKeepsTheNameMarksTheAccessorySetUpAndGoesToTheList()
        {
            // The speaker's address as a number, matching the btaddress in the event text below.
            const ulong speaker = 0x0022FDAA0001;
            Device device = null;
            // The script Person plays: the action runs first inside the app, then each string is
            // typed as a command, with the screen printed before and after the rename.
            var steps = new object[]
            {
                (Action)(() =>
                {
                    // Parsed here so the test holds the same Device instance that the page edits.
                    device = DeviceParser.Parse("eventname|btdeviceevent\nname|Some Speaker\nbtaddress|00:22:fd:aa:00:01\nstate|BDS_PAIRED\n");
                    // Where NavigationController.NavigateToFtuPage sends an accessory of its kind.
                    Execute.OnUiThread(() => ((Frame)Window.Current.Content).Navigate(typeof(LegacyThirdPartyFtuPage), device));
                }),
                "screen", "type NameTextBox Den speaker", "tap NextButton", "screen",
            };
            // The app's own first use is marked done, so it starts without that flow.
            FirstTimeUse.SetFirstTimeApplicationUseCompleted(true);
            var printed = new StringWriter();
            var errors = new StringWriter();
            var shown = Console.Out;
            var shownErrors = Console.Error;
            // Output is captured here instead of through an AppSession; both streams are restored
            // in finally, so later tests print normally even if Run throws.
            Console.SetOut(printed);
            Console.SetError(errors);
            try
            {
                // Phone.Run returns 0 once the script has finished.
                Assert.Equal(0, Phone.Run(() => new DeviceHubWP.App(), new string[0], new Person(steps)));
            }
            finally
            {
                Console.SetOut(shown);
                Console.SetError(shownErrors);
            }

            var output = printed.ToString();
            // Any unhandled exception printed to the error stream fails the test, with that stream
            // as the message.
            Assert.False(errors.ToString().Contains("unhandled exception"), errors.ToString());
            Assert.Contains("page: DeviceHub.App.Pages.LegacyThirdPartyFtuPage", output);
            // The name box starts filled with the accessory's own name.
            Assert.Contains("NameTextBox  TextBox  \"Some Speaker\"", output);
            // Only output after the Next tap is searched, so an earlier main page cannot satisfy
            // the check.
            Assert.Contains("page: DeviceHub.App.Pages.MainPage", output.Substring(output.IndexOf("> tap NextButton", StringComparison.Ordinal)));
            // The typed name reaches both the Device and its saved settings, and the speaker is no
            // longer treated as first-time.
            Assert.Equal("Den speaker", device.DisplayName);
            Assert.Equal("Den speaker", SettingsFactory.ForDevice(speaker).NickName);
            Assert.False(FirstTimeUse.IsFirstTime(speaker));
        }

        [Fact]
        public void NfcTapWritesTheDeviceFileAndOpensTheAccessoryOrLaunchesItsConnectApp()
        {
            // Tag URI with product dt910 and serial 123456789; the serial becomes the accessory's
            // address.
            const string uri = "nokia-accessories:?p=dt910;sn=123456789";
            // One installed app as id|name, offered as a connect action.
            Write("service/apps.txt", "12345678-aaaa-bbbb-cccc-000000000001|Music\n");
            using (var app = Start(uri))
            {
                Assert.Contains("page: DeviceHub.App.Pages.FtuPage", app.Screen());
                var lines = File.ReadAllLines(DeviceFile("nfc_123456789"));
                // The product code dt910 is shown as DT-910.
                Assert.Equal(new[] { "eventname|nfc", "name|DT-910", "nfcserialnumber|123456789" }, lines.Take(3));
                // The serial appears again as the address on the last line.
                Assert.Equal("btaddress|123456789", lines.Last());
                for (var i = 0; i < 3; i++) app.Type("tap NextButton");
                Assert.Contains("page: DeviceHub.App.Pages.ThirdPartyAccessoryPage", app.Screen());
                // The app to open when the accessory connects.
                app.Type("pick Pivot 2");
                app.Type("tap EventsControl.OpenAppItemOnConnect");
                // 123456789 is 0x75BCD15, which the call shows as the colon address
                // 00:00:07:5b:cd:15; the app id is passed in uppercase.
                Assert.Contains("rpc: SetConnectAction(00:00:07:5b:cd:15, 12345678-AAAA-BBBB-CCCC-000000000001)", app.Type("pick ApplicationList 0"));
                app.QuitCleanly();
            }
            Assert.True(SetUpKept(123456789));

            using (var app = Start(uri))
            {
                // A second tap of the same tag, with setup already kept, skips setup and launches
                // the chosen app.
                app.WaitFor("rpc: LaunchApp(12345678-AAAA-BBBB-CCCC-000000000001)");
                app.QuitCleanly();
            }
        }

        [Fact]
        public void RefusedPairingShowsTheErrorPageItsResetHelpAndCantFindOpensTheHelp()
        {
            // The tag and the charger refuse pairing with this code, while the headset would still
            // pair.
            Write("bt/pairing.txt", "D03972AABB01|0x80070005\nD03972CCDD02|0x80070005\n");
            using (var app = OpenAddDevicePage())
            {
                // A refused tag pairing opens the tag's error page, whose text shows as its
                // resource key.
                var error = Pair(app, 1, "DeviceHub.App.TreasureTag.Pages.PairingErrorPage");
                Assert.Contains("SomeoneUsingText  TextBlock  \"NLNokiaDeviceHubTreasureTagSomeonePairedText\"", error);
                app.Type("tap HowToResetButton");
                Assert.Contains("page: DeviceHub.App.TreasureTag.Pages.ResetHelpPage", app.Screen());
                app.Type("back");
                app.Type("back");
                // Two backs leave the help page and the error page, and the search lists the
                // accessories again.
                app.ScreenUntil(screen => screen.Contains("items=[BH-121 | Nokia Treasure Tag | Nokia Wireless Charger]"), "the accessories to be listed again");
                Assert.Contains("YouCanResetText  TextBlock  \"NLNokiaDeviceHubResetWLCText\"", Pair(app, 2, "DeviceHub.App.WirelessCharger.Pages.PairingErrorPage"));
                app.Type("back");

                // The help text shows after five seconds of searching.
                app.ScreenUntil(screen => screen.Contains("CantFindAccessoryTextBlock  TextBlock  \"\"  visible"), "the can't-find text to show");
                app.Type("tap CantFindAccessoryTextBlock");
                Assert.Contains("page: DeviceHub.App.Pages.PairingHelpPage", app.Screen());
                app.QuitCleanly();
            }
            // A refused pairing writes no device file: the folder is either missing or empty.
            Assert.False(Directory.Exists(PhoneRoot.Map(Devices)) && Directory.GetFiles(PhoneRoot.Map(Devices)).Any());
            Assert.False(SetUpKept(Tag));
        }

        [Fact]
        public void SecondPairingOfAnAccessorySetUpBeforeGoesBackToTheList()
        {
            using (var app = OpenAddDevicePage())
            {
                Pair(app, 2, "DeviceHub.App.WirelessCharger.Pages.FtuPage");
                // Setup is not kept until Done is tapped.
                Assert.False(SetUpKept(Charger));
                app.Type("tap DoneButton");
                app.QuitCleanly();
            }
            Assert.True(SetUpKept(Charger));
            // Removing the device file lets the charger be found and paired again while its setup
            // stays recorded.
            File.Delete(DeviceFile("bt_D03972CCDD02"));

            using (var app = Start())
            {
                app.Type("tap AppBarAddDeviceButton");
                app.ScreenUntil(screen => screen.Contains("Nokia Wireless Charger\"  enabled"), "the charger to be listed");
                app.Type("tap DiscoveredDevicesList[2]");
                app.ScreenUntil(s => s.Contains("page: DeviceHub.App.Pages.MainPage"), "the list to come back");
                // The charger was set up before, so pairing returns straight to the list with it
                // shown as paired.
                Assert.Contains("items=[Nokia Wireless Charger Paired]", List(app.ScreenUntil(s => List(s).Contains("Charger"), "the charger to be listed as paired")));
                // Output covers only this second session, so no setup page was shown during it.
                Assert.DoesNotContain("FtuPage", app.Output);
                app.QuitCleanly();
            }
        }

    }
}
