using System;
using System.Collections.Generic;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Common.Utils;

namespace Common.Gatt
{
    /// <summary>
    /// Keeps the GATT services opened on each device, so a service is opened once per device and
    /// shared by every characteristic of it until DisposeGattServices.
    /// </summary>
    public static class GattServiceRegistry
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<BluetoothLEDevice, Dictionary<Guid, GattDeviceService>> _services =
            new Dictionary<BluetoothLEDevice, Dictionary<Guid, GattDeviceService>>();

        /// <summary>
        /// The device's service with this uuid, or null when the device is null or has no such
        /// service.
        /// </summary>
        public static GattDeviceService GetGattService(BluetoothLEDevice device, Guid serviceUuid)
        {
            if (device == null)
            {
                return null;
            }

            lock (_lock)
            {
                Dictionary<Guid, GattDeviceService> deviceServices;
                if (!_services.TryGetValue(device, out deviceServices))
                {
                    deviceServices = new Dictionary<Guid, GattDeviceService>();
                    _services.Add(device, deviceServices);
                }

                GattDeviceService service;
                if (!deviceServices.TryGetValue(serviceUuid, out service))
                {
                    service = device.GetGattService(serviceUuid);
                    // A missing service is not kept, so a later call asks the device again.
                    if (service != null)
                    {
                        deviceServices.Add(serviceUuid, service);
                    }
                }

                return service;
            }
        }

        /// <summary>
        /// Disposes and forgets every service opened on this device. Does nothing for null.
        /// </summary>
        public static void DisposeGattServices(BluetoothLEDevice device)
        {
            if (device == null)
            {
                return;
            }

            Dictionary<Guid, GattDeviceService> deviceServices;
            lock (_lock)
            {
                if (!_services.TryGetValue(device, out deviceServices))
                {
                    return;
                }

                _services.Remove(device);
            }

            foreach (var service in deviceServices.Values)
            {
                try
                {
                    IDisposable disposable = service as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Tracer.Trace("Failed to dispose GATT service. Exception: " + e, TRACE_ZONE.EXCEPTION);
                }
            }
        }
    }
}
