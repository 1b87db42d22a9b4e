// Stand-in for the platform's Windows.ApplicationModel.Background (background-task registration, the task
// instance and its deferral, the triggers and conditions the parts build) and the trigger details that tasks
// read: Windows.Devices.Bluetooth.Background.GattCharacteristicNotificationTriggerDetails and
// Windows.Devices.Enumeration.DeviceConnectionChangeTriggerDetails.
//
// Registrations live under the phone root, in root/AppData/BackgroundTasks:
//   <name>.json      one registration (characters % / \ < > : " | ? * and control characters of the name as %XX):
//                    { "Name", "TaskId", "TaskEntryPoint",
//                      "Trigger": { "Type": trigger class name, then its parameters:
//                          SystemTrigger: TriggerType, OneShot | MaintenanceTrigger: FreshnessTime, OneShot |
//                          DeviceManufacturerNotificationTrigger: TriggerQualifier, OneShot |
//                          DeviceConnectionChangeTrigger: DeviceId, MaintainConnection |
//                          GattCharacteristicNotificationTrigger: BluetoothAddress (12 hex digits), DeviceId,
//                                                                 ServiceUuid, CharacteristicUuid },
//                      "Conditions": [ { "Type": "SystemCondition", "ConditionType" } ] }
//   access.txt       the user's answer to RequestAccessAsync (a BackgroundAccessStatus name); the phone asks once
//                    and the user allows it; write Denied there to play a user who refused.
//   completed/<TaskId>  written when a run of the task has ended (the id of that run): the app's Completed
//                    handlers of that registration fire, in whichever process they are.
// The task host reads a registration file, creates the class named by TaskEntryPoint, and runs it with
// new BackgroundTaskInstance(registration, triggerDetails).RunAsync(task), which ends when Run has returned
// and every deferral taken has completed, then reports the completion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Newtonsoft.Json.Linq;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }

    public interface IBackgroundTaskInstance
    {
        object TriggerDetails { get; }

        BackgroundTaskRegistration Task { get; }

        BackgroundTaskDeferral GetDeferral();
    }

    public interface IBackgroundTrigger
    {
    }

    public interface IBackgroundCondition
    {
    }

    public enum BackgroundAccessStatus
    {
        Unspecified = 0,
        AllowedMayUseActiveRealTimeConnectivity = 2,
        Denied = 3,
    }

    public enum SystemTriggerType
    {
        NetworkStateChange = 4,
    }

    public enum SystemConditionType
    {
        UserNotPresent = 2,
        InternetAvailable = 3,
    }

    public sealed class SystemTrigger : IBackgroundTrigger
    {
        public SystemTrigger(SystemTriggerType triggerType, bool oneShot)
        {
            TriggerType = triggerType;
            OneShot = oneShot;
        }

        internal SystemTriggerType TriggerType { get; }

        internal bool OneShot { get; }
    }

    public sealed class MaintenanceTrigger : IBackgroundTrigger
    {
        /// <summary>freshnessTime: minutes between runs (the phone takes 15 or more).</summary>
        public MaintenanceTrigger(uint freshnessTime, bool oneShot)
        {
            if (freshnessTime < 15) throw new ArgumentException("The parameter is incorrect.", nameof(freshnessTime));
            FreshnessTime = freshnessTime;
            OneShot = oneShot;
        }

        internal uint FreshnessTime { get; }

        internal bool OneShot { get; }
    }

    /// <summary>Fires when the device maker's service signals the qualifier (the OEM trigger files of the service).</summary>
    public sealed class DeviceManufacturerNotificationTrigger : IBackgroundTrigger
    {
        public DeviceManufacturerNotificationTrigger(string triggerQualifier, bool oneShot)
        {
            TriggerQualifier = triggerQualifier;
            OneShot = oneShot;
        }

        internal string TriggerQualifier { get; }

        internal bool OneShot { get; }
    }

    /// <summary>Fires when a Bluetooth LE device connects or disconnects.</summary>
    public sealed class DeviceConnectionChangeTrigger : IBackgroundTrigger
    {
        private DeviceConnectionChangeTrigger(string deviceId)
        {
            DeviceId = deviceId;
        }

        internal string DeviceId { get; }

        /// <summary>A Bluetooth LE device can be kept connected by the phone.</summary>
        public bool CanMaintainConnection => true;

        public bool MaintainConnection { get; set; }

        /// <summary>The trigger for a device the phone knows (one BluetoothLEDevice answers), else null.</summary>
        public static IAsyncOperation<DeviceConnectionChangeTrigger> FromIdAsync(string deviceId)
        {
            return AsyncOperation<DeviceConnectionChangeTrigger>.Run(async () =>
            {
                using (var device = await BluetoothLEDevice.FromIdAsync(deviceId))
                {
                    return device == null ? null : new DeviceConnectionChangeTrigger(deviceId);
                }
            });
        }
    }

    /// <summary>Fires when the characteristic notifies a new value.</summary>
    public sealed class GattCharacteristicNotificationTrigger : IBackgroundTrigger
    {
        public GattCharacteristicNotificationTrigger(GattCharacteristic characteristic)
        {
            Characteristic = characteristic ?? throw new ArgumentNullException(nameof(characteristic));
        }

        internal GattCharacteristic Characteristic { get; }
    }

    public sealed class SystemCondition : IBackgroundCondition
    {
        public SystemCondition(SystemConditionType conditionType)
        {
            ConditionType = conditionType;
        }

        internal SystemConditionType ConditionType { get; }
    }

    /// <summary>The files of the registrations under the phone root.</summary>
    internal static class BackgroundTaskStore
    {
        internal static string Folder => PhoneRoot.Folder("AppData", "BackgroundTasks");

        internal static string CompletedFolder => PhoneRoot.Folder("AppData", "BackgroundTasks", "completed");

        internal static string AccessFile => Path.Combine(Folder, "access.txt");

        internal static string FileOf(string name)
        {
            var file = new StringBuilder();
            foreach (var c in name)
            {
                if (c < ' ' || "%/\\<>:\"|?*".IndexOf(c) >= 0)
                    file.Append('%').Append(((int)c).ToString("X2"));
                else
                    file.Append(c);
            }
            return Path.Combine(Folder, file + ".json");
        }

        /// <summary>Writes through a temporary file, so a reader in another process never sees half a file.</summary>
        internal static void WriteAll(string file, string text)
        {
            var temp = file + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, text);
            File.Move(temp, file, true);
        }

        internal static BackgroundAccessStatus? Access()
        {
            if (!File.Exists(AccessFile)) return null;
            BackgroundAccessStatus status;
            return Enum.TryParse(File.ReadAllText(AccessFile).Trim(), out status) ? status : BackgroundAccessStatus.Unspecified;
        }
    }

    public static class BackgroundExecutionManager
    {
        /// <summary>
        /// The phone asks the user once whether the app may run in the background; the user allows it. The answer is
        /// kept (access.txt) and given back on later requests.
        /// </summary>
        public static IAsyncOperation<BackgroundAccessStatus> RequestAccessAsync()
        {
            lock (typeof(BackgroundExecutionManager))
            {
                var status = BackgroundTaskStore.Access();
                if (status == null)
                {
                    status = BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity;
                    BackgroundTaskStore.WriteAll(BackgroundTaskStore.AccessFile, status.ToString());
                }
                return AsyncOperation<BackgroundAccessStatus>.FromResult(status.Value);
            }
        }
    }

    public sealed class BackgroundTaskBuilder
    {
        private readonly List<IBackgroundCondition> _conditions = new List<IBackgroundCondition>();
        private IBackgroundTrigger _trigger;

        public string Name { get; set; }

        public string TaskEntryPoint { get; set; }

        public void SetTrigger(IBackgroundTrigger trigger)
        {
            _trigger = trigger ?? throw new ArgumentNullException(nameof(trigger));
        }

        public void AddCondition(IBackgroundCondition condition)
        {
            _conditions.Add(condition ?? throw new ArgumentNullException(nameof(condition)));
        }

        /// <summary>
        /// Persists the registration. As on the phone, the app must have been allowed background access
        /// (RequestAccessAsync) first, and a registration needs a name and a trigger.
        /// </summary>
        public BackgroundTaskRegistration Register()
        {
            if (string.IsNullOrEmpty(Name)) throw new ArgumentException("The parameter is incorrect.", nameof(Name));
            if (_trigger == null) throw new ArgumentException("The parameter is incorrect.", "trigger");
            var access = BackgroundTaskStore.Access();
            if (access != BackgroundAccessStatus.AllowedMayUseActiveRealTimeConnectivity)
            {
                throw new UnauthorizedAccessException("Access is denied.");
            }

            var registration = new BackgroundTaskRegistration(Guid.NewGuid(), Name);
            var json = new JObject
            {
                ["Name"] = Name,
                ["TaskId"] = registration.TaskId.ToString("D"),
                ["TaskEntryPoint"] = TaskEntryPoint,
                ["Trigger"] = Describe(_trigger),
                ["Conditions"] = new JArray(_conditions.Select(Describe)),
            };
            BackgroundTaskStore.WriteAll(BackgroundTaskStore.FileOf(Name), json.ToString());
            return registration;
        }

        private static JObject Describe(IBackgroundTrigger trigger)
        {
            var json = new JObject { ["Type"] = trigger.GetType().Name };
            switch (trigger)
            {
                case SystemTrigger system:
                    json["TriggerType"] = system.TriggerType.ToString();
                    json["OneShot"] = system.OneShot;
                    break;
                case MaintenanceTrigger maintenance:
                    json["FreshnessTime"] = maintenance.FreshnessTime;
                    json["OneShot"] = maintenance.OneShot;
                    break;
                case DeviceManufacturerNotificationTrigger manufacturer:
                    json["TriggerQualifier"] = manufacturer.TriggerQualifier;
                    json["OneShot"] = manufacturer.OneShot;
                    break;
                case DeviceConnectionChangeTrigger connection:
                    json["DeviceId"] = connection.DeviceId;
                    json["MaintainConnection"] = connection.MaintainConnection;
                    break;
                case GattCharacteristicNotificationTrigger gatt:
                    json["BluetoothAddress"] = gatt.Characteristic.Service.Device.BluetoothAddress.ToString("X12");
                    json["DeviceId"] = gatt.Characteristic.Service.Device.DeviceId;
                    json["ServiceUuid"] = gatt.Characteristic.Service.Uuid.ToString("D");
                    json["CharacteristicUuid"] = gatt.Characteristic.Uuid.ToString("D");
                    break;
            }
            return json;
        }

        private static JObject Describe(IBackgroundCondition condition)
        {
            var json = new JObject { ["Type"] = condition.GetType().Name };
            if (condition is SystemCondition system) json["ConditionType"] = system.ConditionType.ToString();
            return json;
        }
    }

    public delegate void BackgroundTaskCompletedEventHandler(BackgroundTaskRegistration sender, BackgroundTaskCompletedEventArgs args);

    public sealed class BackgroundTaskCompletedEventArgs
    {
        internal BackgroundTaskCompletedEventArgs()
        {
        }
    }

    public interface IBackgroundTaskRegistration
    {
        Guid TaskId { get; }

        string Name { get; }

        event BackgroundTaskCompletedEventHandler Completed;

        void Unregister(bool cancelTask);
    }

    public sealed class BackgroundTaskRegistration : IBackgroundTaskRegistration
    {
        private readonly object _lock = new object();
        private BackgroundTaskCompletedEventHandler _completed;
        private FileWatch _watcher;
        private Guid _lastRun;

        internal BackgroundTaskRegistration(Guid taskId, string name)
        {
            TaskId = taskId;
            Name = name;
        }

        public Guid TaskId { get; }

        public string Name { get; }

        /// <summary>The app's registrations, read from their files.</summary>
        public static IReadOnlyDictionary<Guid, IBackgroundTaskRegistration> AllTasks
        {
            get
            {
                var tasks = new Dictionary<Guid, IBackgroundTaskRegistration>();
                foreach (var file in Directory.GetFiles(BackgroundTaskStore.Folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    var json = JObject.Parse(File.ReadAllText(file));
                    var registration = new BackgroundTaskRegistration(Guid.Parse((string)json["TaskId"]), (string)json["Name"]);
                    tasks[registration.TaskId] = registration;
                }
                return tasks;
            }
        }

        private string CompletedFile => Path.Combine(BackgroundTaskStore.CompletedFolder, TaskId.ToString("D"));

        /// <summary>Raised when a run of this task has ended, whichever process ran it.</summary>
        public event BackgroundTaskCompletedEventHandler Completed
        {
            add
            {
                lock (_lock)
                {
                    _completed += value;
                    if (_watcher != null) return;
                    _lastRun = LastRun();
                    _watcher = new FileWatch(Path.Combine(BackgroundTaskStore.CompletedFolder, TaskId.ToString("D")), OnRunEnded);
                }
            }
            remove
            {
                lock (_lock)
                {
                    _completed -= value;
                }
            }
        }

        private Guid LastRun()
        {
            try
            {
                Guid run;
                return File.Exists(CompletedFile) && Guid.TryParse(File.ReadAllText(CompletedFile).Trim(), out run) ? run : Guid.Empty;
            }
            catch (IOException)
            {
                return Guid.Empty;
            }
        }

        private void OnRunEnded()
        {
            BackgroundTaskCompletedEventHandler handlers;
            lock (_lock)
            {
                var run = LastRun();
                if (run == Guid.Empty || run == _lastRun) return;
                _lastRun = run;
                handlers = _completed;
            }
            handlers?.Invoke(this, new BackgroundTaskCompletedEventArgs());
        }

        /// <summary>Marks a run of this task as ended; the Completed handlers of this registration fire.</summary>
        internal void ReportCompleted(Guid instanceId)
        {
            BackgroundTaskStore.WriteAll(CompletedFile, instanceId.ToString("D"));
        }

        /// <summary>Removes the registration. A run in progress in the task host is not reached from here.</summary>
        public void Unregister(bool cancelTask)
        {
            var file = BackgroundTaskStore.FileOf(Name);
            if (File.Exists(file) && (string)JObject.Parse(File.ReadAllText(file))["TaskId"] == TaskId.ToString("D"))
            {
                File.Delete(file);
            }
            if (File.Exists(CompletedFile)) File.Delete(CompletedFile);
            lock (_lock)
            {
                _watcher?.Dispose();
                _watcher = null;
            }
        }
    }

    public sealed class BackgroundTaskDeferral
    {
        private readonly BackgroundTaskInstance _instance;
        private bool _completed;

        internal BackgroundTaskDeferral(BackgroundTaskInstance instance)
        {
            _instance = instance;
        }

        public void Complete()
        {
            lock (this)
            {
                if (_completed) return;
                _completed = true;
            }
            _instance.DeferralCompleted();
        }
    }

    /// <summary>
    /// One run of a background task, made by the task host: the registration it runs for and the trigger's details.
    /// </summary>
    public sealed class BackgroundTaskInstance : IBackgroundTaskInstance
    {
        private readonly object _lock = new object();
        private readonly TaskCompletionSource<bool> _ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private int _pendingDeferrals;
        private bool _runReturned;

        public BackgroundTaskInstance(BackgroundTaskRegistration task, object triggerDetails)
        {
            Task = task;
            TriggerDetails = triggerDetails;
            InstanceId = Guid.NewGuid();
        }

        public Guid InstanceId { get; }

        public BackgroundTaskRegistration Task { get; }

        public object TriggerDetails { get; }

        public BackgroundTaskDeferral GetDeferral()
        {
            lock (_lock)
            {
                _pendingDeferrals++;
            }
            return new BackgroundTaskDeferral(this);
        }

        internal void DeferralCompleted()
        {
            lock (_lock)
            {
                _pendingDeferrals--;
                if (_runReturned && _pendingDeferrals == 0) _ended.TrySetResult(true);
            }
        }

        /// <summary>
        /// Runs the task as the phone does: Run, then, if it took deferrals, until each is completed. Then the run is
        /// reported as ended (the registration's Completed handlers fire). An exception from Run ends the run and is
        /// rethrown.
        /// </summary>
        public async global::System.Threading.Tasks.Task RunAsync(IBackgroundTask backgroundTask)
        {
            if (backgroundTask == null) throw new ArgumentNullException(nameof(backgroundTask));
            try
            {
                try
                {
                    backgroundTask.Run(this);
                }
                finally
                {
                    lock (_lock)
                    {
                        _runReturned = true;
                        if (_pendingDeferrals == 0) _ended.TrySetResult(true);
                    }
                }
                await _ended.Task.ConfigureAwait(false);
            }
            finally
            {
                Task?.ReportCompleted(InstanceId);
            }
        }
    }
}

namespace Windows.Devices.Bluetooth.Background
{
    /// <summary>What a GATT notification trigger carries: the characteristic and the value it notified.</summary>
    public sealed class GattCharacteristicNotificationTriggerDetails
    {
        public GattCharacteristicNotificationTriggerDetails(GattCharacteristic characteristic, IBuffer value)
        {
            Characteristic = characteristic;
            Value = value;
        }

        public GattCharacteristic Characteristic { get; }

        public IBuffer Value { get; }
    }
}

namespace Windows.Devices.Enumeration
{
    /// <summary>What a connection-change trigger carries: the id of the device whose connection changed.</summary>
    public sealed class DeviceConnectionChangeTriggerDetails
    {
        public DeviceConnectionChangeTriggerDetails(string deviceId)
        {
            DeviceId = deviceId;
        }

        public string DeviceId { get; }
    }
}
