using System.IO;
using System.Linq;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// The accessory list and each accessory's page, used as a person uses them: the app started on device
    /// files, typed commands, and what it prints. The headset is BH-121 (00:1a:7d:da:71:13, tile id 113780617491).
    /// </summary>
    public class AccessoryListTests : AppTest
    {
        /// <summary>
        /// WriteThreeAccessories lists this file first, so the headset is PairedDevicesList[0] in
        /// every test here.
        /// </summary>
        private const string HeadsetFile = Devices + "a_headset";

        /// <summary>
        /// Maps a path as the app sees it on the phone to the real file under the test root, so a
        /// test can edit or check a device file the app reads.
        /// </summary>
        private string DeviceFile(string phonePath) => DeviceHub.Stubs.PhoneRoot.Map(phonePath);

        /// <summary>
        /// A tile file is named by the address in decimal: Headset, 0x001A7DDA7113, gives
        /// tiles/113780617491.json, the same id the tile: lines print.
        /// </summary>
        private string TileFile(ulong address) => Path.Combine(Root, "tiles", address + ".json");

        /// <summary>The three accessories, all set up, the headset in the radio's reach; the app on MainPage.</summary>
        private AppSession StartWithThree()
        {
            WriteThreeAccessories();
            // Marks first-time use done for the app and all three accessories, so no set-up page
            // comes between the start and MainPage.
            SetUp(Headset, Tag, Charger);
            // The line gives the headset's address without colons, as the bt: lines print it, then
            // its name and one more field.
            Write("bt/inrange.txt", "001A7DDA7113|BH-121|0x240404\n");
            var app = Start();
            Assert.Contains("page: DeviceHub.App.Pages.MainPage", app.Screen());
            return app;
        }

        /// <summary>The headset's ThirdPartyAccessoryPage, opened from the list.</summary>
        private static void OpenHeadset(AppSession app)
        {
            app.Type("tap PairedDevicesList[0]");
            Assert.Contains("page: DeviceHub.App.Pages.ThirdPartyAccessoryPage", app.Screen());
        }

        [Fact]
        public void ListShowsNamesAndStatesAndIsReadAgainWhenShownAndOnTheTimer()
        {
            using (var app = StartWithThree())
            {
                Assert.Contains("items=[BH-121 Connected | Nokia Treasure Tag Paired | Nokia Wireless Charger Paired]", List(app.Screen()));

                app.Type("hide");
                // The device file changes while the page is hidden, so the new state shows only if
                // MainPage reads the files again when it is shown.
                File.WriteAllText(DeviceFile(HeadsetFile), File.ReadAllText(DeviceFile(HeadsetFile)).Replace("BDS_CONNECTED", "BDS_PAIRED"));
                app.Type("show");
                Assert.Contains("BH-121 Paired", List(app.Screen()));

                // With no show to trigger a read, only the scan timer can notice the deleted tag
                // file, so the test waits on the screen instead of checking it once.
                File.Delete(DeviceFile(Devices + "b_tag"));
                app.ScreenUntil(screen => List(screen).Contains("items=[BH-121 Paired | Nokia Wireless Charger Paired]"), "the scan timer to drop the tag");
                app.QuitCleanly();
            }
        }

        [Fact]
        public void AccessoryPagesOpenFromTheListByAccessory()
        {
            // Written before the start, the dock joins the list after the three accessories, at
            // index 3.
            WriteDock();
            using (var app = StartWithThree())
            {
                OpenHeadset(app);
                app.Type("back");
                app.Type("tap PairedDevicesList[1]");
                Assert.Contains("page: DeviceHub.App.TreasureTag.Pages.TreasureTagPage", app.Screen());
                app.Type("back");
                app.Type("tap PairedDevicesList[2]");
                Assert.Contains("page: DeviceHub.App.WirelessCharger.Pages.ChargerPage", app.Screen());
                app.Type("back");
                app.Type("tap PairedDevicesList[3]");
                var dock = app.Screen();
                Assert.Contains("page: DeviceHub.App.Pages.UsbDockPage", dock);
                Assert.Contains("NameText  TextBlock  \"Microsoft Display Dock\"", dock);
                app.QuitCleanly();
            }
        }

        [Fact]
        public void RenameIsSavedShownInListAndTileAndKeptAfterRestart()
        {
            using (var app = StartWithThree())
            {
                // Pinning first (menu answer 1) gives the rename a tile to update, which the tile:
                // line after saving checks.
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 1");
                // Answer 0 in the same menu opens the rename page with the current name filled in.
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 0");
                Assert.Contains("NameTextBox  TextBox  \"BH-121\"", app.Screen());
                app.Type("type NameTextBox Office headset");
                var saved = app.Type("tap AppBarSaveButton");
                Assert.Contains("tile: 113780617491 updated: Office headset", saved);
                // Saving also refreshes the app's own tile, printed with App where an address
                // would be.
                Assert.Contains("tile: App ", saved);
                Assert.Contains("Office headset Connected", List(app.Screen()));
                app.QuitCleanly();
            }
            // Each stored setting is a [type, value] pair, so index 1 is the value; it is read
            // once the session has ended.
            Assert.Equal("Office headset", (string)SettingsOf(Headset)["NickName"][1]);

            // A fresh session on the same root must show the saved nickname.
            using (var app = Start())
            {
                Assert.Contains("Office headset Connected", List(app.Screen()));
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 0");
                // Saving an empty name brings back the name from the device file.
                app.Type("type NameTextBox ");
                app.Type("tap AppBarSaveButton");
                Assert.Contains("BH-121 Connected", List(app.Screen()));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void PinAndUnpinFromTheListAndFromThePage()
        {
            using (var app = StartWithThree())
            {
                app.Type("hold PairedDevicesList[0]");
                // Answer 1 in the list menu pins; the tile id is the headset's address in decimal.
                Assert.Contains("tile: 113780617491 pinned: BH-121", app.Type("answer 1"));
                Assert.True(File.Exists(TileFile(Headset)));
                Assert.Equal("True", (string)SettingsOf(Headset)["IsPinned"][1]);

                OpenHeadset(app);
                // The headset is already pinned, so the page's pin button unpins it and removes
                // the tile file.
                Assert.Contains("tile: 113780617491 unpinned", app.Type("tap AppBarPinButton"));
                Assert.False(File.Exists(TileFile(Headset)));
                Assert.Equal("False", (string)SettingsOf(Headset)["IsPinned"][1]);
                app.QuitCleanly();
            }
        }

        [Fact]
        public void ConnectAndDisconnectClassicAndBleAccessories()
        {
            // Gives the charger, the BLE accessory here, a GATT name entry under its address.
            Write("gatt/D03972CCDD02/name", "Nokia Wireless Charger");
            using (var app = StartWithThree())
            {
                app.Type("hold PairedDevicesList[0]");
                // Answer 2 toggles the connection: the headset starts connected, so the first
                // answer disconnects and the second reconnects.
                Assert.Contains("bt: disconnect 001A7DDA7113", app.Type("answer 2"));
                app.ScreenUntil(screen => List(screen).Contains("BH-121 Paired"), "the list to show the headset disconnected");

                app.Type("hold PairedDevicesList[0]");
                Assert.Contains("bt: connect 001A7DDA7113", app.Type("answer 2"));
                app.ScreenUntil(screen => List(screen).Contains("BH-121 Connected"), "the list to show the headset connected");

                // Index 2 is the charger, paired but not connected, so the same answer connects
                // it.
                app.Type("hold PairedDevicesList[2]");
                Assert.Contains("bt: connect D03972CCDD02", app.Type("answer 2"));
                app.ScreenUntil(screen => List(screen).Contains("Nokia Wireless Charger Connected"), "the list to show the charger connected");

                OpenHeadset(app);
                Assert.Contains("bt: disconnect 001A7DDA7113", app.Type("tap AppBarDisconnectButton"));
                app.QuitCleanly();
            }
            // The page's disconnect reaches the device file, whose state is BDS_PAIRED after the
            // session.
            Assert.Contains("state|BDS_PAIRED", File.ReadAllText(DeviceFile(HeadsetFile)));
        }

        [Fact]
        public void RemoveFromTheListTakesTileSettingsAndEntry()
        {
            // A wired headset has no address. Written as e_wired, it is listed after the three, so
            // once the headset is removed it stands at index 2.
            Write(Devices + "e_wired", "eventname|wiredheadsetwithmic\nconnected|0\n");
            using (var app = StartWithThree())
            {
                // Pinned first so the removal has a tile to unpin.
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 1");
                app.Type("hold PairedDevicesList[0]");
                // Answer 3 removes the headset: this one answer prints the safe-unpair call, the
                // unpair and the unpin.
                var removed = app.Type("answer 3");
                Assert.Contains("rpc: EnableSafeUnpair(001A7DDA7113, True)", removed);
                Assert.Contains("bt: unpair 001A7DDA7113", removed);
                Assert.Contains("tile: 113780617491 unpinned", removed);
                app.ScreenUntil(screen => !List(screen).Contains("BH-121"), "the headset to leave the list");

                // The wired headset (last in the list) goes through the service.
                app.Type("hold PairedDevicesList[2]");
                // The wired headset's menu is shorter, so removal is answer 1 here, and the
                // service is asked to remove it instead of an unpair.
                Assert.Contains("rpc: RemoveWiredHeadset(True)", app.Type("answer 1"));
                app.ScreenUntil(screen => List(screen).Contains("items=[Nokia Treasure Tag Paired | Nokia Wireless Charger Paired]"), "the wired headset to leave the list");
                app.QuitCleanly();
            }
            // After the session, the tile file, the headset's settings container and its device
            // file are all gone.
            Assert.False(File.Exists(TileFile(Headset)));
            Assert.Null(SettingsOf(Headset));
            Assert.False(File.Exists(DeviceFile(HeadsetFile)));
        }

        [Fact]
        public void HeadsetSettingsReachTheServiceAndAreKept()
        {
            using (var app = StartWithThree())
            {
                OpenHeadset(app);
                // Pivot item 2 holds both the settings and the events controls.
                app.Type("pick Pivot 2");
                // Each switch starts on, so one toggle sends False for the headset's address.
                Assert.Contains("rpc: EnableRedial(001A7DDA7113, False)", app.Type("toggle SettingsControl.RedialToggleSwitch"));
                Assert.Contains("rpc: EnableMulticonnection(001A7DDA7113, False)", app.Type("toggle SettingsControl.MultiConnectToggleSwitch"));
                Assert.Contains("rpc: EnableVoiceUiStatus(001A7DDA7113, False)", app.Type("toggle SettingsControl.VoiceUiToggleSwitch"));
                Assert.Contains("rpc: EnableAccessoryVoicePrompt(001A7DDA7113, False)", app.Type("toggle SettingsControl.VoicePromptToggleSwitch"));
                app.Type("type SettingsControl.LongPressContactTextBox Mom");
                app.Type("type SettingsControl.LongPressNumberTextBox 0401234567");
                // The contact and number typed above go out with the long-press key and the dial
                // action when Set is tapped.
                Assert.Contains("rpc: SetSpeedDial(001A7DDA7113, ownactionkeylong, Mom, 0401234567, actiondial)", app.Type("tap SettingsControl.LongPressSetButton"));
                Assert.Contains("rpc: ResetSpeedDial(001A7DDA7113, ownactionkeydouble)", app.Type("tap SettingsControl.DoublePressResetButton"));
                app.QuitCleanly();
            }

            // A second session must show the values the first one sent.
            using (var app = Start())
            {
                OpenHeadset(app);
                app.Type("pick Pivot 2");
                var screen = app.Screen();
                Assert.Contains("SettingsControl.RedialToggleSwitch  ToggleSwitch  on=False", screen);
                Assert.Contains("SettingsControl.LongPressContactTextBox  TextBox  \"Mom\"", screen);
                app.QuitCleanly();
            }
        }

        [Fact]
        public void ConnectActionsReachTheServiceAndAreKept()
        {
            // The service's app list as id|name lines, which the connect-action picker and the app
            // grid offer.
            Write("service/apps.txt", "{11111111-0000-0000-0000-000000000001}|Music\n");
            using (var app = StartWithThree())
            {
                OpenHeadset(app);
                app.Type("pick Pivot 2");
                // Trigger index 3 asks the service to open this app on connect, and index 0 sends
                // 0; these calls carry the colon form of the address.
                Assert.Contains("rpc: SetConnectAction(00:1a:7d:da:71:13, DEVICEHUB_APP)", app.Type("pick EventsControl.ConnectEventTrigger 3"));
                Assert.Contains("rpc: SetConnectAction(00:1a:7d:da:71:13, 0)", app.Type("pick EventsControl.ConnectEventTrigger 0"));
                // The battery-low choice has no checked call; it is checked after the restart.
                app.Type("pick EventsControl.BatteryLowEventTrigger 1");

                app.Type("tap EventsControl.OpenAppItemOnConnect");
                Assert.Contains("items=[Music | Phone]", app.Screen());
                // Picking an app sends its id as the connect action and returns to the accessory
                // page.
                Assert.Contains("rpc: SetConnectAction(00:1a:7d:da:71:13, {11111111-0000-0000-0000-000000000001})", app.Type("pick ApplicationList 0"));
                Assert.Contains("page: DeviceHub.App.Pages.ThirdPartyAccessoryPage", app.Screen());
                app.QuitCleanly();
            }
            var settings = SettingsOf(Headset);
            // The chosen app's name is kept in the headset's settings.
            Assert.Equal("Music", (string)settings["LaunchOnConnectApplicationName"][1]);

            using (var app = Start())
            {
                OpenHeadset(app);
                app.Type("pick Pivot 2");
                var screen = app.Screen();
                Assert.Contains("EventsControl.ConnectEventTrigger  ComboBox", screen);
                // The last action sent was the picked app's id, and the restarted page shows that
                // as item 2.
                Assert.Contains("selected=2", screen.Split('\n').First(l => l.Contains("EventsControl.ConnectEventTrigger  ")));
                Assert.Contains("selected=1", screen.Split('\n').First(l => l.Contains("EventsControl.BatteryLowEventTrigger  ")));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void AppGridAddsReplacesDeletesAndLaunches()
        {
            Write("service/apps.txt", "{11111111-0000-0000-0000-000000000001}|Music\n{11111111-0000-0000-0000-000000000002}|Radio\n");
            using (var app = StartWithThree())
            {
                OpenHeadset(app);
                // The grid starts with one app, launched by its fixed id when picked.
                Assert.Contains("rpc: LaunchApp({5B04B775-356B-4AA0-AAF8-6491FFEA5611})", app.Type("pick ApplicationGrid.ApplicationGridViewControl 0"));

                // Choosing apps opens SelectApplicationPage; the pick adds Music, which Done
                // brings into the grid next to Phone.
                app.Type("tap ApplicationGrid.ChooseAppsTextBlock");
                Assert.Contains("page: DeviceHub.App.Pages.SelectApplicationPage", app.Screen());
                app.Type("pick ApplicationList 0");
                app.Type("tap AppBarDoneButton");
                Assert.Contains("ApplicationGrid.ApplicationGridViewControl  GridView  items=[Music | Phone]", app.Screen());

                // Answer 1 replaces the held app with the one picked from the list, so Music gives
                // way to Radio.
                app.Type("hold ApplicationGrid.ApplicationGridViewControl[0]");
                app.Type("answer 1");
                app.Type("pick ApplicationList 0");
                Assert.Contains("items=[Phone | Radio]", app.Screen());

                // Answer 0 deletes the held app, Phone, leaving Radio.
                app.Type("hold ApplicationGrid.ApplicationGridViewControl[0]");
                app.Type("answer 0");
                Assert.Contains("items=[Radio]", app.Screen());
                app.QuitCleanly();
            }

            using (var app = Start())
            {
                OpenHeadset(app);
                Assert.Contains("ApplicationGrid.ApplicationGridViewControl  GridView  items=[Radio]", app.Screen());
                // After the restart the grid is kept, and picking its only app launches Radio's
                // id.
                Assert.Contains("rpc: LaunchApp({11111111-0000-0000-0000-000000000002})", app.Type("pick ApplicationGrid.ApplicationGridViewControl 0"));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void LocationSettingAndAboutPagesOpen()
        {
            using (var app = StartWithThree())
            {
                app.Type("tap AppBarLocationButton");
                Assert.Contains("LocationToggleSwitch  ToggleSwitch  on=True", app.Screen());
                // The switch starts on: this toggle turns it off unchecked, and the next turns it
                // back on and sends SetLocation(True).
                app.Type("toggle LocationToggleSwitch");
                Assert.Contains("rpc: SetLocation(True)", app.Type("toggle LocationToggleSwitch"));
                app.Type("back");
                app.Type("tap AppBarAboutButton");
                Assert.Contains("page: DeviceHub.App.Pages.AboutPage", app.Screen());
                app.QuitCleanly();
            }

            // A Windows 10 phone opens its own location settings.
            Write("registry/SOFTWARE/OEM/Nokia/DeviceHub/IsWin10", "1");
            using (var app = Start())
            {
                // With the flag set, the button launches the system's location settings instead of
                // opening LocationSettingPage.
                Assert.Contains("launch: ms-settings:privacy-location", app.Type("tap AppBarLocationButton"));
                OpenHeadset(app);
                Assert.Contains("launch: ms-settings:privacy-location", app.Type("tap UseBubble.LocationButton"));
                app.QuitCleanly();
            }
        }

        [Fact]
        public void ChargerAndDockPagesShowTheirAccessory()
        {
            WriteDock();
            using (var app = StartWithThree())
            {
                app.Type("tap PairedDevicesList[2]");
                var charger = app.Screen();
                Assert.Contains("page: DeviceHub.App.WirelessCharger.Pages.ChargerPage", charger);
                // UseText holds a resource key, so the checks show which text each page chose: the
                // charger is not connected, and the dock is (connected|1).
                Assert.Contains("UseText  TextBlock  \"NLNokiaDeviceHubDisconnectedPlugInText\"", charger);
                app.Type("back");
                app.Type("tap PairedDevicesList[3]");
                var dock = app.Screen();
                Assert.Contains("page: DeviceHub.App.Pages.UsbDockPage", dock);
                Assert.Contains("UseText  TextBlock  \"NLNokiaDeviceHubUseOwnAppText\"", dock);
                app.QuitCleanly();
            }
        }
    }
}
