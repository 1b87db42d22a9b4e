// Stand-in for the platform's Windows.Devices.Bluetooth, GenericAttributeProfile and Enumeration: a BLE
// accessory is a folder root/gatt/<ADDRESS> (12 hex digits) under the phone root; a present folder is a
// reachable, connected device; a paired accessory without one (a device file of the phone's service names its
// address) is answered disconnected. Each characteristic is a file in it named by its uuid, holding its value in hex:
// a read returns the file, a write replaces it and prints one line; a change of the file by anyone else raises
// ValueChanged. The optional file "name" holds the device's name, "consent" its access status
// (Allowed when absent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1,
    }

    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1,
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        private FileWatch _watcher;
        private TypedEventHandler<BluetoothLEDevice, object> _connectionStatusChanged;
        private BluetoothConnectionStatus _lastStatus;

        private BluetoothLEDevice(ulong address)
        {
            BluetoothAddress = address;
            LocalFolder = Folder(address);
        }

        internal static string Folder(ulong address) => Path.Combine(PhoneRoot.Path, "gatt", address.ToString("X12"));

        /// <summary>The device's folder on the phone it was found on.</summary>
        internal string LocalFolder { get; }

        public ulong BluetoothAddress { get; }

        public string DeviceId => IdOf(BluetoothAddress);

        internal static string IdOf(ulong address) => "BTHLE#Dev_" + address.ToString("x12") + "#GATT";

        public string Name
        {
            get
            {
                var file = Path.Combine(LocalFolder, "name");
                return File.Exists(file) ? File.ReadAllText(file).Trim() : string.Empty;
            }
        }

        public BluetoothConnectionStatus ConnectionStatus => Directory.Exists(LocalFolder) ? BluetoothConnectionStatus.Connected : BluetoothConnectionStatus.Disconnected;

        /// <summary>Raised when the device's folder appears or goes (the accessory comes into or leaves reach).</summary>
        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged
        {
            add
            {
                _connectionStatusChanged += value;
                if (_watcher == null)
                {
                    _lastStatus = ConnectionStatus;
                    _watcher = new FileWatch(LocalFolder, () =>
                    {
                        var status = ConnectionStatus;
                        if (status == _lastStatus) return;
                        _lastStatus = status;
                        _connectionStatusChanged?.Invoke(this, null);
                    });
                }
            }
            remove
            {
                _connectionStatusChanged -= value;
            }
        }

        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong address)
        {
            var known = Directory.Exists(Folder(address)) || ServiceDevices.FileOf(address) != null;
            return AsyncOperation<BluetoothLEDevice>.FromResult(known ? new BluetoothLEDevice(address) : null);
        }

        public static IAsyncOperation<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            var part = (deviceId ?? string.Empty).Split('#').FirstOrDefault(p => p.StartsWith("Dev_", StringComparison.OrdinalIgnoreCase));
            ulong address;
            if (part == null || !ulong.TryParse(part.Substring(4), global::System.Globalization.NumberStyles.HexNumber, null, out address))
            {
                throw new ArgumentException("The parameter is incorrect.", nameof(deviceId));
            }
            return FromBluetoothAddressAsync(address);
        }

        /// <summary>
        /// A fixed word, unlike the platform, which returns an AQS query string. FindAllAsync
        /// compares against this word exactly.
        /// </summary>
        public static string GetDeviceSelector() => "BluetoothLE";

        /// <summary>
        /// The service uuid plays no part in finding characteristics: they all come from the
        /// device's single folder, whatever service is asked for.
        /// </summary>
        public GattDeviceService GetGattService(Guid serviceUuid)
        {
            return new GattDeviceService(this, serviceUuid);
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            _watcher = null;
        }
    }

    /// <summary>A classic Bluetooth device: only its enumeration selector is called.</summary>
    public sealed class BluetoothDevice
    {
        /// <summary>
        /// A fixed word, unlike the platform's AQS string, and FindAllAsync lists nothing for it.
        /// </summary>
        public static string GetDeviceSelector() => "BluetoothClassic";
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    using Windows.Devices.Bluetooth;

    public enum GattCommunicationStatus
    {
        Success = 0,
        Unreachable = 1,
        ProtocolError = 2,
        AccessDenied = 3,
    }

    public enum GattProtectionLevel
    {
        Plain = 0,
        AuthenticationRequired = 1,
        EncryptionRequired = 2,
        EncryptionAndAuthenticationRequired = 3,
    }

    public enum GattWriteOption
    {
        WriteWithResponse = 0,
        WriteWithoutResponse = 1,
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None = 0,
        Notify = 1,
        Indicate = 2,
    }

    public static class GattServiceUuids
    {
        public static Guid Battery => new Guid("0000180f-0000-1000-8000-00805f9b34fb");
    }

    public static class GattCharacteristicUuids
    {
        public static Guid BatteryLevel => new Guid("00002a19-0000-1000-8000-00805f9b34fb");
    }

    public sealed class GattDeviceService : IDisposable
    {
        internal GattDeviceService(BluetoothLEDevice device, Guid uuid)
        {
            Device = device;
            Uuid = uuid;
        }

        public BluetoothLEDevice Device { get; }

        public Guid Uuid { get; }

        /// <summary>The characteristic whose file exists in the device's folder, else none.</summary>
        public IReadOnlyList<GattCharacteristic> GetCharacteristics(Guid characteristicUuid)
        {
            var file = Path.Combine(Device.LocalFolder, characteristicUuid.ToString("D"));
            return File.Exists(file) ? new[] { new GattCharacteristic(this, characteristicUuid, file) } : new GattCharacteristic[0];
        }

        public void Dispose()
        {
        }
    }

    public sealed class GattReadResult
    {
        internal GattReadResult(GattCommunicationStatus status, IBuffer value)
        {
            Status = status;
            Value = value;
        }

        public GattCommunicationStatus Status { get; }

        public IBuffer Value { get; }
    }

    public sealed class GattValueChangedEventArgs
    {
        internal GattValueChangedEventArgs(IBuffer value)
        {
            CharacteristicValue = value;
        }

        public IBuffer CharacteristicValue { get; }
    }

    public sealed class GattCharacteristic
    {
        private readonly string _file;
        private FileWatch _watcher;
        private TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> _valueChanged;
        private string _lastWritten;

        internal GattCharacteristic(GattDeviceService service, Guid uuid, string file)
        {
            Service = service;
            Uuid = uuid;
            _file = file;
        }

        public GattDeviceService Service { get; }

        public Guid Uuid { get; }

        /// <summary>
        /// Stored but never consulted, so reads and writes succeed at any protection level, unlike
        /// the platform.
        /// </summary>
        public GattProtectionLevel ProtectionLevel { get; set; }

        internal static byte[] FromHex(string text)
        {
            var hex = new string(text.Where(Uri.IsHexDigit).ToArray());
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private bool Reachable => File.Exists(_file);

        public IAsyncOperation<GattReadResult> ReadValueAsync() => ReadValueAsync(BluetoothCacheMode.Cached);

        /// <summary>
        /// cacheMode is ignored, and every read returns the current content of the file.
        /// </summary>
        public IAsyncOperation<GattReadResult> ReadValueAsync(BluetoothCacheMode cacheMode)
        {
            return AsyncOperation<GattReadResult>.FromResult(Reachable
                ? new GattReadResult(GattCommunicationStatus.Success, new Windows.Storage.Streams.Buffer(FromHex(File.ReadAllText(_file))))
                : new GattReadResult(GattCommunicationStatus.Unreachable, null));
        }

        /// <summary>
        /// writeOption is ignored, and both options write the file and report Success.
        /// </summary>
        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption)
        {
            if (!Reachable) return AsyncOperation<GattCommunicationStatus>.FromResult(GattCommunicationStatus.Unreachable);
            var hex = BitConverter.ToString(global::System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.ToArray(value)).Replace("-", "");
            _lastWritten = hex;
            File.WriteAllText(_file, hex);
            PhoneRoot.Print("gatt: write " + Service.Device.BluetoothAddress.ToString("X12") + " " + Uuid.ToString("D") + " " + hex);
            return AsyncOperation<GattCommunicationStatus>.FromResult(GattCommunicationStatus.Success);
        }

        /// <summary>
        /// The descriptor value is not kept, so ValueChanged fires for any subscriber whether or
        /// not Notify or Indicate was written. The platform sends changes only after notification
        /// is enabled.
        /// </summary>
        public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value)
        {
            return AsyncOperation<GattCommunicationStatus>.FromResult(Reachable ? GattCommunicationStatus.Success : GattCommunicationStatus.Unreachable);
        }

        /// <summary>Raised when the characteristic's file gets a value that this object did not write.</summary>
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged
        {
            add
            {
                _valueChanged += value;
                if (_watcher == null)
                {
                    _watcher = new FileWatch(_file, () =>
                    {
                        string text;
                        try { text = File.ReadAllText(_file).Trim(); }
                        catch (IOException) { return; }
                        if (text.Length == 0 || text == _lastWritten) return;
                        _lastWritten = text;
                        _valueChanged?.Invoke(this, new GattValueChangedEventArgs(new Windows.Storage.Streams.Buffer(FromHex(text))));
                    });
                }
            }
            remove
            {
                _valueChanged -= value;
            }
        }
    }
}

