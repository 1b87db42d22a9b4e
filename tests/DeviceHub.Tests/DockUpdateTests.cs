/*
 * Plays the dock's firmware update end to end inside the test process, and checks the update state
 * machine and the service's events directly. Each `Session` marks first use done, sends the
 * console to string writers, runs a new app through `Phone.Run` with the given command-line
 * arguments and a `Person` playing the steps in order, then leaves the shown page and returns the
 * printed lines. The steps mix typed command strings, actions, waits and conditions to wait for.
 * `Page` and `Shown` pick lines out of those printed screens. The update state, the dock serial,
 * the battery and the event counter are static and shared by every test here, so the constructor
 * resets them before each test and `Closed` drops the last page's handlers. The later tests call
 * `UsbDockFirmwareUpdate.OnRpcEvent` themselves and collect what it raises through `Statuses`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Pages;
using DeviceHub.App.Utils;
using DeviceHub.Stubs;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// The dock's firmware update, the service's events, the test page and the restart page, played as a person plays
    /// the phone: a dock's device file under the phone root, the app started from the command line, typed commands,
    /// events dropped in the service's events folder, and what the phone shows printed.
    /// </summary>
    public class DockUpdateTests : PhoneTest
    {
        /// <summary>
        /// The service's folder as a phone path; `PhoneRoot.Map` turns it into a path under this
        /// test's phone root. The trailing backslash lets a file name be appended directly.
        /// </summary>
        private const string DhFolder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\";
        private const string Devices = DhFolder + @"Devices\";
        private const string Firmware = DhFolder + @"Firmware\";

        /// <summary>The dock's tile: its address in decimal (a dock file has no address of its own).</summary>
        private static readonly string DockTile = (ulong.MaxValue - 2).ToString();

        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test and undoes what
        /// an earlier test left in the static update state.
        /// </summary>
        public DockUpdateTests()
        {
            // The accessory service's folders on the phone: its devices and its firmware.
            Directory.CreateDirectory(PhoneRoot.Map(Devices));
            Directory.CreateDirectory(PhoneRoot.Map(Firmware));
            // Without this reset, a test that ended in WaitingForDisconnect or LowPower would
            // start the next one in that state, and the event tests compare exact state sequences.
            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
            UsbDockFirmwareUpdate.UsbSerialNumber = null;
            // The phone is charged (the battery is the app's one for the whole process).
            PhoneBattery.Instance.Level = 100;
        }

        /// <summary>
        /// Builds the dock's device file text. For example, DockFile("SN21", "2.1.0") gives the
        /// lines eventname, name, connected|1, usbserialnumber|SN21 and mcufwversion|2.1.0;
        /// connected: false writes connected|0.
        /// </summary>
        private static string DockFile(string serial, string version, bool connected = true) =>
            "eventname|usbdockevent\nname|Microsoft Display Dock\nconnected|" + (connected ? "1" : "0") + "\nusbserialnumber|" + serial + "\nmcufwversion|" + version + "\n";

        /// <summary>The paired dock, as the service writes its device file.</summary>
        private void Dock(string serial, string version, bool connected = true) => Write(Devices + "dock", DockFile(serial, version, connected));

        /// <summary>
        /// Static, so event names stay distinct across every session and test in the process, not
        /// just within one test.
        /// </summary>
        private static int _events;

        /// <summary>An event of the service: a file moved into its events folder (named in the order they come).</summary>
        private static Action Event(string text) => () =>
        {
            // Zero-padding to six digits keeps names in arrival order when sorted as text: the 9th
            // event is event000009 and sorts before event000010.
            var name = "event" + Interlocked.Increment(ref _events).ToString("D6");
            // The text is written beside the events folder and then moved in, so the file turns up
            // in the events folder only once its whole text is in place.
            var temporary = Path.Combine(PhoneRoot.Folder("service"), name + ".tmp");
            File.WriteAllText(temporary, text);
            File.Move(temporary, Path.Combine(PhoneRoot.Folder("service", "events"), name));
        };

        /// <summary>
        /// The first dock in the app's static list of paired devices, or null while the app has not
        /// listed one.
        /// </summary>
        private static UsbDockDevice ListedDock() => DeviceHubWP.App.PairedDeviceContainer.PairedDevices.OfType<UsbDockDevice>().FirstOrDefault();

        /// <summary>Starts the app with these command-line arguments (first use done) and plays the steps; what it printed.</summary>
        private static List<string> Session(string[] args, params object[] steps) => Session(args, out _, steps);

        /// <summary>
        /// The steps run inside `Phone.Run`. The console is taken over only for that call and is
        /// given back in the finally block, so a failing run does not leave later tests printing
        /// into a dead writer.
        /// </summary>
        private static List<string> Session(string[] args, out string errors, params object[] steps)
        {
            // Marks first use as done, so the starts here go straight to the app's pages and not
            // to its first-time pages.
            FirstTimeUse.SetFirstTimeApplicationUseCompleted(true);
            // The same writer is also stored in `SessionOutput` while the session runs, as well as
            // being read at the end.
            var printed = SessionOutput = new StringWriter();
            var error = new StringWriter();
            var shown = Console.Out;
            var shownErrors = Console.Error;
            Console.SetOut(printed);
            Console.SetError(error);
            int exitCode;
            try
            {
                exitCode = Phone.Run(() => new DeviceHubWP.App(), args, new Person(steps));
            }
            finally
            {
                Console.SetOut(shown);
                Console.SetError(shownErrors);
            }
            // A start that ends with any code other than 0 fails the test here, before its output
            // is looked at.
            Assert.Equal(0, exitCode);
            errors = error.ToString();
            // Leaves the page before returning, so the next session in the same process does not
            // also get this one's update handlers.
            Closed();
            // Split on '\n' with each '\r' trimmed, so whole-line checks such as
            // Assert.Contains("rpc: StartUpdate(SN21)", printed) match a list item exactly.
            return printed.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        }

        /// <summary>
        /// The app is closed: the page it showed is left, so its handlers of the shared update events go with it (one
        /// test process plays the phone many times, and the update state is shared).
        /// </summary>
        private static void Closed()
        {
            // The navigation has to run on the UI thread. The task it returns is not awaited; the
            // TaskCompletionSource signals when the lambda has run.
            var left = new TaskCompletionSource<bool>();
            var ignored = Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(
                Windows.UI.Core.CoreDispatcherPriority.Normal,
                () =>
                {
                    (Window.Current.Content as Frame)?.Navigate(typeof(Page));
                    left.SetResult(true);
                });
            // Fails the test if the UI thread has not run the navigation within five seconds.
            Assert.True(left.Task.Wait(5000));
        }

        /// <summary>The app has been started once on this phone: the firmware data are in the firmware folder.</summary>
        private static void FirmwareDataPrepared()
        {
            var versionsInf = PhoneRoot.Map(Firmware + "versions.inf");
            // Waits for versions.inf to be non-empty, not just to exist, because the file can
            // exist before its text is written. The extra 100 ms lets the start settle before the
            // session ends.
            Session(new string[0], Until(() => File.Exists(versionsInf) && new FileInfo(versionsInf).Length > 0), Wait(100));
        }

        /// <summary>The page of the screen-th screen command.</summary>
        private static string Page(List<string> printed, int screen = 0) => printed.Where(l => l.StartsWith("page: ")).ElementAt(screen);

        /// <summary>The screen's line for an element.</summary>
        private static string Shown(List<string> printed, string name, int screen = 0)
        {
            // Finds the index of the screen-th "page: " line (0 for the first `screen`). ElementAt
            // throws when fewer screens were printed.
            var start = printed.Select((line, i) => (line, i)).Where(p => p.line.StartsWith("page: ")).Select(p => p.i).ElementAt(screen);
            // Only the indented lines right after that page line belong to the screen. Matching on
            // "  name  " with the two spaces after it keeps "Button" from matching "ButtonText".
            // Returns an empty string when the element is missing, so the Assert.Contains that
            // follows fails with a readable message.
            return printed.Skip(start + 1).TakeWhile(l => l.StartsWith("  ")).FirstOrDefault(l => l.StartsWith("  " + name + "  ")) ?? string.Empty;
        }

        /// <summary>
        /// False when no update page is shown, since null == true is false.
        /// </summary>
        private static bool ButtonReady() => OnScreen<FirmwareUpdatePage>()?.ButtonEnabled == true;

        /// <summary>The update page asks the person to power cycle the dock.</summary>
        private static bool AlmostDone() => OnScreen<FirmwareUpdatePage>() is FirmwareUpdatePage page && page.Device != null && page.StatusRow1 == page.AlmostDoneText;

        // ----------------------------------------------------------------- the jobs

        [Fact]
        public void StartExtractsVersionsInfFromThePackagedFirmwareOnce()
        {
            var versionsInf = PhoneRoot.Map(Firmware + "versions.inf");

            // The first start on an empty firmware folder has to write versions.inf itself,
            // together with the dock's firmware file.
            Session(new string[0], Until(() => File.Exists(versionsInf) && new FileInfo(versionsInf).Length > 0), Wait(100));

            var versions = File.ReadAllText(versionsInf);
            Assert.Contains("mcufwversion|03.00.00\n", versions);
            Assert.Contains("pdfwversion|00.02.16\n", versions);
            Assert.Contains("updatetype|0\n", versions);
            Assert.True(File.Exists(PhoneRoot.Map(Firmware + "HD-500.dfu")));

            // A later start finds versions.inf and leaves it as it is.
            File.WriteAllText(versionsInf, versions.Replace("updatetype|0", "updatetype|1"));
            // A second start with nothing to wait for. Half a second gives the app time to rewrite
            // the file if it were going to; updatetype|1 still being there shows it did not.
            Session(new string[0], Wait(500));
            Assert.Contains("updatetype|1\n", File.ReadAllText(versionsInf));
        }

        [Fact]
        public void DockUpdateRunsFromTheDockPageThroughProgressToDone()
        {
            // The dock reports 2.1.0, older than the 03.00.00 that versions.inf gives for the
            // package, so an update is offered.
            Dock("SN21", "2.1.0");
            FirmwareDataPrepared();
            var progress = new List<double>();

            // Started from the dock's tile. The four `screen` commands give screens 0 to 3: the
            // dock page, the update page ready, the power-cycle request and the done state.
            var printed = Session(new[] { "--tile", DockTile, DockTile },
                "screen",
                "tap FirmwareUpdateButton",
                Until(ButtonReady),
                "screen",
                "tap Button",
                Until(() => OnScreen<FirmwareUpdatePage>()?.UpdateProgress > 0),
                (Action)(() => progress.Add(OnScreen<FirmwareUpdatePage>().UpdateProgress)),
                Until(() => UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.WaitingForDisconnect),
                Until(AlmostDone),
                "screen",
                // The person power cycles the dock: it goes away and comes back with the new firmware.
                (Action)(() => Dock("SN21", "2.1.0", connected: false)),
                Event(DockFile("SN21", "2.1.0", connected: false)),
                Until(() => UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.DisconnectInProgress),
                (Action)(() => Dock("SN21", "3.0.0")),
                Event(DockFile("SN21", "3.0.0")),
                Until(() => OnScreen<FirmwareUpdatePage>()?.IsUpdateDone == true),
                "screen");

            Assert.Equal("page: DeviceHub.App.Pages.UsbDockPage", Page(printed, 0));
            Assert.Contains("\"2.1.0\"", Shown(printed, "FirmwareVersionText", 0));
            Assert.Contains("\"NLNokiaDeviceHubFirmwareUpdateAvailableText\"", Shown(printed, "StatusRow1Text", 1));
            Assert.Contains("rpc: StartUpdate(SN21)", printed);
            // The progress action runs once, so exactly one value is recorded, and it has to be
            // above 0.
            Assert.True(progress.Single() > 0);
            // The display is kept on while the update runs and released afterwards, so the release
            // has to be printed after the keep.
            Assert.True(printed.IndexOf("display: kept on") < printed.IndexOf("display: may turn off"), string.Join("\n", printed));
            Assert.Contains("\"NLNokiaDeviceHubUpdatePleasePowerCycleText\"", Shown(printed, "StatusRow1Text", 2));
            Assert.Contains("\"NLNokiaDeviceHubFirmwareUpdateSuccessfulText\"", Shown(printed, "StatusRow1Text", 3));
            Assert.Contains("\"NLNokiaDeviceHubDoneButtonText\"  enabled  visible", Shown(printed, "Button", 3));
            // After the done screen the shared state is back to Idle, ready for another update.
            Assert.Equal(FirmwareUpdateState.Idle, UsbDockFirmwareUpdate.FirmwareUpdateState);
        }

        [Fact]
        public void UnpluggingTheDockDuringTheUpdateFailsItBackToTheStart()
        {
            Dock("SN22", "2.1.0");
            FirmwareDataPrepared();

            // Started through the update action parameters, which open the dock's update page
            // directly.
            var printed = Session(new[] { "updateaction|dock|SN22" },
                Until(ButtonReady),
                "tap Button",
                Until(() => OnScreen<FirmwareUpdatePage>()?.UpdateProgress > 0),
                (Action)(() => Dock("SN22", "2.1.0", connected: false)),
                Until(() => OnScreen<FirmwareUpdatePage>()?.IsUpdateInProgress == false),
                Wait(100),
                "screen");

            Assert.Contains("rpc: StartUpdate(SN22)", printed);
            Assert.Contains("display: may turn off", printed);
            // After the failure the page is back to offering the update, the same text it showed
            // before the button was tapped.
            Assert.Contains("\"NLNokiaDeviceHubFirmwareUpdateAvailableText\"", Shown(printed, "StatusRow1Text"));
            Assert.Equal(FirmwareUpdateState.Idle, UsbDockFirmwareUpdate.FirmwareUpdateState);
        }

        [Fact]
        public void TheLockHeldDuringTheUpdateIsReleasedOnHide()
        {
            Dock("SN23", "2.1.0");
            FirmwareDataPrepared();

            // The screen lock is the "display: kept on" line. `hide` is typed once it is printed,
            // while the update is still running.
            var printed = Session(new[] { "updateaction|dock|SN23" },
                Until(ButtonReady),
                "tap Button",
                Printed("display: kept on"),
                "hide",
                // The service finishes the update before the next phone is played.
                Wait(1600));

            var keptOn = printed.IndexOf("display: kept on");
            var hide = printed.IndexOf("> hide");
            Assert.True(keptOn >= 0 && hide > keptOn, string.Join("\n", printed));
            // The release has to be the very next line after the echo of hide, so it happens while
            // hide is handled, not later.
            Assert.Equal(hide + 1, printed.IndexOf("display: may turn off"));
        }

        [Fact]
        public void ProtocolTileAndToastOpenTheUpdatePageOfTheDock()
        {
            Dock("SN24", "2.1.0");
            FirmwareDataPrepared();
            var opened = new List<string>();
            // Each call gives a new step that records the serial number of the device on the
            // update page, or null when none is shown.
            Action seen() => () => opened.Add(OnScreen<FirmwareUpdatePage>()?.Device?.UsbSerialNumber);

            // The install notification's "updaterequired" opens the page and leaves its state as it is (the button is not enabled).
            Session(new[] { "dh-firmware-update:?address=SN24" }, Until(() => OnScreen<FirmwareUpdatePage>()?.Device != null), seen());
            // A started update action enables the button, unlike the protocol link above.
            Session(new[] { "updateaction|dock|SN24" }, Until(ButtonReady), seen());
            // The package's update is mandatory from here on.
            var versionsInf = PhoneRoot.Map(Firmware + "versions.inf");
            // With updatetype 1 in versions.inf, the update counts as mandatory in the start that
            // follows.
            File.WriteAllText(versionsInf, File.ReadAllText(versionsInf).Replace("updatetype|0", "updatetype|1"));
            // The toast names "Dock", not the serial number, yet the page still has to show the
            // SN24 dock.
            var toast = Session(new[] { "{type=toast,target=updatepage,targetparameter=||Dock}" }, Until(ButtonReady), seen(), "screen");
            // This start uses no `seen()` step, so it adds nothing to `opened`.
            var finished = Session(new[] { "updateactionfinished|dock|SN24" }, Until(AlmostDone), "screen");

            // One entry for each of the three `seen()` steps, in the order of the starts.
            Assert.Equal(new[] { "SN24", "SN24", "SN24" }, opened);
            Assert.Contains("\"NLNokiaDeviceHubUpdateButtonText\"  enabled  visible", Shown(toast, "Button"));
            // The mandatory update shows the important header on the update page.
            Assert.EndsWith("visible", Shown(toast, "ImportantHeaderText"));
            Assert.Contains("\"NLNokiaDeviceHubImportantFwUpdateDescText\"", Shown(toast, "StatusRow1Text"));
            Assert.Equal("page: DeviceHub.App.Pages.FirmwareUpdatePage", Page(finished));
            Assert.Contains("\"NLNokiaDeviceHubUpdatePleasePowerCycleText\"", Shown(finished, "StatusRow1Text"));
        }

        [Fact]
        public void ServiceEventsUpdateTheBatteryAndTheListedAccessoriesAndMalformedOnesAreIgnored()
        {
            Dock("SN25", "2.1.0");
            Write(Devices + "bh121", "eventname|btdeviceevent\nname|BH-121\nbtaddress|00:1a:7d:da:71:13\nstate|BDS_PAIRED\n");
            Write("bt/radio.txt", "on");
            // The headset's Bluetooth address as a number, matching the btaddress in its device
            // file, for comparing with Device.BluetoothAddress.
            var headset = 0x001A7DDA7113UL;
            Func<Device> listedHeadset = () => DeviceHubWP.App.PairedDeviceContainer.PairedDevices.FirstOrDefault(d => d.BluetoothAddress == headset);

            // The events are dropped in order: battery, the dock leaving, the headset connecting,
            // then two malformed events followed by a good battery event. Waiting for level 43
            // shows the app still handles events after the bad ones.
            var printed = Session(new string[0], out var errors,
                Until(() => ListedDock()?.IsConnected == true && listedHeadset() != null),
                Event("eventname|batteryevent\nbatterylevel|42\ncharging|1\n"),
                Until(() => PhoneBattery.Instance.Level == 42),
                (Action)(() => Dock("SN25", "2.1.0", connected: false)),
                Event(DockFile("SN25", "2.1.0", connected: false)),
                Until(() => ListedDock()?.IsConnected == false),
                (Action)(() => Write(Devices + "bh121", "eventname|btdeviceevent\nname|BH-121\nbtaddress|00:1a:7d:da:71:13\nstate|BDS_CONNECTED\n")),
                Event("eventname|btdeviceevent\nname|BH-121\nbtaddress|00:1a:7d:da:71:13\nstate|BDS_CONNECTED\n"),
                Until(() => listedHeadset()?.IsConnected == true),
                Event("no event here\n"),
                Event("eventname|batteryevent\nbatterylevel|abc\ncharging|0\n"),
                Event("eventname|batteryevent\nbatterylevel|43\ncharging|1\n"),
                Until(() => PhoneBattery.Instance.Level == 43),
                Wait(200));

            Assert.Equal(43, PhoneBattery.Instance.Level);
            Assert.True(PhoneBattery.Instance.IsCharging);
            Assert.False(ListedDock().IsConnected);
            Assert.True(listedHeadset().IsConnected);
            // The event without a name reaches the app's unhandled-exception handler, as the code lets it; the
            // battery level that is no number is caught and logged.
            Assert.Contains("KeyNotFoundException", errors);
            // The trace log written under the phone root has to hold both the caught battery
            // failure and the unhandled one.
            var trace = File.ReadAllText(Path.Combine(Root, "trace.log"));
            Assert.Contains("Exception when handling DH event eventname|batteryevent", trace);
            Assert.Contains("App_UnhandledException::Exception: System.Collections.Generic.KeyNotFoundException", trace);
        }

        [Fact]
        public void TestPageButtonsShowTheirToastDialogPageAndDockState()
        {
            Dock("SN26", "2.1.0");
            FirmwareDataPrepared();

            // Each button of the test page is tapped from the main page's app bar, with `back` to
            // return between them. The screens are numbered 0 for the restart page, 1 for updating
            // and 2 for working on it.
            var printed = Session(new string[0],
                "tap AppBarLvtTestsButton",
                "tap ShowRestartToastButton",
                "tap FirmwareUpdateFailedButton",
                "back",
                "tap NavigateToRestartPageButton",
                "screen",
                "back",
                "tap MunchkinUpdatingButton",
                Until(() => OnScreen<FirmwareUpdatePage>()?.IsUpdateInProgress == true),
                "screen",
                "back",
                "tap MunchkinUpdateWorkingOnItButton",
                Until(() => OnScreen<FirmwareUpdatePage>()?.UpdateStatus == "NLNokiaDeviceHubUpdateWorkingOnItStatusText"),
                "screen");

            Assert.Contains("toast: NLNokiaDeviceHubRestartToastText", printed);
            // The failed-update dialog is printed as header | text followed by its two buttons,
            // each with its index.
            Assert.Contains("dialog: NLNokiaDeviceHubFirmwareUpdateFailedHeaderText | NLNokiaDeviceHubFirmwareUpdateFailedText [0] NLNokiaDeviceHubTryAgainButtonText [1] NLNokiaDeviceHubCancelButtonText", printed);
            Assert.Equal("page: DeviceHub.App.Pages.RestartPage", Page(printed, 0));
            Assert.Contains("display: kept on", printed);
            Assert.Contains("\"NLNokiaDeviceHubFirmwareUpdateUpdatingText\"", Shown(printed, "UpdateStatusText", 1));
            Assert.Contains("\"NLNokiaDeviceHubUpdateWorkingOnItStatusText\"", Shown(printed, "UpdateStatusText", 2));
        }

        [Fact]
        public void RestartPageShowsForTheTestProtocolAndWhenTheServiceNeedsAReboot()
        {
            // This start happens before the reboot file exists, so only the test protocol can have
            // opened the restart page.
            var byProtocol = Session(new[] { "devicehubtestlaunchrestartpage:" }, "screen");
            // An empty file at this path is enough for the app to take it as a pending reboot; its
            // contents play no part.
            Write("service/plugins/reboot", string.Empty);
            var byReboot = Session(new string[0], "screen");

            Assert.Equal("page: DeviceHub.App.Pages.RestartPage", Page(byProtocol));
            Assert.Equal("page: DeviceHub.App.Pages.RestartPage", Page(byReboot));
        }

        // ----------------------------------------------------------------- the update decision

        [Theory]
        [InlineData("2.1.0", null, "0", true, false)]
        [InlineData("2.1.0", null, "1", true, true)]
        [InlineData("3.0.0", "0.2.15", "1", true, true)]
        [InlineData("3.0.0", "0.2.16", "1", false, false)]
        [InlineData("3.0.0", null, "0", false, false)]
        [InlineData("0.9.0", null, "1", false, false)]
        [InlineData("2.1", null, "0", false, false)]
        public async Task UpdateIsRequiredWhenTheDockIsOlderThanThePackageAndMandatoryWhenVersionsInfSaysSo(
            string mcuVersion, string pdVersion, string updateType, bool required, bool mandatory)
        {
            // The rows: a dock at 2.1.0 against the package's 03.00.00 needs the update, and
            // updatetype 1 makes it mandatory. At 3.0.0 only a pdfwversion of 0.2.15, below the
            // package's 00.02.16, calls for it, and 0.2.16 does not. 0.9.0 and the two-part "2.1"
            // are expected to need none.
            var helper = new UsbDockFirmwareHelper();
            // From the app package's firmware, as the app does at start.
            Assert.True(await helper.ExtractVersionsData());
            var versionsInf = PhoneRoot.Map(Firmware + "versions.inf");
            // Only the updatetype line is changed, so the package's versions stay as they were
            // extracted.
            File.WriteAllText(versionsInf, File.ReadAllText(versionsInf).Replace("updatetype|0", "updatetype|" + updateType));
            // Only the fields the decision reads: the event name, the MCU version and, when the
            // row gives one, the PD version.
            var dock = new Dictionary<string, string> { { "eventname", "usbdockevent" }, { "mcufwversion", mcuVersion } };
            if (pdVersion != null) dock.Add("pdfwversion", pdVersion);

            var result = await helper.IsFirmwareUpdateRequiredAndMandatory(dock);

            Assert.Equal(required, result.IsRequired);
            Assert.Equal(mandatory, result.IsMandatory);
        }

        [Fact]
        public async Task NoDecisionWithoutThePackageOrForAnotherEvent()
        {
            var helper = new UsbDockFirmwareHelper();
            var dock = new Dictionary<string, string> { { "eventname", "usbdockevent" }, { "mcufwversion", "2.1.0" } };

            // Asked before ExtractVersionsData has run in this test, so no versions.inf is there
            // to compare against.
            var withoutPackage = await helper.IsFirmwareUpdateRequiredAndMandatory(dock);
            Assert.True(await helper.ExtractVersionsData());
            // Same dock fields, but under another event name; it has to give no decision even with
            // the package in place.
            dock["eventname"] = "btdeviceevent";
            var otherEvent = await helper.IsFirmwareUpdateRequiredAndMandatory(dock);

            Assert.False(withoutPackage.IsRequired);
            Assert.False(otherEvent.IsRequired);
        }

        // ----------------------------------------------------------------- the service's events

        private static List<UpdateStatusEventArgs> Statuses(Action play)
        {
            var statuses = new List<UpdateStatusEventArgs>();
            // The event is static, so the handler is removed in the finally block. Otherwise it
            // would keep collecting in later tests that run in the same process.
            EventHandler<UpdateStatusEventArgs> handler = (s, e) => statuses.Add(e);
            UsbDockFirmwareUpdate.UpdateStatusChanged += handler;
            try
            {
                play();
            }
            finally
            {
                UsbDockFirmwareUpdate.UpdateStatusChanged -= handler;
            }
            return statuses;
        }

        [Fact]
        public void ProgressEventsReportTheirStatusAndProgressAndEndTheUpdate()
        {
            // The progress and dock events below carry SN9, so they match the update being
            // followed.
            UsbDockFirmwareUpdate.UsbSerialNumber = "SN9";
            var states = new List<FirmwareUpdateState>();
            EventHandler<FirmwareUpdateState> stateHandler = (s, e) => states.Add(e);
            UsbDockFirmwareUpdate.StateChanged += stateHandler;
            List<UpdateStatusEventArgs> statuses;
            try
            {
                statuses = Statuses(() =>
                {
                    // This assignment itself raises StateChanged, which gives the first entry in
                    // the expected state list.
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;
                    // No progress field, so the waiting status reports 0, the first value in the
                    // progress list.
                    UsbDockFirmwareUpdate.OnRpcEvent("eventname|updateprogressevent\nusbserialnumber|SN9\nupdatestatus|waiting\n");
                    UsbDockFirmwareUpdate.OnRpcEvent("eventname|updateprogressevent\nusbserialnumber|SN9\nupdatestatus|ongoing\nprogress|40\n");
                    // Completed moves the state to WaitingForDisconnect, where the dock is to be
                    // power cycled.
                    UsbDockFirmwareUpdate.OnRpcEvent("eventname|updateprogressevent\nusbserialnumber|SN9\nupdatestatus|completed\nprogress|100\n");
                    UsbDockFirmwareUpdate.OnRpcEvent("eventname|usbdockevent\nusbserialnumber|SN9\nconnected|0\n");
                    UsbDockFirmwareUpdate.OnRpcEvent("eventname|usbdockevent\nusbserialnumber|SN9\nconnected|1\n");
                });
            }
            finally
            {
                UsbDockFirmwareUpdate.StateChanged -= stateHandler;
            }

            // Three statuses for the three progress events; the two dock events add states but
            // raise no status.
            Assert.Equal(new[] { UpdateStatus.Waiting, UpdateStatus.Ongoing, UpdateStatus.Completed }, statuses.Select(s => s.UpdateStatus));
            Assert.Equal(new[] { 0, 40, 100 }, statuses.Select(s => s.UpdateProgress));
            Assert.Equal(new[]
            {
                FirmwareUpdateState.UpdateInProgress, FirmwareUpdateState.WaitingForDisconnect,
                FirmwareUpdateState.DisconnectInProgress, FirmwareUpdateState.Complete,
            }, states);
        }

        [Fact]
        public void AFailedUpdateIsOver()
        {
            // The serial number is still null from the constructor, and the failed event carries
            // none.
            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;

            var statuses = Statuses(() => UsbDockFirmwareUpdate.OnRpcEvent("eventname|updateprogressevent\nupdatestatus|failed\nprogress|20\n"));

            Assert.Equal(UpdateStatus.Failed, statuses.Single().UpdateStatus);
            // A failure ends the update, so the state goes straight back to Idle and not to a
            // waiting state.
            Assert.Equal(FirmwareUpdateState.Idle, UsbDockFirmwareUpdate.FirmwareUpdateState);
        }

        [Fact]
        public void BatteryEventsMoveAnIdleUpdateIntoLowPowerAndBack()
        {
            UsbDockFirmwareUpdate.OnRpcEvent("eventname|batteryevent\nbatterylevel|15\ncharging|0\n");
            Assert.Equal(FirmwareUpdateState.LowPower, UsbDockFirmwareUpdate.FirmwareUpdateState);

            UsbDockFirmwareUpdate.OnRpcEvent("eventname|batteryevent\nbatterylevel|20\ncharging|1\n");
            Assert.Equal(FirmwareUpdateState.Idle, UsbDockFirmwareUpdate.FirmwareUpdateState);

            // A running update is not interrupted.
            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;
            // Even a lower level of 10 without charging leaves a running update in
            // UpdateInProgress.
            UsbDockFirmwareUpdate.OnRpcEvent("eventname|batteryevent\nbatterylevel|10\ncharging|0\n");
            Assert.Equal(FirmwareUpdateState.UpdateInProgress, UsbDockFirmwareUpdate.FirmwareUpdateState);
        }

        [Theory]
        [InlineData("")]
        [InlineData("no event here")]
        [InlineData("eventname|updateprogressevent\nprogress|40\n")]
        [InlineData("eventname|updateprogressevent\nupdatestatus|unknown\nprogress|40\n")]
        [InlineData("eventname|updateprogressevent\nupdatestatus|ongoing\nprogress|forty\n")]
        [InlineData("eventname|updateprogressevent\nusbserialnumber|OTHER\nupdatestatus|completed\n")]
        [InlineData("eventname|usbdockevent\nusbserialnumber|OTHER\nconnected|0\n")]
        [InlineData("eventname|usbdockevent\nusbserialnumber|SN9\n")]
        [InlineData("eventname|batteryevent\nbatterylevel|low\n")]
        [InlineData("eventname|btradioevent\nstate|on\n")]
        public void MalformedOrForeignEventsChangeNothing(string dhEvent)
        {
            UsbDockFirmwareUpdate.UsbSerialNumber = "SN9";
            // WaitingForDisconnect is the state a matching dock event with connected|0 would move
            // on, so the OTHER serial row shows the serial is checked, and the row without a
            // connected field shows that field is needed.
            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.WaitingForDisconnect;

            var statuses = Statuses(() => UsbDockFirmwareUpdate.OnRpcEvent(dhEvent));

            // No status is raised and the state stays as it was: each of these events is either
            // ignored or handled without effect.
            Assert.Empty(statuses);
            Assert.Equal(FirmwareUpdateState.WaitingForDisconnect, UsbDockFirmwareUpdate.FirmwareUpdateState);
        }
    }
}
