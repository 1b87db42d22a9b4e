// Stand-in for the phone's background-task host: runs one background task as the phone would when its trigger fires.
//   DeviceHub.TaskHost <registration name>   a task registered through BackgroundTaskBuilder (its file under
//                                             root/AppData/BackgroundTasks), with the details of its trigger
//   DeviceHub.TaskHost <entry point>         a task the app package declares rather than registers
//                                             (DeviceHub.Tasks.PreInstallTask, DeviceHub.Tasks.UpdateTask)
// The class named by the entry point is created from the built task assemblies, Run is called with an instance
// carrying the trigger's details, and the host waits until every deferral is completed. Trigger details: a GATT
// notification carries its characteristic and the value in the characteristic's file (write the notified value
// there first); a connection change carries the device's id; other triggers carry none (an OEM trigger's data is
// the file dropped in the task's OemTriggers folder).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Windows.ApplicationModel.Background;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Background;
using Windows.Devices.Enumeration;

namespace DeviceHub.Stubs
{
    public static class TaskHost
    {
        private static readonly string[] TaskAssemblies = { "DeviceHub.Tasks", "General.Background" };

        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DeviceHub.TaskHost <registration name | task entry point>");
                return 2;
            }

            var registration = BackgroundTaskRegistration.AllTasks.Values.FirstOrDefault(r => r.Name == args[0]) as BackgroundTaskRegistration;
            JObject json = null;
            string entryPoint = args[0];
            if (registration != null)
            {
                json = JObject.Parse(File.ReadAllText(BackgroundTaskStore.FileOf(args[0])));
                entryPoint = (string)json["TaskEntryPoint"];
            }

            var type = TaskAssemblies.Select(Assembly.Load).Select(a => a.GetType(entryPoint ?? string.Empty)).FirstOrDefault(t => t != null);
            if (type == null || !typeof(IBackgroundTask).IsAssignableFrom(type))
            {
                Console.Error.WriteLine("task host: no background task class '" + entryPoint + "' in the task assemblies");
                return 1;
            }

            var details = json == null ? null : await TriggerDetails((JObject)json["Trigger"]);
            var task = (IBackgroundTask)Activator.CreateInstance(type);
            await new BackgroundTaskInstance(registration, details).RunAsync(task);
            PhoneRoot.Print("task: " + (registration?.Name ?? entryPoint) + " completed");
            return 0;
        }

        private static async Task<object> TriggerDetails(JObject trigger)
        {
            switch ((string)trigger["Type"])
            {
                case nameof(GattCharacteristicNotificationTrigger):
                    var device = await BluetoothLEDevice.FromBluetoothAddressAsync(Convert.ToUInt64((string)trigger["BluetoothAddress"], 16));
                    var characteristic = device?.GetGattService(Guid.Parse((string)trigger["ServiceUuid"])).GetCharacteristics(Guid.Parse((string)trigger["CharacteristicUuid"])).FirstOrDefault();
                    if (characteristic == null) throw new InvalidOperationException("task host: the notifying characteristic is not reachable");
                    var value = await characteristic.ReadValueAsync();
                    return new GattCharacteristicNotificationTriggerDetails(characteristic, value.Value);
                case nameof(DeviceConnectionChangeTrigger):
                    return new DeviceConnectionChangeTriggerDetails((string)trigger["DeviceId"]);
                default:
                    return null;
            }
        }
    }
}
