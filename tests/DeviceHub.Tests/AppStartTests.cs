/*
 * Sets up the phone root the app reads, starts the app on it and checks where the first and later
 * starts lead. AppTest writes accessories as device files in the folder the app scans and writes
 * the local settings file that records finished first-time use. It also reads that file back after
 * a session and picks the accessory list line out of a screen. Every Start opens a new AppSession
 * on the same Root, so what one session saves is what the next one reads.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>A phone root with the accessories a person writes as device files, and the app started on it.</summary>
    public abstract class AppTest : PhoneTest
    {
        /// <summary>
        /// Phone path of the folder whose files the app reads as accessories; each file holds
        /// name|value lines.
        /// </summary>
        protected const string Devices = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\Devices\";

        /// <summary>
        /// The device files' btaddress values as 48-bit numbers, so 00:1a:7d:da:71:13 is
        /// 0x001A7DDA7113; settings keys and tile ids use them in decimal.
        /// </summary>
        protected const ulong Headset = 0x001A7DDA7113;
        protected const ulong Tag = 0xD03972AABB01;
        protected const ulong Charger = 0xD03972CCDD02;

        /// <summary>A headset (connected), a tag and a charger, listed in this order.</summary>
        protected void WriteThreeAccessories()
        {
            // The state field is what the list shows: BDS_CONNECTED as Connected, BDS_PAIRED as
            // Paired.
            Write(Devices + "a_headset", "eventname|btdeviceevent\nname|BH-121\nbtaddress|00:1a:7d:da:71:13\nstate|BDS_CONNECTED\n");
            Write(Devices + "b_tag", "eventname|btdeviceevent\nname|Nokia Treasure Tag\nbtaddress|d0:39:72:aa:bb:01\nstate|BDS_PAIRED\n");
            Write(Devices + "c_charger", "eventname|btdeviceevent\nname|Nokia Wireless Charger\nbtaddress|d0:39:72:cc:dd:02\nstate|BDS_PAIRED\n");
        }

        protected void WriteDock()
        {
            // connected|1 marks the dock as plugged in; it is listed after the three accessories,
            // at index 3.
            Write(Devices + "d_dock", "eventname|usbdockevent\nname|Microsoft Display Dock\nconnected|1\nusbserialnumber|0123456789\n");
        }

        /// <summary>The app's first-time use is done, and so is that of these accessories (as after their set-up).</summary>
        protected void SetUp(params ulong[] accessories)
        {
            // Each value is a [type, value] pair; Application marks the app's own first-time use
            // done.
            var values = new JObject { ["Application"] = new JArray("bool", "True") };
            // Accessories are keyed by their address in decimal, as ulong.ToString gives it:
            // Headset becomes 113780617491.
            foreach (var address in accessories) values[address.ToString()] = new JArray("bool", "True");
            var settings = new JObject
            {
                ["values"] = new JObject(),
                ["containers"] = new JObject { ["FirstTimeUse"] = new JObject { ["values"] = values, ["containers"] = new JObject() } },
            };
            // This replaces the whole settings file, so it must come before Start, and any
            // settings written earlier are lost.
            Write("AppData/settings.json", settings.ToString());
        }

        /// <summary>The settings the app keeps for an accessory (its container in the local settings), or null.</summary>
        protected JObject SettingsOf(ulong address)
        {
            var file = Path.Combine(Root, "AppData", "settings.json");
            var json = JObject.Parse(File.ReadAllText(file));
            // A missing container or values object gives null through the ?. steps, while a
            // missing settings file throws from ReadAllText.
            return json["containers"]?[address.ToString()]?["values"] as JObject;
        }

        /// <summary>
        /// Each call starts a new session on the same Root, so a later session sees what an earlier
        /// one saved.
        /// </summary>
        internal AppSession Start(params string[] args) => new AppSession(Root, args);

        /// <summary>The list line of MainPage's screen.</summary>
        protected static string List(string screen) => screen.Split('\n').First(line => line.TrimStart().StartsWith("PairedDevicesList  "));
    }

    /// <summary>The app's start: the first start shows the first-time pages, a later one the accessories.</summary>
    public class AppStartTests : AppTest
    {
        [Fact]
        public void FirstStartShowsFtuPageAndItsNextButtonLeadsToMainPage()
        {
            using (var app = Start())
            {
                Assert.Contains("page: DeviceHub.App.Pages.FtuPage", app.Screen());
                app.Type("tap NextButton");
                app.Type("tap NextButton");
                // The first-time pages take three Next taps: after two the app is still on
                // FtuPage.
                Assert.Contains("page: DeviceHub.App.Pages.FtuPage", app.Screen());
                app.Type("tap NextButton");
                Assert.Contains("page: DeviceHub.App.Pages.MainPage", app.Screen());
                app.QuitCleanly();
            }
        }

        [Fact]
        public void LaterStartGoesStraightToMainPageListingTheAccessories()
        {
            using (var first = Start())
            {
                // Finishing first-time use in one session sends the next start straight to
                // MainPage; the device files are written only after it quit.
                for (var i = 0; i < 3; i++) first.Type("tap NextButton");
                first.QuitCleanly();
            }
            WriteThreeAccessories();

            using (var later = Start())
            {
                var screen = later.Screen();
                Assert.Contains("page: DeviceHub.App.Pages.MainPage", screen);
                Assert.Contains("items=[BH-121 Connected | Nokia Treasure Tag Paired | Nokia Wireless Charger Paired]", List(screen));
                later.QuitCleanly();
            }
        }

        [Fact]
        public void EveryPageReachedFromTheStartOpensWithoutAnException()
        {
            WriteThreeAccessories();
            WriteDock();
            // The headset and the tag have been set up before; the charger is set up here.
            SetUp(Headset, Tag);
            using (var app = Start())
            {
                void Opens(string command, string page)
                {
                    app.Type(command);
                    Assert.Contains("page: " + page, app.Screen());
                }

                // The charger was not set up, so tapping it opens the charger's own first-time
                // page, whose Done leads to ChargerPage.
                Opens("tap PairedDevicesList[2]", "DeviceHub.App.WirelessCharger.Pages.FtuPage");
                Opens("tap DoneButton", "DeviceHub.App.WirelessCharger.Pages.ChargerPage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap PairedDevicesList[0]", "DeviceHub.App.Pages.ThirdPartyAccessoryPage");
                Opens("tap ApplicationGrid.ChooseAppsTextBlock", "DeviceHub.App.Pages.SelectApplicationPage");
                Opens("back", "DeviceHub.App.Pages.ThirdPartyAccessoryPage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap PairedDevicesList[1]", "DeviceHub.App.TreasureTag.Pages.TreasureTagPage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap PairedDevicesList[3]", "DeviceHub.App.Pages.UsbDockPage");
                Opens("tap FirmwareUpdateButton", "DeviceHub.App.Pages.FirmwareUpdatePage");
                // The back from the firmware page is not checked; the next back must reach
                // MainPage.
                app.Type("back");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                app.Type("hold PairedDevicesList[0]");
                // Answer 0 in the held item's menu opens the rename page.
                Opens("answer 0", "DeviceHub.App.Pages.RenamePage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap AppBarAddDeviceButton", "DeviceHub.App.Pages.AddDevicePage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap AppBarLocationButton", "DeviceHub.App.Pages.LocationSettingPage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap AppBarAboutButton", "DeviceHub.App.Pages.AboutPage");
                Opens("back", "DeviceHub.App.Pages.MainPage");
                Opens("tap AppBarLvtTestsButton", "DeviceHub.App.Pages.LvtTestsPage");
                Opens("tap TreasureTagFTUButton", "DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage");
                Assert.Contains("NameTextBox  TextBox  \"Nokia Treasure Tag\"", app.Screen());
                Opens("back", "DeviceHub.App.Pages.LvtTestsPage");
                Opens("tap NavigateToRestartPageButton", "DeviceHub.App.Pages.RestartPage");
                // RestartText shows a resource key, which shows which text the page chose.
                Assert.Contains("RestartText  TextBlock  \"NLNokiaDeviceHubRestartToastText\"", app.Screen());
                app.QuitCleanly();
            }
        }
    }
}
