// Stand-in for the phone's native DeviceHub service wrapper (DeviceHub.ServiceWrapper): the RPC channel to the
// accessory service, its configuration and registry values, file access to the service's folders and its
// trace log. Files are files under the phone root; registry values are files under <root>/registry; what the
// service would do to the phone or an accessory prints one line ("rpc: ...") and answers 0, the success code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DeviceHub.Stubs;

namespace DeviceHub.ServiceWrapper
{
    public delegate void DeviceHubEventHandler(string dhEvent);

    public sealed class FileOperationResult
    {
        public FileOperationResult(bool success, string content)
        {
            Success = success;
            Content = content;
        }

        public bool Success { get; }

        public string Content { get; }
    }

    /// <summary>The service's file access: phone paths mapped under the phone root.</summary>
    public static class CFileAccess
    {
        /// <summary>The names of the files in a folder, ';'-separated; "" when it has none or is missing.</summary>
        public static FileOperationResult EnumFilesInFolder(string folder)
        {
            var local = PhoneRoot.Map(folder);
            if (!Directory.Exists(local)) return new FileOperationResult(false, string.Empty);
            var names = Directory.GetFiles(local).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal);
            return new FileOperationResult(true, string.Join(";", names));
        }

        public static FileOperationResult ReadFile(string path)
        {
            var local = PhoneRoot.Map(path);
            return File.Exists(local) ? new FileOperationResult(true, File.ReadAllText(local)) : new FileOperationResult(false, string.Empty);
        }

