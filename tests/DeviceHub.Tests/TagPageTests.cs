using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common.Models;
using Common.TreasureTag;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using DeviceHub.App.TreasureTag.Pages;
using DeviceHub.App.TreasureTag.UserControls;
using DeviceHub.App.UserControls.ValueCards;
using DeviceHub.Stubs;
using Windows.Devices.Bluetooth;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// The tag's page, played as a person plays the phone: a paired tag's device file and its GATT files under the
    /// phone root, the app started and the tag opened from its list, typed commands, and what the phone shows printed.
    /// </summary>
    public class TagPageTests : PhoneTest
    {
        private const string Devices = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\Devices\";
        private const string AlertLevel = "00002a06-0000-1000-8000-00805f9b34fb";
        private const string Identify = "f000ffc1-0451-4000-b000-000000000000";

        /// <summary>A paired tag in reach: its device file (extra lines after the state) and its characteristics.</summary>
        private void Tag(ulong address, string state = "BDS_CONNECTED", string extra = "")
        {
            var hex = address.ToString("X12");
            var colons = string.Join(":", Enumerable.Range(0, 6).Select(i => hex.Substring(i * 2, 2)));
            Write(Devices + "tag" + hex, "eventname|btdeviceevent\nname|Nokia Treasure Tag\nbtaddress|" + colons + "\nstate|" + state + "\n" + extra);
            Characteristic(address, AlertLevel, "00");
            Characteristic(address, "00002a19-0000-1000-8000-00805f9b34fb", "4B");
            Characteristic(address, "90008801-0000-1000-8000-0002ee000001", "FF333333");
            Characteristic(address, "90008803-0000-1000-8000-0002ee000001", "00");
            Characteristic(address, Identify, "00");
            Characteristic(address, "00002a28-0000-1000-8000-00805f9b34fb", "332E3000");
            Write("location.txt", "60.1702 24.9390");
        }

        private void Characteristic(ulong address, string uuid, string hex) => Write("gatt/" + address.ToString("X12") + "/" + uuid, hex);

        private static string Write(ulong address, string hex) => "gatt: write " + address.ToString("X12") + " " + AlertLevel + " " + hex;

        /// <summary>
        /// The phone joins a Wi-Fi network, and the SSID is recorded as the Wi-Fi task records it. (The app records it
        /// too, through the tags' one shared QuietZoneSettings; in one test process that object outlives the phone root
        /// it was made on, so the test records it on this phone.)
        /// </summary>
        private void Connected(string ssid)
        {
            Write("wifi/connected.txt", ssid);
            new QuietZoneSettings().ConnectedWifiSsid = ssid;
        }

        /// <summary>The person waits until the tag's page has set the tag up; its quiet-zone link answers only then.</summary>
        private static Action TagSetUp() => Until(() =>
        {
            var bar = OnScreen<TreasureTagPage>() == null ? null : XamlTree.FindByName(OnScreen<TreasureTagPage>(), "ConfigureTagSettingsBar");
            return bar != null && typeof(TagSettingsBar).GetField("ManageQuietZone", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar) != null;
        });

        /// <summary>The person waits until the tag's page has connected it.</summary>
        private static Action Connects(ulong address) => Until(() => SettingsFactory.ForDevice(address).ConnectionState == ConnectionState.Connected);

        /// <summary>The person waits until count quiet zones are saved and the quiet-zone page lists them again.</summary>
        private static Action Saved(int count) => () =>
        {
            Until(() => WifiQuietZoneListsSettings.Instance.GetSavedSsidList().Count == count)();
            Until(() => OnScreen<QuietZonePage>()?.WifiData.Count == count)();
        };

        /// <summary>
        /// The app has known the paired tags since an earlier start. In one test process the app's device list outlives
        /// each start, so a tag it has not seen yet would count as just paired, which runs the pairing setup.
        /// </summary>
        private static void KnownToTheApp()
        {
            var list = DeviceHubWP.App.PairedDeviceContainer.PairedDevices;
            var configuration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            foreach (var device in DeviceParser.Scan(configuration.DeviceFolder, null))
            {
                if (!list.Any(known => known.BluetoothAddress == device.BluetoothAddress)) list.Add(device);
            }
        }

        /// <summary>
        /// Starts the app (first use done), opens the tag's page from the list and plays the steps, then goes back to the
        /// list, so the pages let go of what they watch; what it printed.
        /// </summary>
        private static List<string> Session(ulong address, params object[] steps)
        {
            Action backToTheList = () => Execute.OnUiThread(() =>
            {
                var frame = (Frame)Window.Current.Content;
                while (frame.CanGoBack) frame.GoBack();
            });
            steps = new object[] { "tap PairedDevicesList[0]" }.Concat(steps).Concat(new object[] { backToTheList }).ToArray();
            FirstTimeUse.SetFirstTimeApplicationUseCompleted(true);
            FirstTimeUse.SetFtuStarted(address);
            KnownToTheApp();
            var printed = SessionOutput = new StringWriter();
            var errors = new StringWriter();
            var shown = Console.Out;
            var shownErrors = Console.Error;
            Console.SetOut(printed);
            Console.SetError(errors);
            int exitCode;
            try
            {
                exitCode = Phone.Run(() => new DeviceHubWP.App(), new string[0], new Person(steps));
            }
            finally
            {
                Console.SetOut(shown);
                Console.SetError(shownErrors);
            }
            Assert.Equal(0, exitCode);
            Assert.False(errors.ToString().Contains("unhandled exception"), errors.ToString());
            return printed.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        }

        /// <summary>The screen's line for an element.</summary>
        private static string Shown(List<string> printed, string name, int screen = 0)
        {
            var screens = printed.Select((line, i) => (line, i)).Where(p => p.line.StartsWith("page: ")).Select(p => p.i).ToList();
            var start = screens[screen];
            return printed.Skip(start + 1).TakeWhile(l => l.StartsWith("  ")).FirstOrDefault(l => l.StartsWith("  " + name + "  "));
        }

        [Fact]
        public void RingingTheTagWritesTheImmediateAlertAndTheStopWritesItBack()
        {
            const ulong address = 0x001A7D000101;
            Tag(address);

            var printed = Session(address, "pick Pivot 1", "tap FindTagPlayControl.RootControl", "screen", "tap FindTagPlayControl.RootControl", "screen");

            var ring = printed.IndexOf(Write(address, "02"));
            var stop = printed.IndexOf(Write(address, "00"));
            Assert.True(ring >= 0 && stop > ring, string.Join("\n", printed));
            Assert.Contains("\"NLDevicehubPlayingtagText\"", Shown(printed, "FindTagPlayControl.CommandTextBlock", 0));
            Assert.Contains("\"NLDevicehubPlaytagText\"", Shown(printed, "FindTagPlayControl.CommandTextBlock", 1));
        }

        [Fact]
        public void MuteSavesTheSettingWritesTheAlertLevelAndUpdatesTheTile()
        {
            const ulong address = 0x001A7D000102;
            Tag(address);

            // The tag's file says connected, but the mute is offered only once the app has connected the tag itself.
            var printed = Session(address, "screen", "tap UserControl.ConnectButton", Connects(address), "tap AppBarPinButton",
                Printed("tile: " + address + " pinned"), "tap AppBarMuteButton", Printed("_Muted_"), "screen");

            Assert.DoesNotContain("  enabled", Shown(printed, "AppBarMuteButton", 0));
            Assert.True(SettingsFactory.ForDevice(address).IsMutedManually);
            Assert.Contains(Write(address, "00"), printed);
            Assert.Contains(printed, l => l.StartsWith("tile: " + address + " updated: ") && l.Contains("_Muted_"));
            Assert.Contains("\"NLPreciousPlayAlarmOnTagOptionText\"", Shown(printed, "AppBarMuteButton", 1));

            printed = Session(address, "tap AppBarMuteButton", Printed(Write(address, "02")));
            Assert.False(SettingsFactory.ForDevice(address).IsMutedManually);
            Assert.Contains(Write(address, "02"), printed);
        }

        [Fact]
        public void ConnectAndDisconnectGoThroughTheGattConnection()
        {
            const ulong address = 0x001A7D000103;
            Tag(address);
            var afterDisconnect = ConnectionState.Idle;

            var printed = Session(address, "tap AppBarDisconnectButton",
                Printed("bt: disconnect " + address.ToString("X12")),
                (Action)(() => afterDisconnect = SettingsFactory.ForDevice(address).ConnectionState),
                "pick Pivot 1", "tap FindBubble.ConnectButton", Connects(address));

            Assert.Equal(ConnectionState.ManuallyDisconnected, afterDisconnect);
            Assert.Equal(ConnectionState.Connected, SettingsFactory.ForDevice(address).ConnectionState);
            var hex = address.ToString("X12");
            Assert.True(printed.IndexOf("bt: disconnect " + hex) >= 0 && printed.IndexOf("bt: connect " + hex) > printed.IndexOf("bt: disconnect " + hex), string.Join("\n", printed));
        }

        [Fact]
        public void OnWindows10ATagThatFailedToConnectConnectsOnceInReach()
        {
            const ulong address = 0x001A7D00010D;
            Write(@"registry\SOFTWARE\OEM\Nokia\DeviceHub\IsWin10", "1");
            Write(Devices + "tag" + address.ToString("X12"), "eventname|btdeviceevent\nname|Nokia Treasure Tag\nbtaddress|00:1A:7D:00:01:0D\nstate|BDS_PAIRED\n");

            // Out of reach, the connection fails; in reach, the tag connects when asked again.
            Func<bool> idle = () => !OnScreen<TreasureTagPage>().ViewModel.TreasureTagDevice.IsBusy;
            var printed = Session(address, TagSetUp(), Until(idle), "tap UserControl.ConnectButton", Until(idle),
                (Action)(() => Tag(address, "BDS_PAIRED")),
                Until(() => Common.Gatt.Connection.ForAddress(address).IsConnected),
                "tap UserControl.ConnectButton", Printed("bt: connect " + address.ToString("X12")));

            Assert.Contains("bt: connect " + address.ToString("X12"), printed);
        }

        [Fact]
        public void ChoosingTheReminderIconSavesItAndUpdatesTheTile()
        {
            const ulong address = 0x001A7D000104;
            Tag(address);

            var printed = Session(address, "tap AppBarPinButton", Printed("tile: " + address + " pinned"), "pick ConfigureTagSettingsBar.ReminderSelection.TagIconSelector 3", "pick Pivot 2", "screen");

            Assert.Equal(TagIconType.Keys, SettingsFactory.ForDevice(address).TagIcon);
            Assert.Contains(printed, l => l.StartsWith("tile: " + address + " updated: ") && l.Contains("_Keys.png"));
            Assert.Contains("Ic_UseFindConfigure_TreasureTag_Keys.png", Shown(printed, "UseTagMainBar.TagIconImage"));
        }

        [Fact]
        public void QuietZonesListTheWifiProfilesSaveAndRemoveChoicesAndLaunchTheWifiSettings()
        {
            const ulong address = 0x001A7D000105;
            Tag(address);
            Write("wifi/profiles.txt", "Home\nOffice\nCafe\n");
            Connected("Office");
            WifiQuietZoneListsSettings.Instance.SetSavedSsidList(new List<string>());

            var printed = Session(address,
                TagSetUp(), "toggle ConfigureTagSettingsBar.QuietZoneToggle", "tap ConfigureTagSettingsBar.ManageQuietZoneText", "tap AddWifiZoneText",
                "screen", "toggle WiFiListControl 1", "toggle WiFiListControl 2", "tap OkButton", Saved(2), "screen",
                "tap AddWifiZoneText", "toggle WiFiListControl 2", "tap OkButton", Saved(1), "screen", "tap WifiSettingsLink");

            Assert.True(SettingsFactory.ForDevice(address).IsQuietZoneEnabled);
            Assert.Contains("items=[Office [ ] | Home [ ] | Cafe [ ]]", Shown(printed, "WiFiListControl", 0));
            Assert.Contains("items=[Home | Cafe]", Shown(printed, "WiFiMuteZoneListControl", 1));
            Assert.Contains("items=[Home]", Shown(printed, "WiFiMuteZoneListControl", 2));
            Assert.Equal(new List<string> { "Home" }, WifiQuietZoneListsSettings.Instance.GetSavedSsidList());
            Assert.Contains("launch: ms-settings-wifi:", printed);
        }

        [Fact]
        public void MissingConsentShowsTheControlWhoseButtonLaunchesTheSettings()
        {
            const ulong address = 0x001A7D000106;
            Tag(address);
            Characteristic(address, "consent", "DeniedByUser");

            var printed = Session(address, "screen", "tap NoConsentDialog.SettingsButton");

            Assert.EndsWith("  visible", Shown(printed, "NoConsentDialog"));
            Assert.Contains("launch: ms-settings:privacy-customdevices", printed);

            Characteristic(address, "consent", "Allowed");
            printed = Session(address, "screen");
            Assert.EndsWith("  collapsed", Shown(printed, "NoConsentDialog"));
        }

        [Fact]
        public void TheFindPivotAndTheMapShowTheLastSeenPlaceAndLaunchDirections()
        {
            const ulong address = 0x001A7D000107;
            Tag(address, "BDS_PAIRED", "location|lat=60.1699###long=24.9384###time=14/12/2015 10:00:00\ndisconnecttime|14/12/2015 10:05:00\n");
            Write("maps/addresses.txt", "60.1699 24.9384|Mannerheimintie 1|Helsinki\n");

            // The address is looked up once the map has found the phone's location service on (and told the service so).
            var printed = Session(address, Printed("rpc: SetLocation(True)"), "pick Pivot 1",
                Until(() => OnScreen<TreasureTagPage>()?.ViewModel.TreasureTagDevice.LastSeenInformation.AddressVisibility == Visibility.Visible), "screen", "tap Map", "screen", "tap MyLocationButton", "tap DirectionsButton");

            Assert.Contains("\"Mannerheimintie 1, Helsinki, ", Shown(printed, "Map.UserControl.NearTextBlock", 0));
            Assert.Contains("\"Nokia Treasure Tag\"", Shown(printed, "Map.UserControl.AccessoryNameText", 1));
            Assert.Contains("launch: directions://v1.0/?destination.latlon=60.1699,24.9384", printed);
        }

        [Fact]
        public void TheFirmwarePageSaysWhetherTheTagNeedsTheImagePackagedWithTheApp()
        {
            const ulong address = 0x001A7D000108;
            Tag(address);

            // The service reports the tag connected: the tag's own setup runs and asks the tag for its image header,
            // which the tag answers (version 3, image A) on the identify characteristic.
            var printed = Session(address,
                (Action)(() => OnScreen<TreasureTagPage>().ViewModel.TreasureTagDevice.OnConnectOccured()),
                Printed("gatt: write " + address.ToString("X12") + " " + Identify + " 01"),
                (Action)(() => Characteristic(address, Identify, "0600AB00")),
                Until(() => OnScreen<TreasureTagPage>().ViewModel.TreasureTagDevice.IsFirmwareUpdateAvailabilityChecked),
                "tap AppBarFwUpdateButton", "screen");

            Assert.Contains("gatt: write " + address.ToString("X12") + " " + Identify + " 01", printed);
            Assert.Contains("\"3.0\"", Shown(printed, "VersionText"));
            Assert.Contains("\"NLNokiaDeviceHubFirmwareUpdateAvailableText\"", Shown(printed, "StatusText"));
        }

        [Fact]
        public void TheValueCardSelectorOffersTheTagsCardsAndReturnsTheChosenOne()
        {
            const ulong address = 0x001A7D000109;
            Tag(address);
            ValueCardSelectorControl selector = null;
            Helper.PageReturnValue = null;

            Session(address,
                (Action)(() => Execute.OnUiThread(() => OnScreen<Page>().Frame.Navigate(typeof(ValueCardSelectorPage)))), "screen",
                (Action)(() => selector = (ValueCardSelectorControl)XamlTree.FindByName(OnScreen<ValueCardSelectorPage>(), "ValueCardSelector")),
                (Action)(() => Execute.OnUiThread(() => selector.ValueCards.First(card => card != null).SelectedAction())), "screen");

            // TagFinder is the Find card and the preselected one; TagReminder is the Customize card.
            Assert.Equal(new[] { ValueCardType.Find, ValueCardType.Customize }, selector.ValueCards.Select(card => card.CardType));
            Assert.Equal(new[] { true, false }, selector.ValueCards.Select(card => card.IsSelected));
            Assert.Equal(ValueCardType.Find, Helper.PageReturnValue);
        }

        [Fact]
        public void TheFindCardRunsItsActionsAndTheInviteToChargeCardShowsThePhonesBattery()
        {
            const ulong address = 0x001A7D00010A;
            Tag(address);
            var clicks = 0;

            var printed = Session(address,
                (Action)(() => Execute.OnUiThread(() =>
                {
                    var grid = (Grid)XamlTree.FindByName(OnScreen<TreasureTagPage>(), "LayoutRoot");
                    var card = new ValueCard { Name = "Card", Mode = CardMode.Use, ActionButtonClickedAction = () => clicks++ };
                    card.ValueCardTypeProperty = ValueCardType.FindMyStuff;
                    grid.Children.Add(card);
                    PhoneBattery.Instance.Level = 57;
                    grid.Children.Add(new InviteToCharge { Name = "Charge", PhoneBattery = PhoneBattery.Instance });
                })),
                "tap Card.Find.PlayStopEllipse", "tap Card.Find.PlayStopEllipse",
                (Action)(() => Assert.Equal("57%", ((InviteToCharge)XamlTree.FindByName(OnScreen<TreasureTagPage>(), "Charge")).BatteryLevelString)));

            Assert.Equal(2, clicks);
        }

        [Fact]
        public void AlertLevelFollowsManualMuteQuietZoneAndTheConnectedWifi()
        {
            const ulong address = 0x001A7D00010B;
            Tag(address);
            Write("wifi/profiles.txt", "Home\nCafe\n");
            Connected("Home");
            WifiQuietZoneListsSettings.Instance.SetSavedSsidList(new List<string>());

            // Connected, not muted: high alert. Muted by hand: none. Unmuted: high again.
            var printed = Session(address, "tap UserControl.ConnectButton", Connects(address), "tap AppBarMuteButton", Printed(Write(address, "00")),
                "tap AppBarMuteButton", Printed(Write(address, "02")));
            Assert.Equal(new[] { Write(address, "00"), Write(address, "02") }, printed.Where(l => l.Contains(AlertLevel)));

            // Home made a quiet zone while the phone is on it, and the tag's quiet zone on: none.
            printed = Session(address, TagSetUp(), "toggle ConfigureTagSettingsBar.QuietZoneToggle", "tap ConfigureTagSettingsBar.ManageQuietZoneText",
                "tap AddWifiZoneText", "toggle WiFiListControl 0", "tap OkButton", Printed(Write(address, "00"), "tap OkButton"));
            Assert.Equal(Write(address, "00"), printed.Last(l => l.Contains(AlertLevel)));
            Assert.Equal(Common.TreasureTag.AlertLevel.None, SettingsFactory.ForDevice(address).AlertLevel);

            // The phone moves to another network: on leaving the quiet zones the tag alerts again.
            Connected("Cafe");
            printed = Session(address, TagSetUp(), "tap ConfigureTagSettingsBar.ManageQuietZoneText", "tap AddWifiZoneText", "tap CancelButton",
                Printed(Write(address, "02"), "tap CancelButton"));
            Assert.Equal(Write(address, "02"), printed.Last(l => l.Contains(AlertLevel)));

            // Back on Home with the tag's quiet zone switched off: the tag alerts on Home too.
            Connected("Home");
            printed = Session(address, "toggle ConfigureTagSettingsBar.QuietZoneToggle", Printed(Write(address, "02"), "toggle"));
            Assert.False(SettingsFactory.ForDevice(address).IsQuietZoneEnabled);
            Assert.Equal(Write(address, "02"), printed.Last(l => l.Contains(AlertLevel)));
            Assert.Equal(Common.TreasureTag.AlertLevel.High, SettingsFactory.ForDevice(address).AlertLevel);
        }

        /// <summary>The tag's image header against the image packaged for its colour and other slot.</summary>
        private static async Task<bool> UpdateNeeded(BluetoothLEDevice tag, short version, char slot, string tagRevision)
        {
            return await TTFirmwareUpdateHelper.IsUpdateNeeded(tag, new OADImgHdr { ver = version, imgType = slot }, tagRevision);
        }

        [Fact]
        public async Task FirmwareComparisonAgainstThePackagedImages()
        {
            const ulong address = 0x001A7D00010C;
            Characteristic(address, "90008801-0000-1000-8000-0002ee000001", "FF333333");
            var tag = await BluetoothLEDevice.FromBluetoothAddressAsync(address);

            // The packaged 3.2 images (placeholders): slot A version 32, slot B version 33.
            Assert.True(await UpdateNeeded(tag, 3, 'A', "3.0"));
            Assert.True(await UpdateNeeded(tag, 31, 'B', "3.0"));
            Assert.False(await UpdateNeeded(tag, 32, 'A', "3.2"));
            Assert.False(await UpdateNeeded(tag, 33, 'B', "3.2"));
            Assert.False(await UpdateNeeded(tag, 3, 'A', "3.1"));

            // A tag colour without an image: no update.
            Characteristic(address, "90008801-0000-1000-8000-0002ee000001", "FF000000");
            Assert.False(await UpdateNeeded(tag, 3, 'A', "3.0"));
        }
    }
}
