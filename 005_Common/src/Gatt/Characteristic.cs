/*
 * Wraps one GATT characteristic of a Bluetooth LE device, identified by a service GUID and a
 * characteristic GUID, and converts values of type T (int, string, bool or byte[]) to and from raw
 * bytes. Write and Read branch on T to typed helpers, and those helpers send all traffic through
 * WriteInternal and ReadInternal. Both of these ask GattServiceRegistry for the service on every
 * call and get the characteristic through SafeGetCharacteristic. Failures are traced and returned
 * as AccessDenied or a null read result rather than thrown. An UnauthorizedAccessException also
 * raises UnstableAccessoryDetected. Notification listeners use a separate characteristic cached in
 * _characteristic, which InitCharacteristic creates on first need.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;
using Common.Utils;

namespace Common.Gatt
{
    /// <summary>
    /// Read and Write accept only int, string, bool and byte[] as T, and GetValue and ValueOf
    /// accept only int, string and bool. Any other T still compiles but throws ArgumentException at
    /// run time.
    /// </summary>
    public class Characteristic<T>
    {
        /// <summary>
        /// A bool goes over the wire as one byte. When reading, only a byte equal to exactly 1
        /// counts as true, so a device byte of 2 reads as false.
        /// </summary>
        private const byte On = 1;
        private const byte Off = 0;

        private readonly BluetoothLEDevice _device;
        private readonly Guid _serviceGuid;
        private readonly Guid _characteristicGuid;
        /// <summary>
        /// Only the GattCharacteristic property and the listener methods use this cached object;
        /// Read and Write look the characteristic up afresh. Once it is set, nothing in this class
        /// clears it.
        /// </summary>
        private GattCharacteristic _characteristic;
        /// <summary>
        /// Invoked synchronously from inside the catch block whenever a read or a write throws
        /// UnauthorizedAccessException.
        /// </summary>
        public Action UnstableAccessoryDetected;
        public Characteristic(BluetoothLEDevice device, Guid serviceGuid, Guid characteristicGuid)
        {
            _device = device;
            _serviceGuid = serviceGuid;
            _characteristicGuid = characteristicGuid;
            // This default governs writes only. ReadInternal and InitCharacteristic always set
            // EncryptionRequired, whatever this property holds.
            ProtectionLevel = GattProtectionLevel.EncryptionRequired;
        }

        public BluetoothLEDevice Device
        {
            get { return _device; }
        }

        public Guid ServiceGuid
        {
            get { return _serviceGuid; }
        }

        public GattProtectionLevel ProtectionLevel { get; set; }

        /// <summary>
        /// The null-device check runs before the type check. A missing device therefore returns
        /// AccessDenied even when T is unsupported. The (T)(object) casts are valid only because
        /// the preceding typeof test matched.
        /// </summary>
        public async Task<GattCommunicationStatus> Write(T value, GattWriteOption writeOption = GattWriteOption.WriteWithResponse)
        {
            if (Device == null)
            {
                return GattCommunicationStatus.AccessDenied;
            }

            if (typeof(T) == typeof(int))
            {
                return await WriteInt((int)(object)value, writeOption);
            }

            if (typeof(T) == typeof(string))
            {
                return await WriteString((string)(object)value, writeOption);
            }

            if (typeof(T) == typeof(bool))
            {
                return await WriteBool((bool)(object)value, writeOption);
            }

            if (typeof(T) == typeof(byte[]))
            {
                return await WriteBytes((byte[])(object)value, writeOption);
            }

            throw new ArgumentException(@"Specified type not supported");
        }

        /// <summary>
        /// As in Write, a null device returns AccessDenied with default(T) before any check on T.
        /// </summary>
        public async Task<ReadResult<T>> Read()
        {
            if (Device == null)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            if (typeof(T) == typeof(int))
            {
                return await ReadInt();
            }

            if (typeof(T) == typeof(string))
            {
                return await ReadString();
            }

            if (typeof(T) == typeof(bool))
            {
                return await ReadBool();
            }

            if (typeof(T) == typeof(byte[]))
            {
                return await ReadBytes();
            }

            throw new ArgumentException(@"Specified type not supported");
        }

        /// <summary>
        /// For int, only the first byte is used, so the result lies in 0..255. For example, a
        /// payload {0x2C, 0x01} gives 44, not 300. An empty buffer makes the int and bool branches
        /// throw IndexOutOfRangeException. A byte[] T reaches the else branch and throws.
        /// </summary>
        public static T GetValue(IBuffer buffer)
        {
            byte[] data = buffer.ToArray();
            if (typeof(T) == typeof(int))
            {
                int value = data[0];
                return (T)(object)value;
            }
            else if (typeof(T) == typeof(string))
            {
                string value = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                return (T)(object)value;
            }
            else if (typeof(T) == typeof(bool))
            {
                bool value = data[0] == On;
                return (T)(object)value;
            }
            else
            {
                throw new ArgumentException(@"Specified type not supported");
            }
        }

        private async Task<GattCommunicationStatus> WriteBool(bool value, GattWriteOption writeOption)
        {
            return await WriteInternal(value ? new byte[1] { On } : new byte[1] { Off }, writeOption);
        }

        private async Task<GattCommunicationStatus> WriteString(string value, GattWriteOption writeOption)
        {
            return await WriteInternal(value.GetBytes(), writeOption);
        }

        private async Task<GattCommunicationStatus> WriteInt(int value, GattWriteOption writeOption)
        {
            // The cast keeps only the low byte: 300 is sent as 44, and -1 is sent as 255 and reads
            // back through ReadInt as 255.
            return await WriteInternal(new byte[1] { (byte)value }, writeOption);
        }

        private async Task<GattCommunicationStatus> WriteBytes(byte[] value, GattWriteOption writeOption)
        {
            return await WriteInternal(value, writeOption);
        }

        private async Task<ReadResult<T>> ReadInt()
        {
            // A null result covers every failure in ReadInternal, including a missing service, a
            // missing characteristic and a caught exception.
            var readResult = await ReadInternal();
            if (readResult == null)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            byte[] data = null;
            // Any non-Success status leaves data null, and the check below then reports
            // AccessDenied. The device's actual status is not passed on to the caller.
            if (readResult.Status == GattCommunicationStatus.Success)
            {
                data = readResult.Value.ToArray();
            }

            // A successful read with a zero-length value is also reported as AccessDenied. This
            // guard keeps data[0] from throwing.
            if (data == null || data.Length == 0)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            int value = data[0];
            return new ReadResult<T>(readResult.Status, (T)(object)value);
        }

        private async Task<ReadResult<T>> ReadString()
        {
            var readResult = await ReadInternal();
            if (readResult == null)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            byte[] data = null;
            if (readResult.Status == GattCommunicationStatus.Success)
            {
                data = readResult.Value.ToArray();
            }

            if (data == null || data.Length == 0)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            // The whole payload is decoded as UTF-8. An empty payload never gets here, so callers
            // never receive an empty string from a successful read.
            string value = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            return new ReadResult<T>(readResult.Status, (T)(object)value);
        }

        private async Task<ReadResult<T>> ReadBool()
        {
            var readResult = await ReadInternal();
            if (readResult == null)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            byte[] data = null;
            if (readResult.Status == GattCommunicationStatus.Success)
            {
                data = readResult.Value.ToArray();
            }

            if (data == null || data.Length == 0)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }

            bool value = data[0] == On;
            return new ReadResult<T>(readResult.Status, (T)(object)value);
        }

        /// <summary>
        /// Unlike the other readers, this one passes the device's own status through unchanged. It
        /// returns a null array on failure and an empty array for a successful zero-length read,
        /// rather than AccessDenied.
        /// </summary>
        private async Task<ReadResult<T>> ReadBytes()
        {
            var readResult = await ReadInternal();
            if (readResult == null)
            {
                return new ReadResult<T>(GattCommunicationStatus.AccessDenied, default(T));
            }
            byte[] value = null;
            if (readResult.Status == GattCommunicationStatus.Success)
            {
                value = readResult.Value.ToArray();
            }

            return new ReadResult<T>(readResult.Status, (T)(object)value);
        }

        /// <summary>
        /// Returns the device's write status on success. Every other path ends at the final
        /// AccessDenied: no device, no characteristic, or a caught exception.
        /// </summary>
        private async Task<GattCommunicationStatus> WriteInternal(byte[] value, GattWriteOption writeOption)
        {
            Tracer.Trace(">>>");

            if (_device == null)
            {
                return GattCommunicationStatus.AccessDenied;
            }

            try
            {
                var gattService = GattServiceRegistry.GetGattService(_device, _serviceGuid);
                var gattCharacteristic = SafeGetCharacteristic(gattService, _characteristicGuid);
                if (gattCharacteristic != null)
                {
                    // The configured level is applied before each write because the characteristic
                    // object comes from a fresh lookup each time.
                    gattCharacteristic.ProtectionLevel = ProtectionLevel;
                    var writeStatus = await gattCharacteristic.WriteValueAsync(value.AsBuffer(), writeOption);

                    return writeStatus;
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only UnauthorizedAccessException notifies subscribers; all other exceptions are
                // just traced.
                Tracer.Trace("Key mismatch: Unauthorized exception when writing " + _characteristicGuid + " Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
                if (UnstableAccessoryDetected != null) UnstableAccessoryDetected();
            }
            catch (Exception ex)
            {
                Tracer.Trace("Gatt WriteInternal failed: " + ex, TRACE_ZONE.ALL);
            }

            // Reached only on failure, because a successful write has already returned.
            Tracer.Trace("<<<");

            return GattCommunicationStatus.AccessDenied;
        }

        /// <summary>
        /// Returns the first characteristic that matches the GUID, or null. If the service has been
        /// disposed, it disposes the device's services in the registry, fetches the service again
        /// and retries exactly once. An exception during that retry propagates to the caller's
        /// catch.
        /// </summary>
        private GattCharacteristic SafeGetCharacteristic(GattDeviceService gattService, Guid characteristicGuid)
        {
            Tracer.Trace(">>>");

            GattCharacteristic gattCharacteristic = null;
            try
            {
                // The lookup uses the _characteristicGuid field; the characteristicGuid parameter
                // appears only in the trace message.
                gattCharacteristic = gattService.GetCharacteristics(_characteristicGuid).FirstOrDefault();
            }
            catch (ObjectDisposedException ex)
            {
                Tracer.Trace("Unable to retrieve characteristics. Guid: " + characteristicGuid.ToString() + " Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);

                GattServiceRegistry.DisposeGattServices(_device);
                gattService = GattServiceRegistry.GetGattService(_device, _serviceGuid);
                if (gattService != null)
                {
                    gattCharacteristic = gattService.GetCharacteristics(_characteristicGuid).FirstOrDefault();
                }
                else
                {
                    Tracer.Trace("Null GATT service.");
                }
            }

            Tracer.Trace("<<<");

            return gattCharacteristic;
        }

        /// <summary>
        /// Returns null on every failure path, and the typed readers turn that into AccessDenied.
        /// </summary>
        private async Task<GattReadResult> ReadInternal()
        {
            Tracer.Trace(">>>");

            try
            {
                var gattService = GattServiceRegistry.GetGattService(_device, _serviceGuid);
                if (gattService != null)
                {
                    var gattCharacteristic = SafeGetCharacteristic(gattService, _characteristicGuid);
                    if (gattCharacteristic != null)
                    {
                        gattCharacteristic.ProtectionLevel = GattProtectionLevel.EncryptionRequired;
                        // Uncached mode makes the value come from the device itself rather than
                        // from the system's cached copy.
                        var readStatus = await gattCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);

                        return readStatus;
                    }
                    else
                    {
                        Tracer.Trace("Null GATT characteristic.");
                    }
                }
                else
                {
                    Tracer.Trace("Null GATT service.");
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Tracer.Trace("Key mismatch: Unauthorized exception when reading " + _characteristicGuid + " Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
                if (UnstableAccessoryDetected != null) UnstableAccessoryDetected();
            }
            catch (Exception ex)
            {
                Tracer.Trace("Failed to read " + _characteristicGuid);
                Tracer.Trace(ex.ToString());
            }

            Tracer.Trace("<<<");

            return null;
        }

        /// <summary>
        /// Initializes the cache lazily. If initialization finds nothing, this returns null and
        /// tries again on the next access. Exceptions rethrown by InitCharacteristic reach the
        /// caller.
        /// </summary>
        public GattCharacteristic GattCharacteristic
        {
            get
            {
                if (_characteristic == null)
                {
                    InitCharacteristic();
                }
                return _characteristic;
            }
        }

        /// <summary>
        /// Sets _characteristic, or leaves it null when the service or characteristic cannot be
        /// found. Exceptions are traced and rethrown so that callers decide how to handle them.
        /// </summary>
        private void InitCharacteristic()
        {
            Tracer.Trace(">>>");

            try
            {
                var gattService = GattServiceRegistry.GetGattService(Device, ServiceGuid);
                if (gattService != null)
                {
                    _characteristic = SafeGetCharacteristic(gattService, _characteristicGuid);
                    if (_characteristic != null)
                    {
                        _characteristic.ProtectionLevel = GattProtectionLevel.EncryptionRequired;
                    }
                    else
                    {
                        Tracer.Trace("Null GATT characteristic.");
                    }
                }
                else
                {
                    Tracer.Trace("Null GATT service.");
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace("Failed to init characteristic: " + _characteristicGuid + " Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
                // Rethrowing matters here: the listener methods catch the exception and report
                // false, while the GattCharacteristic property lets it escape.
                throw;
            }

            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Returns false when there is no device, or when initialization or subscription throws.
        /// </summary>
        public bool RegisterListener(TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> eventHandler)
        {
            if (Device == null)
            {
                return false;
            }
            try
            {
                // If initialization leaves _characteristic null, the next line throws
                // NullReferenceException. The catch below turns that into a false return.
                if (_characteristic == null)
                {
                    Tracer.Trace("Characteristic is null, initializing.");
                    InitCharacteristic();
                }
                // Removing the handler before adding it keeps repeated registration from attaching
                // the same handler twice.
                _characteristic.ValueChanged -= eventHandler;
                _characteristic.ValueChanged += eventHandler;
            }
            catch (Exception ex)
            {
                Tracer.Trace("Unable to register. Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Initializes the characteristic if needed so that a handler can be detached even before
        /// any registration. Returns false when there is no device or when an exception occurs.
        /// </summary>
        public bool UnregisterListener(TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> eventHandler)
        {
            if (Device == null)
            {
                return false;
            }
            try
            {
                if (_characteristic == null)
                {
                    InitCharacteristic();
                }
                _characteristic.ValueChanged -= eventHandler;
            }
            catch (Exception ex)
            {
                Tracer.Trace("Unable to unregister. Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
                return false;
            }
            return true;
        }

        public static T ValueOf(GattValueChangedEventArgs e)
        {
            // The notification payload is converted as in GetValue; for int or bool only its
            // first byte is used.
            return GetValue(e.CharacteristicValue);
        }
    }
}