        public static FileOperationResult WriteFile(string path, string content)
        {
            var local = PhoneRoot.Map(path);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, content);
            return new FileOperationResult(true, string.Empty);
        }

        public static bool RemoveFile(string path)
        {
            var local = PhoneRoot.Map(path);
            if (!File.Exists(local)) return false;
            File.Delete(local);
            return true;
        }

        public static bool FileOrFolderExists(string path)
        {
            var local = PhoneRoot.Map(path);
            return File.Exists(local) || Directory.Exists(local);
        }

        public static bool CreateFolder(string path)
        {
            Directory.CreateDirectory(PhoneRoot.Map(path));
            return true;
        }
    }

    /// <summary>The native trace log: lines appended to trace.log under the phone root.</summary>
    public static class TracerS
    {
        private static readonly object Lock = new object();

        public static void Trace(string line)
        {
            lock (Lock)
            {
                File.AppendAllText(Path.Combine(PhoneRoot.Folder(), "trace.log"), line);
            }
        }
    }

    /// <summary>Registry values: one file per value under root/registry/key path.</summary>
    internal static class Registry
    {
        internal static string FileOf(string key, string name) => Path.Combine(PhoneRoot.Path, "registry", key.Replace('\\', '/'), name);

        internal static string Get(string key, string name)
        {
            var file = FileOf(key, name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        internal static void Set(string key, string name, string value)
        {
            var file = FileOf(key, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, value);
        }
    }

    /// <summary>The service's configuration and status values, kept in the phone's registry under the root.</summary>
    public sealed class DeviceHubConfig
    {
        internal const string Key = @"SOFTWARE\OEM\Nokia\DeviceHub";
        private const string AppFolder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\";

        /// <summary>
        /// The service's "key=value|..." configuration: the registry value Config when present, else the service's
        /// folders under the DeviceHub folder that the app names (Helper.AppFolder).
        /// </summary>
        public string GetDeviceHubConfig()
        {
            // The service keeps the folders it names.
            foreach (var folder in new[] { "Devices", "OemTriggers", "Firmware" })
            {
                Directory.CreateDirectory(PhoneRoot.Map(AppFolder + folder));
            }
            return Registry.Get(Key, "Config") ?? string.Join("|",
                "DhRoot=" + AppFolder,
                "oemTriggerRoot=" + AppFolder + @"OemTriggers\",
                "deviceFileRoot=" + AppFolder + @"Devices\",
                "SvcPath=" + AppFolder + @"Service\",
                "SvcDll=DeviceHubService.dll",
                "firmwareRoot=" + AppFolder + @"Firmware\",
                "appIconRoot=" + AppFolder + @"AppIcons\");
        }

        /// <summary>Whether the phone runs Windows 10: the registry value IsWin10 (1), else no.</summary>
        public bool IsWin10()
        {
            return Registry.Get(Key, "IsWin10") == "1";
        }

        public string GetRegistryString(string key, string valueName)
        {
            return Registry.Get(key, valueName) ?? string.Empty;
        }

        public void SetPreinstallTaskStatus(int status)
        {
            Registry.Set(Key, "PreinstallTaskStatus", status.ToString());
        }

        public void SetAppUpdateTaskStatus(int status)
        {
            Registry.Set(Key, "AppUpdateTaskStatus", status.ToString());
        }
    }

    /// <summary>
    /// The legacy device agent's registry of accessories: one key per device under
    /// root/registry/SOFTWARE/OEM/Nokia/DeviceAgent/Devices, its values the device's properties (e.g. Name, IsConnected).
    /// </summary>
    public sealed class RegistryAccess
    {
        private static string DevicesFolder => Path.Combine(PhoneRoot.Path, "registry", "SOFTWARE", "OEM", "Nokia", "DeviceAgent", "Devices");

        public IEnumerable<string> GetDevices()
        {
            return Directory.Exists(DevicesFolder) ? Directory.GetDirectories(DevicesFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList() : new List<string>();
        }

        public IDictionary<string, string> GetDeviceProperties(string device)
        {
            var folder = Path.Combine(DevicesFolder, device);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).ToDictionary(Path.GetFileName, f => File.ReadAllText(f).Trim()) : null;
        }
    }

    /// <summary>
    /// The RPC channel to the phone's accessory service. Each call prints one line and answers 0; the installed
    /// apps are the lines "productId|name" of root/service/apps.txt. Events: each file dropped in
    /// root/service/events while a handler is attached is raised through DeviceHubEventAll with its text, and a
    /// started dock update reports its progress the same way (StartUpdate).
    /// </summary>
    public sealed class RPCInterface
    {
        private FileWatch _watcher;
        private string _eventsFolder;
        private DeviceHubEventHandler _handlers;

        private static int Call(string call)
        {
            PhoneRoot.Print("rpc: " + call);
            return 0;
        }

        public int Open(bool disposeItems)
        {
            return 0;
        }

        public int Close()
        {
            return 0;
        }

        public event DeviceHubEventHandler DeviceHubEventAll
        {
            add
            {
                _handlers += value;
                Watch();
            }
            remove
            {
                _handlers -= value;
            }
        }

        private void Watch()
        {
            // The events folder of the phone root in use now (one process may play several phones in turn).
            var folder = PhoneRoot.Folder("service", "events");
            if (_watcher != null && _eventsFolder == folder) return;
            _watcher?.Dispose();
            _eventsFolder = folder;
            _watcher = new FileWatch(folder, () =>
            {
                if (!Directory.Exists(folder)) return;
                foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)) Raise(file);
            });
        }

        private void Raise(string file)
        {
            string text = null;
            for (var attempt = 0; attempt < 20 && text == null; attempt++)
            {
                try
                {
                    // A file is told as soon as it is created: empty, its event is still being written.
                    text = File.ReadAllText(file);
                    if (text.Length == 0)
                    {
                        text = null;
                        global::System.Threading.Thread.Sleep(50);
                        continue;
                    }
                    File.Delete(file);
                }
                catch (IOException)
                {
                    global::System.Threading.Thread.Sleep(50);
                }
            }
            if (text != null) Deliver(text.Trim());
        }

        /// <summary>
        /// An event to the app. An exception the app's handler lets out goes to the app's unhandled-exception handler
        /// on its UI thread, as on the phone, and the service goes on raising events.
        /// </summary>
        private void Deliver(string dhEvent)
        {
            try
            {
                _handlers?.Invoke(dhEvent);
            }
            catch (Exception ex)
            {
                var error = global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex);
                global::Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher.Post(error.Throw);
            }
        }

        private static string AppsFile => Path.Combine(PhoneRoot.Path, "service", "apps.txt");

        private static List<string> Apps() => File.Exists(AppsFile) ? File.ReadAllLines(AppsFile).Where(l => l.Trim().Length > 0).ToList() : new List<string>();

        /// <summary>The installed apps as '#'-separated "productId|name" entries.</summary>
        public string GetAllApps()
        {
            return string.Join("#", Apps());
        }

        /// <summary>The path of an app's icon kept in the service's AppIcons folder, or "" when there is none.</summary>
        public string GetAppIcon(string productId)
        {
            var path = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\AppIcons\" + productId + ".png";
            return File.Exists(PhoneRoot.Map(path)) ? path : string.Empty;
        }

        public string GetAppProductId(string packageName)
        {
            var entry = Apps().FirstOrDefault(a => a.Split('|').Skip(1).Contains(packageName));
            return entry == null ? string.Empty : entry.Split('|')[0];
        }

        public int UninstallApp(string productId)
        {
            var apps = Apps();
            if (apps.RemoveAll(a => a.Split('|')[0] == productId) == 0) return -1;
            File.WriteAllLines(AppsFile, apps);
            return Call("UninstallApp(" + productId + ")");
        }

        public int LaunchApp(string applicationId) => Call("LaunchApp(" + applicationId + ")");

        public int SetLocation(bool enabled) => Call("SetLocation(" + enabled + ")");

        public int SetConnectAction(string address, string action) => Call("SetConnectAction(" + address + ", " + action + ")");

        /// <summary>Forgets the wired headset: the service removes its device file (eventname wiredheadsetwithmic, or
        /// wiredheadset) and tells the app with the file's text (an event dropped in root/service/events).</summary>
        public int RemoveWiredHeadset(bool withMicrophone)
        {
            var result = Call("RemoveWiredHeadset(" + withMicrophone + ")");
            var eventLine = "eventname|" + (withMicrophone ? "wiredheadsetwithmic" : "wiredheadset");
            var devices = new DeviceHubConfig().GetDeviceHubConfig().Split('|')
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .FirstOrDefault(entry => entry.Length == 2 && entry[0] == "deviceFileRoot");
            var folder = devices == null ? null : PhoneRoot.Map(devices[1]);
            if (folder != null && Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder).Where(f => File.ReadAllLines(f).Any(line => line.Trim() == eventLine)))
                {
                    var text = File.ReadAllText(file);
                    File.Delete(file);
                    var name = "wiredheadset-" + Guid.NewGuid().ToString("N");
                    var temporary = Path.Combine(PhoneRoot.Folder("service"), name + ".tmp");
                    File.WriteAllText(temporary, text);
                    File.Move(temporary, Path.Combine(PhoneRoot.Folder("service", "events"), name));
                }
            }
            return result;
        }

        public int EnableSafeUnpair(ulong address, bool enable) => Call("EnableSafeUnpair(" + address.ToString("X12") + ", " + enable + ")");

        public int DisableBtEvent(ulong address) => Call("DisableBtEvent(" + address.ToString("X12") + ")");

        public int EnableBtEvent(ulong address) => Call("EnableBtEvent(" + address.ToString("X12") + ")");

        public int SetAppNotify(ulong address, string apps) => Call("SetAppNotify(" + address.ToString("X12") + ", " + apps + ")");

        public int SetNightMode(ulong address, TimeSpan start, TimeSpan end, bool enable) => Call("SetNightMode(" + address.ToString("X12") + ", " + start + ", " + end + ", " + enable + ")");

        public int SetSpeedDial(ulong address, string keyType, string name, string number, string action) => Call("SetSpeedDial(" + address.ToString("X12") + ", " + keyType + ", " + name + ", " + number + ", " + action + ")");

        public int ResetSpeedDial(ulong address, string keyType) => Call("ResetSpeedDial(" + address.ToString("X12") + ", " + keyType + ")");

        public int EnableAccessoryVoicePrompt(ulong address, bool enable) => Call("EnableAccessoryVoicePrompt(" + address.ToString("X12") + ", " + enable + ")");

        public int SetAccessoryVoicePromptLanguage(ulong address, string language) => Call("SetAccessoryVoicePromptLanguage(" + address.ToString("X12") + ", " + language + ")");

        public int EnableMulticonnection(ulong address, bool enable) => Call("EnableMulticonnection(" + address.ToString("X12") + ", " + enable + ")");

        public int EnableRedial(ulong address, bool enable) => Call("EnableRedial(" + address.ToString("X12") + ", " + enable + ")");

        public int EnableVoiceUiStatus(ulong address, bool enable) => Call("EnableVoiceUiStatus(" + address.ToString("X12") + ", " + enable + ")");

        public int PlaySound(string path, bool isRingtone) => Call("PlaySound(" + path + ", " + isRingtone + ")");

        public int LaunchAccessoryAppSetting() => Call("LaunchAccessoryAppSetting()");

        /// <summary>
        /// Starts the dock's firmware update. The service then reports it through DeviceHubEventAll, one
        /// updateprogressevent a step: "ongoing" at progress 0, 20, ... 100, then "completed"; "failed" as soon as the
        /// dock of this serial number is no longer connected (no device file of the devices folder says
        /// usbdockevent, this usbserialnumber and connected|1).
        /// </summary>
        public int StartUpdate(string serialNumber)
        {
            var result = Call("StartUpdate(" + serialNumber + ")");
            global::System.Threading.Tasks.Task.Run(() => RunUpdate(serialNumber));
            return result;
        }

        private static readonly TimeSpan UpdateStep = TimeSpan.FromMilliseconds(200);

        private void RunUpdate(string serialNumber)
        {
            for (var progress = 0; progress <= 100; progress += 20)
            {
                global::System.Threading.Thread.Sleep(UpdateStep);
                if (!IsDockConnected(serialNumber))
                {
                    RaiseUpdateProgress(serialNumber, "failed", progress);
                    return;
                }
                RaiseUpdateProgress(serialNumber, "ongoing", progress);
            }
            global::System.Threading.Thread.Sleep(UpdateStep);
            RaiseUpdateProgress(serialNumber, "completed", 100);
        }

        private void RaiseUpdateProgress(string serialNumber, string status, int progress)
        {
            Deliver(string.Join("\n", "eventname|updateprogressevent", "usbserialnumber|" + serialNumber, "updatestatus|" + status, "progress|" + progress));
        }

        private static bool IsDockConnected(string serialNumber)
        {
            var folder = ServiceDevices.Folder();
            if (folder == null || !Directory.Exists(folder)) return false;
            return Directory.GetFiles(folder)
                .Select(file => File.ReadAllLines(file).Select(line => line.Trim()).ToList())
                .Any(lines => lines.Contains("eventname|usbdockevent") && lines.Contains("usbserialnumber|" + serialNumber) && lines.Contains("connected|1"));
        }
    }
}

namespace DeviceHub.Stubs
{
    using DeviceHub.ServiceWrapper;

    /// <summary>The phone's service's device files, one a paired accessory.</summary>
    public static class ServiceDevices
    {
        /// <summary>The file in the service's devices folder whose btaddress is this address (hex with ':', or decimal).</summary>
        public static string FileOf(ulong address)
        {
            var folder = Folder();
            if (folder == null || !Directory.Exists(folder)) return null;
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                var line = File.ReadAllLines(file).Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("btaddress|", StringComparison.Ordinal));
                if (line == null) continue;
                var text = line.Substring("btaddress|".Length).Trim();
                ulong value;
                var parsed = text.Contains(':')
                    ? ulong.TryParse(text.Replace(":", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                    : ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                if (parsed && value == address) return file;
            }
            return null;
        }

        /// <summary>The service's devices folder (its configuration's deviceFileRoot) under the phone root.</summary>
        public static string Folder()
        {
            var root = new DeviceHubConfig().GetDeviceHubConfig().Split('|')
                .Select(entry => entry.Split(new[] { '=' }, 2))
                .FirstOrDefault(entry => entry.Length == 2 && entry[0] == "deviceFileRoot");
            return root == null ? null : PhoneRoot.Map(root[1]);
        }
    }
}
