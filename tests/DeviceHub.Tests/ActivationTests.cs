using System.IO;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// Starting the app from toasts, tiles and links: the app started from the command line with the
    /// arguments the phone passes (App hands them to NavigationController.ProcessAppActivationArguments), and the page
    /// it opens or what it prints. The headset is BH-121 (00:1a:7d:da:71:13, tile id 113780617491).
    /// </summary>
    public class ActivationTests : AppTest
    {
        private const string HeadsetToast = "{type=toast,target=accessorypage,targetparameter=||00:1a:7d:da:71:13}";

        /// <summary>
        /// The headset, the tag and the dock (serial 0123456789), all set up. The headset and the tag carry the connect
        /// action "open this app" that the service keeps in their device files.
        /// </summary>
        private void WriteAccessories()
        {
            Write(Devices + "a_headset", "eventname|btdeviceevent\nname|BH-121\nbtaddress|00:1a:7d:da:71:13\nstate|BDS_CONNECTED\nconnectaction|DEVICEHUB_APP\n");
            Write(Devices + "b_tag", "eventname|btdeviceevent\nname|Nokia Treasure Tag\nbtaddress|d0:39:72:aa:bb:01\nstate|BDS_PAIRED\nconnectaction|DEVICEHUB_APP\n");
            WriteDock();
            SetUp(Headset, Tag);
        }

        /// <summary>Starts the app with these arguments and returns its first screen; the app must end cleanly.</summary>
        private string FirstScreen(params string[] args)
        {
            using (var app = Start(args))
            {
                var screen = app.Screen();
                app.QuitCleanly();
                return screen;
            }
        }

        private static void Shows(string page, string screen) => Assert.Contains("page: " + page + "\n", screen + "\n");

        // Toasts: {type=toast,target=...,targetparameter=...} as the background tasks build them.

        [Fact]
        public void AccessoryToastOpensThatAccessorysPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.ThirdPartyAccessoryPage", FirstScreen(HeadsetToast));
        }

        [Fact]
        public void AccessoryToastForAnAccessoryNotSetUpOpensItsFirstTimePages()
        {
            WriteAccessories();
            SetUp(Headset);
            Shows("DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage", FirstScreen("{type=toast,target=accessorypage,targetparameter=||d0:39:72:aa:bb:01}"));
        }

        [Fact]
        public void MapToastOpensMapPageForThatAccessory()
        {
            WriteAccessories();
            var screen = FirstScreen("{type=toast,target=map,targetparameter=||00:1a:7d:da:71:13}");
            Shows("DeviceHub.App.Pages.MapPage", screen);
            Assert.Contains("Map.UserControl.AccessoryNameText  TextBlock  \"BH-121\"", screen);
        }

        [Fact]
        public void UpdatePageToastOpensTheDocksUpdatePage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.FirmwareUpdatePage", FirstScreen("{type=toast,target=updatepage,targetparameter=||HD-500}"));
        }

        [Fact]
        public void RestartToastOpensRestartPageWhileTheServiceWaitsForARebootElseTheMainPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.MainPage", FirstScreen("{type=toast,target=restartpage}"));
            Write("service/plugins/reboot", "");
            Shows("DeviceHub.App.Pages.RestartPage", FirstScreen("{type=toast,target=restartpage}"));
        }

        // Secondary tiles: --tile ID ARGS, the id and arguments TileManager gives a device's tile.

        [Fact]
        public void DeviceTileOpensThatAccessorysPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.TreasureTag.Pages.TreasureTagPage", FirstScreen("--tile", Tag.ToString(), Tag.ToString()));
        }

        [Fact]
        public void LegacyTileOpensTheAccessoryPageAndIsUpdatedToLaunchWithTheAddress()
        {
            WriteAccessories();
            const string legacy = "/Pages/BH121SettingsView.xaml?address=00:1a:7d:da:71:13";
            Write("tiles/Bh121Legacy.json", "{\"TileId\":\"Bh121Legacy\",\"Arguments\":\"" + legacy + "\"}");
            using (var app = Start("--tile", "Bh121Legacy", legacy))
            {
                Shows("DeviceHub.App.Pages.ThirdPartyAccessoryPage", app.Screen());
                Assert.Contains("tile: Bh121Legacy updated: ", app.Output);
                Assert.Contains("\"Arguments\": \"113780617491\"", File.ReadAllText(Path.Combine(Root, "tiles", "Bh121Legacy.json")));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void TileOfNoPairedAccessoryOpensTheMainPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.MainPage", FirstScreen("--tile", "1234", "1234"));
        }

        // The app's tile with parameters: x|y|btaddr, updateaction|x|serial, updateactionfinished|x|serial.

        [Fact]
        public void ParametersWithAnAddressOpenThatAccessorysPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.ThirdPartyAccessoryPage", FirstScreen("connect|use|00:1a:7d:da:71:13"));
        }

        [Theory]
        [InlineData("updateaction|dock|0123456789")]
        [InlineData("updateactionfinished|dock|0123456789")]
        public void UpdateActionParametersOpenTheDocksUpdatePage(string arguments)
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.FirmwareUpdatePage", FirstScreen(arguments));
        }

        // Links: protocol activation.

        [Fact]
        public void MirrorLinkLaunchesTheScreenSharingApp()
        {
            WriteAccessories();
            using (var app = Start("devicehub-mirror:"))
            {
                Shows("DeviceHub.App.Pages.MainPage", app.Screen());
                Assert.Contains("rpc: LaunchApp({96CFA04C-1675-4395-9708-0AC4A559BF90})", app.Output);
                app.QuitCleanly();
            }
        }

        [Fact]
        public void FirmwareUpdateLinkOpensTheDocksUpdatePage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.FirmwareUpdatePage", FirstScreen("dh-firmware-update:?address=0123456789"));
        }

        [Fact]
        public void TestLinkOpensRestartPage()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.RestartPage", FirstScreen("devicehubtestlaunchrestartpage:"));
        }

        // The argument rules: what fails the check opens no page of its own, and the start goes on to the main page.

        [Theory]
        [InlineData("{type=toast,target=accessorypage,targetparameter=||00:1a:7d:da:71:13,extra=a=b}")] // a pair with two '='
        [InlineData("{type=toast,target=accessorypage,targetparameter=||00:1a:7d:da:71:13;}")] // a character not allowed
        [InlineData("{type=toast,target=updatepage,targetparameter=||Microsoft Display Dock}")] // nor is a space
        [InlineData("{type=note,target=accessorypage,targetparameter=||00:1a:7d:da:71:13}")] // type not toast
        [InlineData("{type=toast,targetparameter=||00:1a:7d:da:71:13}")] // no target
        [InlineData("{type=toast,target=accessorypage}")] // no targetparameter
        [InlineData("{type=toast,target=map}")]
        [InlineData("{type=toast,target=settings,targetparameter=||00:1a:7d:da:71:13}")] // a target the app does not know
        [InlineData("{type=toast,target=accessorypage,targetparameter=||00:11:22:33:44:55}")] // no such accessory
        [InlineData("{type=toast,target=map,targetparameter=||00:11:22:33:44:55}")]
        [InlineData("connect|00:1a:7d:da:71:13")] // parameters: only the three-part form carries an address
        public void ArgumentsThatFailTheCheckLeaveTheAppOnTheMainPage(string arguments)
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.MainPage", FirstScreen(arguments));
        }

        [Fact]
        public void TileArgumentsContainingToastGoToTheToastCheck()
        {
            WriteAccessories();
            Shows("DeviceHub.App.Pages.MainPage", FirstScreen("--tile", Headset.ToString(), "toast" + Headset));
        }

        [Fact]
        public void AccessorySetUpWithoutAConnectActionStaysOnTheMainPage()
        {
            WriteThreeAccessories();
            SetUp(Headset, Tag, Charger);
            Shows("DeviceHub.App.Pages.MainPage", FirstScreen(HeadsetToast));
        }

        [Fact]
        public void RepeatedKeyEndsTheStartInTheAppsUnhandledExceptionHandler()
        {
            WriteAccessories();
            using (var app = Start("{type=toast,type=toast,target=accessorypage,targetparameter=||00:1a:7d:da:71:13}"))
            {
                Shows("(none)", app.Screen());
                Assert.Equal(0, app.Quit());
                Assert.Contains("unhandled exception: System.ArgumentException", app.Errors);
                Assert.Contains("App_UnhandledException::Exception: System.ArgumentException", File.ReadAllText(Path.Combine(Root, "trace.log")));
            }
        }
    }
}
