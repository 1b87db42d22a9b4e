/*
 * Runs the app's background tasks the way the task host runs them, after setting up the phone's
 * state as files: device descriptors, GATT characteristic values, settings and OEM trigger files.
 * Each test then checks the lines the task printed (toasts, tiles, rpc calls) or what it left
 * behind (characteristic values, settings, registrations). OEM events go through Fire, which drops
 * a trigger file and runs the dispatcher under its "DH4.1-OemTask" registration. Tests that use
 * Fire must therefore first create that registration and its event table, with RegisterOemTasks or
 * OemBackgroundTask.Register. Ran is static and shared by the two sample sub-tasks, so a test
 * clears it before each check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag.QuietZone;
using Common.Utils;
using DeviceHub.Stubs;
using DeviceHub.Tasks;
using DeviceHub.Tasks.TreasureTag;
using DeviceHub.Tasks.WirelessCharger;
using Newtonsoft.Json.Linq;
using Windows.ApplicationModel.Background;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Background;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage;
using Xunit;
using ChargerGatt = Common.WirelessCharger.Gatt.GattCharacteristics;

namespace DeviceHub.Tests
{
    /// <summary>
    /// 004's background tasks, each run as the task host runs it, on device, trigger and GATT files written here.
    /// The OEM sub-tasks are internal: they run through the dispatcher and the table that the registrar makes.
    /// </summary>
    public class TaskTests : PhoneTest
    {
        /// <summary>
        /// Phone-side root that Device, Fire and the firmware folder are built on. The trailing
        /// backslash is needed because these paths are joined by plain concatenation.
        /// </summary>
        private const string DhFolder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\";
        /// <summary>
        /// Characteristic UUIDs used both as file names under an accessory's gatt folder and to
        /// look up characteristics in Notified.
        /// </summary>
        private static readonly Guid KeyPress = new Guid("90008808-0000-1000-8000-0002ee000001");
        private static readonly Guid MotionAlert = new Guid("9000880c-0000-1000-8000-0002ee000001");
        private static readonly Guid AlertLevel = new Guid("00002a06-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Writes a device descriptor as one "key|value" pair per line, joined by "\n" and ending
        /// with a newline. This is the same format Fire uses for trigger files.
        /// </summary>
        private void Device(string file, params string[] lines) => Write(DhFolder + @"Devices\" + file, string.Join("\n", lines) + "\n");

        private void Accessory(ulong address, params (Guid Uuid, string Hex)[] characteristics)
        {
            // Each value is a hex string in a file named by the address as 12 uppercase hex digits
            // and the UUID in "D" form. For example, 0x001a7d0010b1 gives the folder
            // "001A7D0010B1".
            foreach (var c in characteristics) Write("gatt/" + address.ToString("X12") + "/" + c.Uuid.ToString("D"), c.Hex);
        }

        /// <summary>
        /// Reads back the value a task wrote. The path shape must match the one Accessory writes,
        /// including the uppercase X12 folder name.
        /// </summary>
        private string Value(ulong address, Guid uuid) => File.ReadAllText(Path.Combine(Root, "gatt", address.ToString("X12"), uuid.ToString("D")));

        /// <summary>The lines printed while the work runs.</summary>
        private static async Task<string[]> Printed(Func<Task> work)
        {
            // Console.Out is process-wide, so the original writer is kept here and put back in the
            // finally block even when the work throws. Without that, later output would stay
            // captured.
            var shown = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                await work();
            }
            finally
            {
                Console.SetOut(shown);
            }
            // Empty entries are dropped, so the trailing newline does not yield a blank last line.
            return printed.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Runs the task as the host does and gives back the lines it printed.</summary>
        private static Task<string[]> Run(IBackgroundTask task, object details = null, BackgroundTaskRegistration registration = null) =>
            Printed(() => new BackgroundTaskInstance(registration, details).RunAsync(task));

        /// <summary>
        /// Single throws if no registration, or more than one, bears the name, so callers need
        /// exactly one in place.
        /// </summary>
        private static BackgroundTaskRegistration Registration(string name) =>
            (BackgroundTaskRegistration)BackgroundTaskRegistration.AllTasks.Values.Single(t => t.Name == name);

        /// <summary>Drops an OEM trigger file and runs the dispatcher's registration.</summary>
        private Task<string[]> Fire(params string[] trigger)
        {
            // Each trigger file gets a fresh GUID name so repeated fires never overwrite a file
            // still waiting. It goes in the folder named after the dispatcher's full type name.
            Write(DhFolder + @"OemTriggers\DeviceHub.Tasks.OemBackgroundTask\" + Guid.NewGuid().ToString("N"), string.Join("\n", trigger) + "\n");
            // Registration throws unless the dispatcher was registered earlier in the test.
            return Run(new OemBackgroundTask(), null, Registration("DH4.1-OemTask"));
        }

        /// <summary>
        /// Creates the dispatcher registration together with its table of OEM sub-tasks per event;
        /// PreInstallRegistersTheDispatcherAndItsTable lists those events.
        /// </summary>
        private static async Task RegisterOemTasks() => await BackgroundTaskRegistrar.RegisterTasksOnLaunchOrUpdate();

        private static async Task<GattCharacteristicNotificationTriggerDetails> Notified(ulong address, Guid service, Guid uuid)
        {
            // Takes the first characteristic with that UUID in the service. The [0] index throws
            // if Accessory wrote none for that UUID.
            var characteristic = (await BluetoothLEDevice.FromBluetoothAddressAsync(address)).GetGattService(service).GetCharacteristics(uuid)[0];
            // The trigger details carry the characteristic's current value, so the task sees the
            // hex string Accessory wrote as the notified value.
            return new GattCharacteristicNotificationTriggerDetails(characteristic, (await characteristic.ReadValueAsync()).Value);
        }

        /// <summary>
        /// Uses lowercase x12, unlike the uppercase gatt folders. For example, 0x001a7d0011c1 gives
        /// "BTHLE#Dev_001a7d0011c1#GATT".
        /// </summary>
        private static string DeviceId(ulong address) => "BTHLE#Dev_" + address.ToString("x12") + "#GATT";

        private sealed class ForEventA : IBackgroundTask
        {
            /// <summary>
            /// Records "A:" plus the event name of the trigger the dispatcher handed to this type,
            /// looked up through OemTrigger.ForTask keyed by its own type.
            /// </summary>
            public void Run(IBackgroundTaskInstance taskInstance) => Ran.Add("A:" + OemTrigger.ForTask(taskInstance, typeof(ForEventA)).TriggerDetails["eventname"]);
        }

        private sealed class ForAll : IBackgroundTask
        {
            public void Run(IBackgroundTaskInstance taskInstance) => Ran.Add("all:" + OemTrigger.ForTask(taskInstance, typeof(ForAll)).TriggerDetails["eventname"]);
        }

        /// <summary>
        /// Shared by ForEventA and ForAll across runs, so it is cleared before every expectation.
        /// </summary>
        private static readonly List<string> Ran = new List<string>();

        [Fact]
        public async Task DispatcherRunsTheTasksOfTheEventAndOfAllUntilUnregistered()
        {
            // Creates the "DH4.1-OemTask" registration that Fire looks up.
            await OemBackgroundTask.Register();
            var table = new OemBackgroundTask();
            // A task given an event name runs only for that event.
            table.RegisterBackgroundTask(new ForEventA(), "evA");
            table.RegisterBackgroundTask(new ForEventA(), "evA"); // kept once
            // Without an event name the task runs for every event, as the "all:" entries below
            // show.
            table.RegisterBackgroundTask(new ForAll());
            Ran.Clear();

            await Fire("eventname|evA");
            // Sorted because the order in which the dispatcher runs its sub-tasks is not part of
            // what is checked.
            Assert.Equal(new[] { "A:evA", "all:evA" }, Ran.OrderBy(r => r));
            Ran.Clear();
            // Every trigger file waiting is handled in the one run.
            Write(DhFolder + @"OemTriggers\DeviceHub.Tasks.OemBackgroundTask\second", "eventname|evC\n");
            // Nothing is registered for evB or evC, so only ForAll runs, once for each of the two
            // files.
            await Fire("eventname|evB");
            Assert.Equal(new[] { "all:evB", "all:evC" }, Ran.OrderBy(r => r));

            // Removed using a fresh instance, so the table matches tasks by their class rather
            // than by instance.
            table.UnregisterBackgroundTask(new ForAll());
            Ran.Clear();
            await Fire("eventname|evA");
            Assert.Equal(new[] { "A:evA" }, Ran);
        }

        [Fact]
        public async Task TileTaskShowsConnectedAndDisconnectedTilesAndNothingWithoutATrigger()
        {
            const ulong address = 0x001a7d0010a1;
            Write("tiles/" + address + ".json", "{\"TileId\":\"" + address + "\"}");
            await RegisterOemTasks();
            string[] Headset(string state)
            {
                // The same lines serve as the device file and as the trigger, so the task finds
                // the device in the state the event reports.
                var lines = new[] { "eventname|btdeviceevent", "name|BH-121", "btaddress|00:1a:7d:00:10:a1", "state|" + state };
                Device("bh121", lines);
                return lines;
            }

            var connected = await Fire(Headset("BDS_CONNECTED"));
            Assert.Contains("tile: App NLNokiaDeviceHubDevicesConnectedStatusTileText | image: ms-appx:///Assets/StoreLogo.png", connected);
            Assert.Contains(connected, l => l.StartsWith("tile: " + address + " updated: BH-121 | image: ms-appdata:///local/GeneratedTiles/Bh121_Connected_"));

            var disconnected = await Fire(Headset("BDS_PAIRED"));
            // Going from connected to paired clears the app tile's text.
            Assert.Contains("tile: App (empty)", disconnected);
            Assert.Contains(disconnected, l => l.StartsWith("tile: " + address + " updated: BH-121 | image: ms-appdata:///local/GeneratedTiles/Bh121_Disconnected_"));

            // A run with no trigger file waiting prints nothing at all.
            Assert.Empty(await Run(new OemBackgroundTask(), null, Registration("DH4.1-OemTask")));
        }

        [Fact]
        public async Task NightModeWritesTheChargersNightBrightness()
        {
            const ulong address = 0x001a7d0010b1;
            Accessory(address, (ChargerGatt.LightIntensity, "00"));
            var settings = SettingsFactory.ForDevice(address);
            settings.Brightness = 80;
            settings.NightModeBrightness = 10;
            // The expected "0A" is NightModeBrightness 10 in hex, not Brightness 80, with both
            // window ends set to zero.
            settings.NightModeStartTime = settings.NightModeEndTime = TimeSpan.Zero;
            await RegisterOemTasks();

            await Fire("eventname|nightmode", "btaddress|00:1a:7d:00:10:b1");

            Assert.Equal("0A", Value(address, ChargerGatt.LightIntensity));
        }

        [Fact]
        public async Task ToastTaskShowsConnectedAndAccessoryBatteryLowToasts()
        {
            const ulong address = 0x001a7d0010c1;
            var settings = SettingsFactory.ForDevice(address);
            settings.LaunchOnConnectApplicationId = "-";
            settings.ShowToastOnBatteryLow = true;
            await RegisterOemTasks();
            var headset = new[] { "eventname|btdeviceevent", "name|BH-121", "btaddress|00:1a:7d:00:10:c1", "state|BDS_CONNECTED" };
            // Both toasts carry this launch argument, aimed at the accessory page with the address
            // in its colon form.
            const string launch = " [launch: {type=toast,target=accessorypage,targetparameter=||00:1a:7d:00:10:c1}]";

            Assert.Contains("toast: NLNokiaDeviceHubDevicesConnectedStatusTileText" + launch, await Fire(headset));
            // The connected event plus a battery report: level 5, chargingstatus 0.
            var low = headset.Concat(new[] { "changedproperty|batterylevel", "batterylevel|5", "chargingstatus|0" }).ToArray();
            Assert.Contains("toast: NLNokiaDeviceHubBuiltInBatteryLowToastText" + launch, await Fire(low));
            // The identical low report fired a second time shows no toast.
            Assert.DoesNotContain(await Fire(low), l => l.StartsWith("toast:"));
        }

        [Fact]
        public async Task InviteToChargeBlinksTheChargerWhileThePhoneBatteryIsLow()
        {
            const ulong address = 0x001a7d0010d1;
            Device("charger", "eventname|btdeviceevent", "name|Nokia Wireless Charger", "btaddress|00:1a:7d:00:10:d1", "state|BDS_CONNECTED");
            Accessory(address, (ChargerGatt.BatteryLow, "00"));
            // Without this flag the charger's BatteryLow characteristic is not part of the check.
            SettingsFactory.ForDevice(address).IsBatteryLowNotificationEnabled = true;
            await RegisterOemTasks();

            // Phone at level 10 and not charging: the charger's BatteryLow becomes "01". When
            // charging is reported at the same level, it goes back to "00".
            await Fire("eventname|batteryevent", "batterylevel|10", "charging|0");
            Assert.Equal(10, PhoneBattery.Instance.Level);
            Assert.Equal("01", Value(address, ChargerGatt.BatteryLow));
            await Fire("eventname|batteryevent", "batterylevel|10", "charging|1");
            Assert.Equal("00", Value(address, ChargerGatt.BatteryLow));
        }

        [Fact]
        public async Task AppNotificationWritesTheDoubleBlinkOutsideNightMode()
        {
            const ulong address = 0x001a7d0010e1;
            Accessory(address, (ChargerGatt.DoubleBlink, "00"));
            var settings = SettingsFactory.ForDevice(address);
            settings.IsNotificationAppsEnabled = true;
            // The night window starts 2 h after now and ends 3 h after now, wrapped by % 24. At
            // 23:30 that gives 01:30 to 02:30, so the current time always lies outside it.
            settings.NightModeStartTime = TimeSpan.FromHours((DateTime.Now.TimeOfDay.TotalHours + 2) % 24);
            settings.NightModeEndTime = TimeSpan.FromHours((DateTime.Now.TimeOfDay.TotalHours + 3) % 24);
            await RegisterOemTasks();

            // A nonzero appnotify count writes "01"; a count of 0 writes "00".
            await Fire("eventname|appnotify", "btaddress|00:1a:7d:00:10:e1", "appnotify|3");
            Assert.Equal("01", Value(address, ChargerGatt.DoubleBlink));
            await Fire("eventname|appnotify", "btaddress|00:1a:7d:00:10:e1", "appnotify|0");
            Assert.Equal("00", Value(address, ChargerGatt.DoubleBlink));
        }

        [Fact]
        public async Task DockEventShowsTheFirmwareAvailableToast()
        {
            await RegisterOemTasks();

            // The toast's launch argument targets the update page and carries the dock's name from
            // the trigger.
            Assert.Contains("toast: NLNokiaDeviceHubFWUpdateAvailableToastText [launch: {type=toast,target=updatepage,targetparameter=||Microsoft Display Dock}]",
                await Fire("eventname|usbdocktoastevent", "name|Microsoft Display Dock"));
        }

        [Fact]
        public async Task TagGattTaskRingsOnKeyPressSavesBatteryAndAlertsOnMotion()
        {
            const ulong address = 0x001a7d0010f1;
            Device("tag", "eventname|btdeviceevent", "name|Treasure Tag Plus", "btaddress|00:1a:7d:00:10:f1", "state|BDS_CONNECTED");
            Accessory(address, (KeyPress, "01"), (GattCharacteristicUuids.BatteryLevel, "0F"), (MotionAlert, "01"));
            SettingsFactory.ForDevice(address).IsMotionDetectorEnabled = true;

            var keyPress = await Run(new GattBackgroundTask(), await Notified(address, Common.TreasureTag.ExtendedGattServiceUuids.NokiaConfig, KeyPress));
            // Exact, ordered output: the ringtone is played first, then the ringing toast.
            Assert.Equal(new[] { @"rpc: PlaySound(c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\ringtones\tagalert.wav, True)", "toast: NLPreciousTagRingingToastText" }, keyPress);

            await Run(new GattBackgroundTask(), await Notified(address, GattServiceUuids.Battery, GattCharacteristicUuids.BatteryLevel));
            Assert.Equal(15, SettingsFactory.ForDevice(address).BatteryLevel);

            var motion = await Run(new GattBackgroundTask(), await Notified(address, Common.TreasureTag.ExtendedGattServiceUuids.NokiaConfig, MotionAlert));
            Assert.Contains("toast: NLDeviceHubMotionGuardAlertToastText", motion);
        }

        [Fact]
        public async Task TagConnectionTaskShowsLeftBehindAndFoundToastsAndStopsOnAReconnectLoop()
        {
            // Three tags: one paired (left behind), one connected (found), and one paired whose
            // reconnect history is preset below.
            const ulong lost = 0x001a7d0011a1, found = 0x001a7d0011a2, looping = 0x001a7d0011a3;
            Device("lost", "eventname|btdeviceevent", "name|Treasure Tag", "btaddress|00:1a:7d:00:11:a1", "state|BDS_PAIRED");
            Device("found", "eventname|btdeviceevent", "name|Treasure Tag", "btaddress|00:1a:7d:00:11:a2", "state|BDS_CONNECTED");
            Device("looping", "eventname|btdeviceevent", "name|Treasure Tag", "btaddress|00:1a:7d:00:11:a3", "state|BDS_PAIRED");
            foreach (var address in new[] { lost, found, looping }) SettingsFactory.ForDevice(address);
            // Two disconnections in the last 30 s, as BleUtils records them.
            var now = DateTime.UtcNow.Ticks;
            // The container name uses the address in decimal, and the two tick counts are joined
            // by "_".
            ApplicationData.Current.LocalSettings.CreateContainer("reconnect_monitor_" + looping, ApplicationDataCreateDisposition.Always).Values["timestamps"] = now + "_" + now;
            Accessory(looping, (GattCharacteristicUuids.BatteryLevel, "64"));
            await BackgroundExecutionManager.RequestAccessAsync();
            // The name is the address in lowercase hex without padding plus "connection". The test
            // expects it gone once the loop is detected.
            var builder = new BackgroundTaskBuilder { Name = "1a7d0011a3connection", TaskEntryPoint = typeof(BtConnectionBackgroundTask).FullName };
            builder.SetTrigger(await DeviceConnectionChangeTrigger.FromIdAsync(DeviceId(looping)));
            var registration = builder.Register();

            // Each run waits 2 s for the device files; the three run together.
            var printed = await Printed(() => Task.WhenAll(
                new BackgroundTaskInstance(null, new DeviceConnectionChangeTriggerDetails(DeviceId(lost))).RunAsync(new BtConnectionBackgroundTask()),
                new BackgroundTaskInstance(null, new DeviceConnectionChangeTriggerDetails(DeviceId(found))).RunAsync(new BtConnectionBackgroundTask()),
                new BackgroundTaskInstance(registration, new DeviceConnectionChangeTriggerDetails(DeviceId(looping))).RunAsync(new BtConnectionBackgroundTask())));

            // Only the lost and found tags give toasts, sorted because the three runs finish in no
            // fixed order; the looping tag adds none.
            Assert.Equal(new[] { "toast: NLDevicehubFoundTagText", "toast: NLPreciousHaveYourLeftBehindToastText" }, printed.Where(l => l.StartsWith("toast:")).OrderBy(l => l));
            Assert.Equal(ConnectionErrorState.ReconnectLoopDetected, SettingsFactory.ForDevice(looping).ConnectionErrorState);
            Assert.DoesNotContain(BackgroundTaskRegistration.AllTasks.Values, t => t.Name == "1a7d0011a3connection");
        }

        [Fact]
        public async Task WiFiTaskMutesTagsInAQuietZoneAndUnmutesThemOutside()
        {
            const ulong address = 0x001a7d0011b1;
            Device("tag", "eventname|btdeviceevent", "name|Treasure Tag", "btaddress|00:1a:7d:00:11:b1", "state|BDS_CONNECTED");
            Accessory(address, (AlertLevel, "01"));
            var settings = SettingsFactory.ForDevice(address);
            settings.ConnectionState = ConnectionState.Connected;
            settings.IsQuietZoneEnabled = true;
            // The saved list is the app's singleton: another test may have saved "Home" there already.
            if (!WifiQuietZoneListsSettings.Instance.GetSavedSsidList().Contains("Home"))
                WifiQuietZoneListsSettings.Instance.SetSavedSsidList(new List<string> { "Home" });
            // profiles.txt lists the known networks, and connected.txt the one currently joined.
            Write("wifi/profiles.txt", "Home\nCafe\n");

            Write("wifi/connected.txt", "Home");
            await Run(new WiFiBackgroundTask());
            // On the saved "Home" network the tag's alert level is written as "00"; on "Cafe",
            // which is not saved, it becomes "02".
            Assert.Equal("00", Value(address, AlertLevel));

            Write("wifi/connected.txt", "Cafe");
            await Run(new WiFiBackgroundTask());
            Assert.Equal("02", Value(address, AlertLevel));
        }

        [Fact]
        public async Task AutoReconnectConnectsToTheCharger()
        {
            const ulong address = 0x001a7d0011c1;
            Accessory(address, (ChargerGatt.LightIntensity, "00"));

            await Run(new AutoReconnectTask(), new DeviceConnectionChangeTriggerDetails(DeviceId(address)));

            // Connection.ForDeviceId is keyed by the same device id the trigger carried.
            Assert.True(Connection.ForDeviceId(DeviceId(address)).IsConnected);

            // A paired charger gone out of reach fails to connect; a second failure within two seconds is a loop, and
            // the task's registration goes.
            const ulong away = 0x001a7d0011c2;
            Device("away", "eventname|btdeviceevent", "name|Nokia Wireless Charger", "btaddress|00:1a:7d:00:11:c2", "state|BDS_PAIRED");
            Accessory(away, (ChargerGatt.LightIntensity, "00"));
            // Registers under the address in unpadded lowercase hex, "1a7d0011c2", which the next
            // line looks up.
            await Common.WirelessCharger.BackgroundTaskHelper.RegisterAutoReconnectTask(await BluetoothLEDevice.FromBluetoothAddressAsync(away));
            var registration = Registration("1a7d0011c2");
            // Removing the charger's gatt folder is what makes the connection attempt fail.
            Directory.Delete(Path.Combine(Root, "gatt", away.ToString("X12")), true);
            await Run(new AutoReconnectTask(), new DeviceConnectionChangeTriggerDetails(DeviceId(away)), registration);
            await Run(new AutoReconnectTask(), new DeviceConnectionChangeTriggerDetails(DeviceId(away)), registration);
            Assert.DoesNotContain(BackgroundTaskRegistration.AllTasks.Values, t => t.Name == "1a7d0011c2");
        }

        [Fact]
        public async Task SoftwareUpdateDownloadsTheDockFirmwareFromTheRepository()
        {
            Device("dock", "eventname|usbdockevent", "name|Microsoft Display Dock", "connected|1", "usbserialnumber|SN1");
            // The version packed as 0x00030201 matches the repository folder "3.2.1" the package
            // is placed in.
            var package = FirmwareImageTests.Dfu(0x00030201, 0, 0, 1, 2, 3, 4);
            Directory.CreateDirectory(Path.Combine(Root, "firmware-repository", "HD-500", "3.2.1"));
            File.WriteAllBytes(Path.Combine(Root, "firmware-repository", "HD-500", "3.2.1", "hd500.dfu"), package);
            // PhoneRoot.Map turns the phone path into the test folder the task writes to; the
            // folder must exist first.
            var firmware = PhoneRoot.Map(DhFolder + "Firmware");
            Directory.CreateDirectory(firmware);

            await Run(new SoftwareUpdateTask());

            // The download is stored under the model name and must match the package byte for
            // byte, and a versions.inf is written beside it.
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(firmware, "HD-500.dfu")));
            Assert.True(File.Exists(Path.Combine(firmware, "versions.inf")));
        }

        /// <summary>
        /// Each registry value lives as a file under Root/registry, following the key path.
        /// </summary>
        private string Status(string name) => File.ReadAllText(Path.Combine(Root, "registry", "SOFTWARE", "OEM", "Nokia", "DeviceHub", name));

        [Fact]
        public async Task PreInstallRegistersTheDispatcherAndItsTable()
        {
            Assert.Empty(await Run(new PreInstallTask()));

            // Each registration is saved as a JSON file named after the task; the dispatcher's
            // entry point is the OemBackgroundTask class.
            Assert.Equal("DeviceHub.Tasks.OemBackgroundTask", (string)JObject.Parse(File.ReadAllText(Path.Combine(Root, "AppData", "BackgroundTasks", "DH4.1-OemTask.json")))["TaskEntryPoint"]);
            // Table keys end in "__" plus the event name. Tasks registered without an event appear
            // as "all".
            var events = ApplicationData.Current.LocalSettings.Containers["OemTasks"].Values.Keys.Select(k => k.Substring(k.LastIndexOf("__") + 2));
            Assert.Equal(new[] { "all", "appnotify", "batteryevent", "btdeviceevent", "nightmode", "usbdocktoastevent" }, events.OrderBy(e => e));
            // The status is stored as the enum's integer in text form.
            Assert.Equal(((int)DeviceHub.ServiceUpdater.UpdateStatus.UpdateNotNeeded).ToString(), Status("PreinstallTaskStatus"));
        }

        [Fact]
        public async Task UpdateTaskShowsTheUpdateToastAndRegisters()
        {
            Assert.Contains("toast: NLNokiaDeviceHubGadgetsIsNewDHappToastText", await Run(new UpdateTask()));

            Assert.Contains(BackgroundTaskRegistration.AllTasks.Values, t => t.Name == "DH4.1-OemTask");
            Assert.Equal(((int)DeviceHub.ServiceUpdater.UpdateStatus.UpdateNotNeeded).ToString(), Status("AppUpdateTaskStatus"));
        }

        [Fact]
        public async Task AppRegistrationsNameBuiltTaskClasses()
        {
            const ulong tag = 0x001a7d0011d1, charger = 0x001a7d0011d2;
            Device("tag", "eventname|btdeviceevent", "name|Treasure Tag", "btaddress|00:1a:7d:00:11:d1", "state|BDS_CONNECTED");
            Device("charger", "eventname|btdeviceevent", "name|Nokia Wireless Charger", "btaddress|00:1a:7d:00:11:d2", "state|BDS_CONNECTED");
            Accessory(tag, (GattCharacteristicUuids.BatteryLevel, "64"), (KeyPress, "00"));
            Accessory(charger, (ChargerGatt.LightIntensity, "00"));
            var expected = new[] { "1a7d0011d1connection", "1a7d0011d1{00002a19-0000-1000-8000-00805f9b34fb}", "1a7d0011d1{90008808-0000-1000-8000-0002ee000001}",
                "1a7d0011d2", "DH4.1-OemTask", "SoftwareUpdateTask", "TreasureTagWiFiTask" };

            // Static flag, set false only for these registration calls and restored in finally so
            // later tests still see true.
            Helper.IsBackgroundTask = false;
            try
            {
                await DeviceHub.Tasks.BackgroundTaskHelper.RegisterTasksOnLaunchOrUpdate();
                Common.TreasureTag.BackgroundTaskHelper.RegisterBluetoothTasks(await BluetoothLEDevice.FromBluetoothAddressAsync(tag), AccessoryId.TreasureTag);
                await WifiHelper.RegisterWiFiTask();
                DeviceHub.Tasks.BackgroundTaskHelper.RegisterSoftwareUpdateTask();
            }
            finally
            {
                Helper.IsBackgroundTask = true;
            }
            var folder = Path.Combine(Root, "AppData", "BackgroundTasks");
            // Registration files can appear after the calls return, so this polls up to 400 × 50
            // ms = 20 s until the expected count is reached.
            for (var i = 0; i < 400 && Directory.GetFiles(folder, "*.json").Length < expected.Length; i++) await Task.Delay(50);

            var registrations = Directory.GetFiles(folder, "*.json").Select(f => JObject.Parse(File.ReadAllText(f))).ToList();
            Assert.Equal(expected, registrations.Select(r => (string)r["Name"]).OrderBy(n => n, StringComparer.Ordinal));
            foreach (var entryPoint in registrations.Select(r => (string)r["TaskEntryPoint"]))
                Assert.True(typeof(IBackgroundTask).IsAssignableFrom(typeof(OemBackgroundTask).Assembly.GetType(entryPoint)), entryPoint);
        }
    }
}