namespace Windows.Devices.Enumeration
{
    using Windows.Devices.Bluetooth;

    public enum DeviceAccessStatus
    {
        Unspecified = 0,
        Allowed = 1,
        DeniedByUser = 2,
        DeniedBySystem = 3,
    }

    public sealed class DeviceInformation
    {
        internal DeviceInformation(string id, string name)
        {
            Id = id;
            Name = name;
            Properties = new Dictionary<string, object>();
        }

        public string Id { get; }

        public string Name { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }

        /// <summary>The BLE selector finds the devices under root/gatt; no other kind is enumerated here.</summary>
        public static IAsyncOperation<IReadOnlyList<DeviceInformation>> FindAllAsync(string selector)
        {
            var found = new List<DeviceInformation>();
            var gatt = Path.Combine(PhoneRoot.Path, "gatt");
            if (selector == BluetoothLEDevice.GetDeviceSelector() && Directory.Exists(gatt))
            {
                foreach (var folder in Directory.GetDirectories(gatt).OrderBy(f => f, StringComparer.Ordinal))
                {
                    ulong address;
                    if (!ulong.TryParse(Path.GetFileName(folder), global::System.Globalization.NumberStyles.HexNumber, null, out address)) continue;
                    var name = Path.Combine(folder, "name");
                    found.Add(new DeviceInformation(BluetoothLEDevice.IdOf(address), File.Exists(name) ? File.ReadAllText(name).Trim() : string.Empty));
                }
            }
            return AsyncOperation<IReadOnlyList<DeviceInformation>>.FromResult(found);
        }
    }

    public sealed class DeviceAccessInformation
    {
        private DeviceAccessInformation(DeviceAccessStatus status)
        {
            CurrentStatus = status;
        }

        public DeviceAccessStatus CurrentStatus { get; }

        public static DeviceAccessInformation CreateFromId(string deviceId)
        {
            var part = (deviceId ?? string.Empty).Split('#').FirstOrDefault(p => p.StartsWith("Dev_", StringComparison.OrdinalIgnoreCase));
            var file = part == null ? null : Path.Combine(PhoneRoot.Path, "gatt", part.Substring(4).ToUpperInvariant(), "consent");
            var status = DeviceAccessStatus.Allowed;
            if (file != null && File.Exists(file)) Enum.TryParse(File.ReadAllText(file).Trim(), out status);
            return new DeviceAccessInformation(status);
        }
    }
}
