// Stand-in for the phone's Bluetooth connection manager (the BtConnectionManager coclass). The parts declare its
// COM interfaces themselves (005 src/BtConnectionManager), so this file is compiled into 005's assembly beside them
// (Common.csproj links it; Stubs.csproj leaves it out) and implements them directly. The radio is files under the
// phone root, folder bt:
//   radio.txt    "on" or "off": the radio's power state, kept there (no file: on);
//   inrange.txt  the accessories in range, one a line: "ADDRESS|name|classOfDevice[|rssi]" (ADDRESS 12 hex digits,
//                ':' or '-' allowed; classOfDevice decimal or 0x hex; rssi in dBm). A BLE accessory present as
//                root/gatt/<ADDRESS> (see Bluetooth.cs) is in range too;
//   pairing.txt  the accessories' answers to pairing, one a line: "ADDRESS|HRESULT" (0 accepts, e.g. 0x80070005
//                refuses). An accessory in range and not listed accepts; one out of range is not reached.
// Each call that acts on the radio prints one line "bt: ..."; registered observers hear what follows from it and
// from changes a person makes to these files. The phone's accessory service follows the radio as well: an accessory
// that accepts pairing gets its device file (in the service's devices folder: eventname, name, btaddress, cod and
// state|BDS_PAIRED), a paired accessory's device file takes the state a connect or disconnect gives it
// (state|BDS_CONNECTED, state|BDS_PAIRED), an unpaired accessory's file is removed, and the service tells the app
// (a btdeviceevent with the file's text, dropped in root/service/events; see ServiceWrapper.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceHub.Stubs;

namespace BtConnectionManager
{
    public enum BtPowerState
    {
        BtPwrStateOn = 1,
    }

    /// <summary>The Bluetooth connection manager coclass: an IBtRadioController and an IBtConnectionObserver.</summary>
    public class BtConnectionManager : IBtRadioController, IBtConnectionObserver
    {
        /// <summary>Registers a part's IBtConnectionObserverCallback; it hears the radio's state at once.</summary>
        public void RegisterCallback(IBtConnectionObserverCallback pCallback, out int pRegistrationHandle)
        {
            pRegistrationHandle = BluetoothStack.Register(pCallback);
        }

        public void UnregisterCallback(int registrationHandle)
        {
            BluetoothStack.Unregister(registrationHandle);
        }

        public void EnableBluetoothRadio(sbyte fEnable, IBtCommandCallback pCallback, int pvContext)
        {
            BluetoothStack.EnableRadio(fEnable != 0, pCallback, pvContext);
        }

        public void SetInquiryMode(InquiryMode eMode)
        {
            BluetoothStack.SetInquiry(eMode);
        }

        public void SetInquiryMode2(InquiryMode eMode)
        {
            BluetoothStack.SetInquiry(eMode);
        }

        public void CreatePairingRequest(ulong btAddr, IBtPairingRequestCallback pCallback, out IBtPairingRequest ppPairingRequest)
        {
            ppPairingRequest = new PairingRequest(btAddr, pCallback);
        }

        public void UnpairDevice(ulong btAddr)
        {
            BluetoothStack.Unpair(btAddr);
        }

        public void ConnectDevice(ulong btAddr)
        {
            BluetoothStack.Connect(btAddr);
        }

        public void DisconnectDevice(ulong btAddr)
        {
            BluetoothStack.Disconnect(btAddr);
        }
    }

    /// <summary>A pairing request: StartPairing pairs with the accessory and answers OutgoingPairingCompleted.</summary>
    internal sealed class PairingRequest : IBtPairingRequest
    {
        private readonly ulong _address;
        private readonly IBtPairingRequestCallback _callback;

        internal PairingRequest(ulong address, IBtPairingRequestCallback callback)
        {
            _address = address;
            _callback = callback;
        }

        public void StartPairing(AuthenticationRequirements eRequirements, IntPtr pOobData)
        {
            Task.Run(() => BluetoothStack.Pair(_address, _callback));
        }
    }

    /// <summary>The phone's Bluetooth stack behind the connection manager (one for the phone, shared by every coclass
    /// instance): files under root/bt, observers, and the inquiry in progress.</summary>
    internal static class BluetoothStack
    {
        private const int ErrorNotReady = unchecked((int)0x80070015);
        private const int ErrorDeviceNotConnected = unchecked((int)0x8007048F);

