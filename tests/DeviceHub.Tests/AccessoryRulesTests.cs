using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Utils;
using DeviceHub.ServiceWrapper;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>The rules the accessory list's jobs rest on: which page an accessory opens, what removing one cleans up,
    /// and renaming one that is no longer paired.</summary>
    public class AccessoryRulesTests : AppTest
    {
        /// <summary>Runs the work on the UI thread; an exception it throws comes back here.</summary>
        private static async Task OnUiThread(Action work)
        {
            Exception failure = null;
            await CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            if (failure != null) throw new Exception("failed on the UI thread", failure);
        }

        /// <summary>The page NavigateToDeviceSpecificPage opens for an accessory that has been set up; null for none.</summary>
        private static async Task<Type> PageFor(Device device)
        {
            FirstTimeUse.SetFtuStarted(device.BluetoothAddress);
            Frame frame = null;
            await OnUiThread(() =>
            {
                // The pages read the app's resources. The app object is made, but not started: what its pages
                // would hand to the UI thread for later is left undone here, as in the other tests of this process.
                if (!(Application.Current is DeviceHubWP.App)) new DeviceHubWP.App();
                Helper.IsBackgroundTask = true;
                frame = new Frame();
                Window.Current.Content = frame;
                NavigationController.NavigateToDeviceSpecificPage(new RPCInterface(), device);
            });
            return frame.Content?.GetType();
        }

        private static Device Parse(string name, string address) =>
            DeviceParser.Parse("eventname|btdeviceevent\nname|" + name + "\nbtaddress|" + address + "\nstate|BDS_PAIRED\n");

        [Fact]
        public async Task PageIsChosenByAccessoryId()
        {
            Assert.Equal(typeof(DeviceHub.App.Pages.ThirdPartyAccessoryPage), await PageFor(Parse("BH-121", "00:1a:7d:00:00:01")));
            Assert.Equal(typeof(DeviceHub.App.TreasureTag.Pages.TreasureTagPage), await PageFor(Parse("Nokia Treasure Tag", "d0:39:72:00:00:02")));
            Assert.Equal(typeof(DeviceHub.App.WirelessCharger.Pages.ChargerPage), await PageFor(Parse("Nokia Wireless Charger", "d0:39:72:00:00:03")));
            Assert.Equal(typeof(DeviceHub.App.Pages.UsbDockPage), await PageFor(DeviceParser.Parse("eventname|usbdockevent\nname|Microsoft Display Dock\nconnected|1\n")));

            // An accessory the app has no id for opens the Lumia accessory page when it is a Bluetooth device, and
            // nothing when it is not.
            var unknownHeadset = new BluetoothDevice(DeviceStateEventParser.Parse("eventname|btdeviceevent\nname|Some headset\nbtaddress|00:1a:7d:00:00:04\n"));
            Assert.Equal(typeof(DeviceHub.App.Pages.LumiaAccessoryPage), await PageFor(unknownHeadset));
            Assert.Null(await PageFor(Parse("Some headset", "00:1a:7d:00:00:05")));
        }

        [Fact]
        public async Task LumiaAndLegacySetUpPagesOpenOnTheirAccessory()
        {
            // The legacy set-up page and the Lumia accessory page are for accessories whose id the app's lists
            // never give; opened directly, each shows its accessory.
            var headset = new BluetoothDevice(DeviceStateEventParser.Parse("eventname|btdeviceevent\nname|Some headset\nbtaddress|00:1a:7d:00:00:06\n"));
            await PageFor(headset);
            object legacyName = null;
            await OnUiThread(() =>
            {
                var frame = (Frame)Window.Current.Content;
                frame.Navigate(typeof(DeviceHub.App.Pages.LegacyThirdPartyFtuPage), headset);
                legacyName = ((TextBox)DeviceHub.Stubs.XamlTree.FindByName(frame.Content, "NameTextBox")).Text;
            });
            Assert.Equal("Some headset", legacyName);
            Assert.False(FirstTimeUse.IsFirstTime(headset.BluetoothAddress));
        }

        [Fact]
        public void RemovingFromTheAccessoryPageCleansUpAndGoesBack()
        {
            WriteThreeAccessories();
            SetUp(Headset, Tag, Charger);
            using (var app = Start())
            {
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 0");
                app.Type("type NameTextBox Office headset");
                app.Type("tap AppBarSaveButton");
                app.Type("tap PairedDevicesList[0]");
                app.Type("tap AppBarPinButton");
                app.WaitFor("tile: 113780617491 pinned");
                Assert.True(File.Exists(Path.Combine(Root, "tiles", Headset + ".json")));

                var removed = app.Type("tap RemovAppBarButton");
                Assert.Contains("bt: unpair 001A7DDA7113", removed);
                Assert.Contains("tile: 113780617491 unpinned", removed);
                var screen = app.ScreenUntil(s => !List(s).Contains("Office headset") && !List(s).Contains("BH-121"), "the headset to leave the list");
                Assert.Contains("page: DeviceHub.App.Pages.MainPage", screen);
                app.QuitCleanly();
            }
            Assert.False(File.Exists(Path.Combine(Root, "tiles", Headset + ".json")));
            Assert.Null(SettingsOf(Headset));
        }

        [Fact]
        public void RenamingAnAccessoryNoLongerPairedTouchesNoTile()
        {
            WriteThreeAccessories();
            SetUp(Headset, Tag, Charger);
            using (var app = Start())
            {
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 1");
                app.Type("hold PairedDevicesList[0]");
                app.Type("answer 0");
                File.Delete(DeviceHub.Stubs.PhoneRoot.Map(Devices + "a_headset"));

                app.Type("type NameTextBox Gone headset");
                var saved = app.Type("tap AppBarSaveButton");
                Assert.DoesNotContain("tile: ", saved);
                app.ScreenUntil(s => !List(s).Contains("headset") && !List(s).Contains("BH-121"), "the headset to leave the list");
                app.QuitCleanly();
            }
            // The name is still kept with the accessory's settings, and its tile keeps the name it had.
            Assert.Equal("Gone headset", (string)SettingsOf(Headset)["NickName"][1]);
            Assert.Contains("\"DisplayName\": \"BH-121\"", File.ReadAllText(Path.Combine(Root, "tiles", Headset + ".json")));
        }
    }
}