        private static readonly object Lock = new object();
        private static readonly Dictionary<int, IBtConnectionObserverCallback> Observers = new Dictionary<int, IBtConnectionObserverCallback>();
        private static readonly Dictionary<ulong, Accessory> Reported = new Dictionary<ulong, Accessory>();
        private static int _lastHandle;
        private static bool _inquiring;
        private static bool? _radioOn;
        private static FileWatch _watcher;
        private static Timer _settle;

        internal sealed class Accessory
        {
            public ulong Address;
            public string Name = string.Empty;
            public uint ClassOfDevice;
            public int? Rssi;
        }

        private static string Folder => Path.Combine(PhoneRoot.Path, "bt");

        private static string RadioFile => Path.Combine(Folder, "radio.txt");

        internal static string Hex(ulong address) => address.ToString("X12", CultureInfo.InvariantCulture);

        internal static bool RadioOn
        {
            get
            {
                try
                {
                    if (!File.Exists(RadioFile)) return true;
                    var text = File.ReadAllText(RadioFile).Trim().ToLowerInvariant();
                    return !(text == "off" || text == "0" || text == "false");
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        internal static int Register(IBtConnectionObserverCallback callback)
        {
            int handle;
            bool radioOn = RadioOn;
            lock (Lock)
            {
                handle = ++_lastHandle;
                Observers[handle] = callback;
                if (_radioOn == null) _radioOn = radioOn;
                Watch();
            }
            // A new observer first hears the radio's state, then that its initial report is complete.
            Safe(() => callback.RadioStateChanged(radioOn ? BluetoothRadioState.Enabled : BluetoothRadioState.Disabled));
            Safe(callback.InitializationComplete);
            return handle;
        }

        internal static void Unregister(int handle)
        {
            lock (Lock) Observers.Remove(handle);
        }

        internal static void EnableRadio(bool on, IBtCommandCallback callback, int context)
        {
            PhoneRoot.Print("bt: radio " + (on ? "on" : "off"));
            Directory.CreateDirectory(Folder);
            File.WriteAllText(RadioFile, on ? "on" : "off");
            CheckRadio();
            if (callback != null) Safe(() => callback.CommandCompleted(context, 0));
        }

        /// <summary>Inquiry (discovery) on for any mode but None/Off; while on, the accessories in range are reported
        /// Visible (and their signal strength), and those that leave NotVisible.</summary>
        internal static void SetInquiry(InquiryMode mode)
        {
            PhoneRoot.Print("bt: inquiry " + mode);
            var on = mode != InquiryMode.None;
            lock (Lock)
            {
                _inquiring = on;
                if (!on) Reported.Clear();
            }
            if (on) Task.Run(ReportInRange);
        }

        internal static void Pair(ulong address, IBtPairingRequestCallback callback)
        {
            PhoneRoot.Print("bt: pair " + Hex(address));
            int result;
            if (!RadioOn) result = ErrorNotReady;
            else result = PairingAnswer(address) ?? (Reachable(address) ? 0 : ErrorDeviceNotConnected);
            if (result == 0)
            {
                NotifyDevice(address, BluetoothDeviceState.Paired);
                ServiceDeviceFiles.Paired(Of(address));
            }
            Safe(() => callback.OutgoingPairingCompleted(address, result));
        }

        internal static void Connect(ulong address)
        {
            PhoneRoot.Print("bt: connect " + Hex(address));
            Task.Run(() =>
            {
                if (!RadioOn || !Reachable(address)) return;
                NotifyDevice(address, BluetoothDeviceState.Connected);
                ServiceDeviceFiles.SetState(address, "BDS_CONNECTED");
            });
        }

        internal static void Disconnect(ulong address)
        {
            PhoneRoot.Print("bt: disconnect " + Hex(address));
            Task.Run(() =>
            {
                if (!RadioOn) return;
                NotifyDevice(address, BluetoothDeviceState.Paired);
                ServiceDeviceFiles.SetState(address, "BDS_PAIRED");
            });
        }

        internal static void Unpair(ulong address)
        {
            PhoneRoot.Print("bt: unpair " + Hex(address));
            Task.Run(() =>
            {
                NotifyDevice(address, RadioOn && Reachable(address) ? BluetoothDeviceState.Visible : BluetoothDeviceState.NotVisible);
                ServiceDeviceFiles.Remove(address);
            });
        }

        /// <summary>The accessory at this address as the radio knows it: from inrange.txt, else a BLE accessory's name.</summary>
        private static Accessory Of(ulong address)
        {
            return InRange().FirstOrDefault(a => a.Address == address) ?? new Accessory { Address = address, Name = GattName(address) };
        }

        private static void NotifyDevice(ulong address, BluetoothDeviceState state)
        {
            var accessory = Of(address);
            foreach (var observer in Snapshot())
            {
                Safe(() => observer.RemoteDeviceChanged(address, state, accessory.ClassOfDevice, accessory.Name));
            }
        }

        /// <summary>A failing callback of a part is reported on standard error, as the native side would drop it.</summary>
        private static void Safe(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Bluetooth callback failed: " + e);
            }
        }

        private static List<IBtConnectionObserverCallback> Snapshot()
        {
            lock (Lock) return Observers.Values.ToList();
        }

        private static void Watch()
        {
            if (_watcher != null) return;
            _settle = new Timer(_ => Changed());
            _watcher = new FileWatch(PhoneRoot.Folder("bt"), () => _settle.Change(100, Timeout.Infinite));
        }

        private static void Changed()
        {
            CheckRadio();
            ReportInRange();
        }

        /// <summary>Tells the observers a change of the radio's power state.</summary>
        private static void CheckRadio()
        {
            var on = RadioOn;
            lock (Lock)
            {
                if (_radioOn == on) return;
                var known = _radioOn != null;
                _radioOn = on;
                if (!known) return;
                if (!on) Reported.Clear();
            }
            foreach (var observer in Snapshot())
            {
                Safe(() => observer.RadioStateChanged(on ? BluetoothRadioState.Enabling : BluetoothRadioState.Disabling));
                Safe(() => observer.RadioStateChanged(on ? BluetoothRadioState.Enabled : BluetoothRadioState.Disabled));
            }
            if (on) ReportInRange();
        }

        private static void ReportInRange()
        {
            if (!RadioOn) return;
            var now = InRange();
            var appeared = new List<Accessory>();
            var moved = new List<Accessory>();
            var left = new List<Accessory>();
            lock (Lock)
            {
                if (!_inquiring) return;
                foreach (var accessory in now)
                {
                    if (!Reported.TryGetValue(accessory.Address, out var before)) appeared.Add(accessory);
                    else if (accessory.Rssi != null && accessory.Rssi != before.Rssi) moved.Add(accessory);
                }
                left.AddRange(Reported.Values.Where(r => now.All(a => a.Address != r.Address)));
                Reported.Clear();
                foreach (var accessory in now) Reported[accessory.Address] = accessory;
            }
            var observers = Snapshot();
            foreach (var observer in observers)
            {
                foreach (var accessory in appeared)
                {
                    Safe(() => observer.RemoteDeviceChanged(accessory.Address, BluetoothDeviceState.Visible, accessory.ClassOfDevice, accessory.Name));
                }
                foreach (var accessory in appeared.Concat(moved).Where(a => a.Rssi != null))
                {
                    if (observer is IBtConnectionObserverCallback2 strength) Safe(() => strength.SignalStrengthChanged(accessory.Address, accessory.Rssi.Value));
                }
                foreach (var accessory in left)
                {
                    Safe(() => observer.RemoteDeviceChanged(accessory.Address, BluetoothDeviceState.NotVisible, accessory.ClassOfDevice, accessory.Name));
                }
            }
        }

        /// <summary>The accessories in inrange.txt.</summary>
        internal static List<Accessory> InRange()
        {
            var list = new List<Accessory>();
            foreach (var line in Lines(Path.Combine(Folder, "inrange.txt")))
            {
                var fields = line.Split('|');
                if (!TryAddress(fields[0], out var address)) continue;
                var accessory = new Accessory { Address = address, Name = fields.Length > 1 ? fields[1].Trim() : string.Empty };
                if (fields.Length > 2 && TryNumber(fields[2], out var classOfDevice)) accessory.ClassOfDevice = (uint)classOfDevice;
                if (fields.Length > 3 && int.TryParse(fields[3].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var rssi)) accessory.Rssi = rssi;
                list.RemoveAll(a => a.Address == address);
                list.Add(accessory);
            }
            return list;
        }

        /// <summary>In range: listed in inrange.txt, or a BLE accessory present under root/gatt.</summary>
        private static bool Reachable(ulong address)
        {
            return InRange().Any(a => a.Address == address) || Directory.Exists(Path.Combine(PhoneRoot.Path, "gatt", Hex(address)));
        }

        private static string GattName(ulong address)
        {
            var file = Path.Combine(PhoneRoot.Path, "gatt", Hex(address), "name");
            return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
        }

        private static int? PairingAnswer(ulong address)
        {
            foreach (var line in Lines(Path.Combine(Folder, "pairing.txt")))
            {
                var fields = line.Split('|');
                if (fields.Length > 1 && TryAddress(fields[0], out var listed) && listed == address && TryNumber(fields[1], out var result))
                {
                    return unchecked((int)result);
                }
            }
            return null;
        }

        private static IEnumerable<string> Lines(string file)
        {
            try
            {
                if (!File.Exists(file)) return new string[0];
                return File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#", StringComparison.Ordinal)).ToList();
            }
            catch (IOException)
            {
                return new string[0];
            }
        }

        private static bool TryAddress(string text, out ulong address)
        {
            var hex = text.Trim().Replace(":", string.Empty).Replace("-", string.Empty);
            return ulong.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address) && hex.Length <= 12;
        }

        private static bool TryNumber(string text, out long value)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                var parsed = ulong.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex);
                value = (long)hex;
                return parsed;
            }
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }

    /// <summary>The phone's accessory service keeping its device files as the radio reports: see the top of the file.</summary>
    internal static class ServiceDeviceFiles
    {
        private static readonly object Lock = new object();

        /// <summary>The device file of a paired accessory takes the state; an address with no file has none to change.</summary>
        internal static void SetState(ulong address, string state)
        {
            lock (Lock)
            {
                var file = ServiceDevices.FileOf(address);
                if (file == null) return;
                var lines = File.ReadAllLines(file).Where(line => !line.Trim().StartsWith("state|", StringComparison.Ordinal)).ToList();
                lines.Add("state|" + state);
                File.WriteAllLines(file, lines);
                Tell(lines);
            }
        }

        /// <summary>A newly paired accessory gets its device file (an earlier one of the address is written over), named
        /// bt_ADDRESS, in the lines DeviceParser reads.</summary>
        internal static void Paired(BluetoothStack.Accessory accessory)
        {
            lock (Lock)
            {
                var folder = ServiceDevices.Folder();
                if (folder == null) return;
                var hex = BluetoothStack.Hex(accessory.Address).ToLowerInvariant();
                var lines = new List<string>
                {
                    "eventname|btdeviceevent",
                    "name|" + accessory.Name,
                    "btaddress|" + string.Join(":", Enumerable.Range(0, 6).Select(i => hex.Substring(i * 2, 2))),
                    "cod|" + accessory.ClassOfDevice.ToString(CultureInfo.InvariantCulture),
                    "state|BDS_PAIRED",
                };
                Directory.CreateDirectory(folder);
                File.WriteAllLines(ServiceDevices.FileOf(accessory.Address) ?? Path.Combine(folder, "bt_" + BluetoothStack.Hex(accessory.Address)), lines);
                Tell(lines);
            }
        }

        /// <summary>The device file of an unpaired accessory goes.</summary>
        internal static void Remove(ulong address)
        {
            lock (Lock)
            {
                var file = ServiceDevices.FileOf(address);
                if (file == null) return;
                var lines = File.ReadAllLines(file).Where(line => !line.Trim().StartsWith("state|", StringComparison.Ordinal)).ToList();
                File.Delete(file);
                lines.Add("state|BDS_NOT_VISIBLE");
                Tell(lines);
            }
        }

        /// <summary>The service's event to the app: the device's lines, as a file dropped in root/service/events.</summary>
        private static void Tell(List<string> lines)
        {
            var events = PhoneRoot.Folder("service", "events");
            var name = "btdeviceevent-" + Guid.NewGuid().ToString("N");
            var temporary = Path.Combine(PhoneRoot.Folder("service"), name + ".tmp");
            File.WriteAllLines(temporary, lines);
            File.Move(temporary, Path.Combine(events, name));
        }
    }
}
