using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using BtConnectionManager;

using Common.Utils;

namespace Common.Models
{
    /// <summary>
    /// Empty defaults for both callback interfaces, so subclasses override only the events they
    /// handle.
    /// </summary>
    public class DeviceDiscoveryBase : global::Utils.NotifyPropertyChanged, IBtConnectionObserverCallback, IBtConnectionObserverCallback2
    {
        #region Callback

        public virtual void RemoteDeviceChanged(ulong btAddress, BluetoothDeviceState state, uint classOfDevice, string name)
        {
        }

        public virtual void RadioStateChanged(global::BtConnectionManager.BluetoothRadioState state)
        {
        }

        public virtual void ProfileConnectionChanged(ulong btAddr, ref Guid guidProfile, BluetoothConnectionState eState)
        {
        }

        public virtual void InitializationComplete()
        {
		}

        public virtual void SignalStrengthChanged(ulong btAddr, int iSignalStrength)
        {
        }

        public virtual void AdvertisingDataChanged(ulong btAddr, uint cbData, byte[] pbData)
        {
        }

        #endregion
    }

    public class DeviceDiscovery : DeviceDiscoveryBase
    {
        #region Fields and objects

        #region Object controlling Bluetooth radio device, used to set inquiry mode (discovery).
        private readonly IBtRadioController _controller;
        #endregion

        #region Object controlling observer connection BT layer callbacks, used to register for signal strength changes (Received Signal Strength Indicator - RSSI).
        private readonly IBtConnectionObserver _observer;
        #endregion

        #region All discovered devices
        private ObservableCollection<BaseDevice> _discoveredDevices;
        #endregion

        #region Handle that represents callback registration within Bluetooth layer, used to unregister callback.
        private int _registrationHandle;
        #endregion

        #region Is discovery (inquiry) still going on? Indicates for example "scan animation" state.
        private bool _isInquiryOngoing;
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Reading this property also copies the cached RSSI values onto the devices, so every read
        /// has that side effect.
        /// </summary>
        public ObservableCollection<BaseDevice> DiscoveredDevices
        {
            get
            {
                // Use this opportunity to reset RSSI levels
                RefreshRssiLevels();

                return _discoveredDevices;
            }
            private set
            {
                _discoveredDevices = value;
                OnPropertyChanged("DiscoveredDevices");
            }
        }

        public void RefreshRssiLevels()
        {
            // A snapshot is used because SignalStrengthChanged swaps RssiLevels for a new list at
            // any time.
            List<BaseDevice> rssiLevelsCopy = RssiLevels.ToList();

            if (rssiLevelsCopy.Count > 0)
            {
                BaseDevice foundRssiLevel;

                foreach (BaseDevice device in _discoveredDevices)
                {
                    // Devices without a cached reading keep their previous Rssi.
                    foundRssiLevel = rssiLevelsCopy.FirstOrDefault(i => i.BluetoothAddress == device.BluetoothAddress);
                    if (foundRssiLevel != null)
                    {
                        device.Rssi = foundRssiLevel.Rssi;
                    }
                }
            }
        }

        /// <summary>
        /// HHKBT.SDK sends RSSI values asynchronously. Received any time for any device,
        /// not even discovered yet. So this method collects all the values, if any, while
        /// restricting usage of the <see cref="DiscoveredDevices"/> property there. Then
        /// better performance is achieved and inquiry is not disturbed by asynchronous
        /// callback invokations.
        /// </summary>
        public IList<BaseDevice> RssiLevels { get; private set; }

        /// <summary>
        /// Filter for accepting only supported Bluetooth devices which DH UI suports.
        /// </summary>
        public Func<string, bool> IsSupportedDevice { set; get; }
        #endregion

        #region Constructor

        public DeviceDiscovery(IBtRadioController controller, IBtConnectionObserver observer)
        {
            _discoveredDevices = new ObservableCollection<BaseDevice>();
            RssiLevels = new List<BaseDevice>();

            _controller = controller;
            _observer = observer;

            // Register to callback
            try
            {
                // If registration fails the handle stays 0 and no callbacks arrive; the exception
                // is only traced.
                _observer.RegisterCallback(this, out _registrationHandle);
            }
            catch (Exception ex)
            {
				Tracer.Trace("This should never happen outside unit tests! Exception: " + ex,
					TRACE_ZONE.EXCEPTION);
				Tracer.Trace("Failed to register callback", TRACE_ZONE.EXCEPTION);
			}
		}

        #endregion


        #region IBtConnectionObserverCallback implementation

        /// <summary>
        /// Handles all remote device changes, no matter whether asynchronous inquiry or
        /// single query is used for discovery.
        /// </summary>
        /// <param name="btAddress">Bluetooth address of the device that has been changed i.e. added, updated or removed.</param>
        /// <param name="state">Bluetooth connection state of the device that has been changed.</param>
        /// <param name="classOfDevice">Bluetooth Class of Device of the device that has been changed.</param>
        public override void RemoteDeviceChanged(ulong btAddress, BluetoothDeviceState state, uint classOfDevice, string name)
        {
            // UI updates MUST occur on the UI thread.
            Execute.OnUiThread(() =>
            {
                // The lock serialises changes to the collection; the ToList snapshot is used for
                // lookups while the live collection is changed.
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_discoveredDevicesLock, ref lockTaken);
                    var discoveredDevices = DiscoveredDevices.ToList();

                    switch (state)
                    {
                        case BluetoothDeviceState.Visible:
                            // If a supported device is provided, check if current not supported - skip
                            if (IsSupportedDevice != null && !IsSupportedDevice(name))
                            {
                                // A return inside the switch still runs the finally block, so the
                                // lock is always released.
                                return;
                            }

                            // Check if device already discovered - if so, skip
                            if (discoveredDevices.Any(i => (i.BluetoothAddress == btAddress)))
                            {
                                return;
                            }

                            Tracer.Trace("New Bluetooth device discovered. Name: " + name, TRACE_ZONE.ALL);

                            // Device discovered, add to list of discovered devices
                            var newDevice = new BaseDevice(btAddress, name)
                            {
                                DeviceState = state,
                                DeviceClass = ClassOfDevice.Parse(classOfDevice.ToString())
                            };

                            DiscoveredDevices.Add(newDevice);

                            break;
                        // A device that becomes connected leaves the list of devices still
                        // available for pairing.
                        case BluetoothDeviceState.Connected:

                            // Device connected (shadowed), remove from list
                            var disconnectedDevice = discoveredDevices.FirstOrDefault(x => x.BluetoothAddress == btAddress);

                            if (disconnectedDevice != null)
                            {
                                DiscoveredDevices.Remove(disconnectedDevice);
                            }

                            break;
                        default:
                            var disappearedDevice = discoveredDevices.FirstOrDefault(x => x.BluetoothAddress == btAddress);

                            if (disappearedDevice != null)
                            {
                                // State and name are set before removal so that any handler still
                                // holding the object sees the final values.
                                disappearedDevice.DeviceState = state;
                                disappearedDevice.Name = name;
                                DiscoveredDevices.Remove(disappearedDevice);
                            }
                            break;
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_discoveredDevicesLock);
                }
            });
        }

        /// <summary>
        /// Handles signal strenght (RSSI) values updates.
        /// </summary>
        /// <param name="signalStrength">Received Signal Strength Indicator</param>
        public override void SignalStrengthChanged(ulong btAddress, int signalStrength)
        {
            // Copy-on-write: the list is never changed in place, so readers that took a snapshot
            // are not disturbed.
            var rssiLevelsCopy = RssiLevels.ToList();

            // Find out if current device is already included
            var existingDevice = rssiLevelsCopy.FirstOrDefault(x => x.BluetoothAddress == btAddress);

            if (existingDevice == null)
            {
                // Not existing, add it
                existingDevice = new BaseDevice(btAddress, "signal-strength");
                rssiLevelsCopy.Add(existingDevice);
            }

            existingDevice.Rssi = signalStrength;

            // No effect on Rssi values are available publicly
            RssiLevels = rssiLevelsCopy;

            // Rssi values are kept internally
            OnPropertyChanged("SignalStrength");
        }

        public override void AdvertisingDataChanged(ulong btAddr, uint cbData, byte[] pbData)
        {
        }

        #endregion

        #region Public Methods - Inquiry (discovery)

        /// <summary>
        /// Starts inquiry that searches for any nearby Bluetooth devices.
        /// </summary>
        public void Inquire()
        {
            // Start inquiry animation, ignoring platform timeout for inquiry
            IsInquiryOngoing = true;

            // Register to callback again, if a stop unregistered it
            if (_registrationHandle == 0)
            {
                _observer.RegisterCallback(this, out _registrationHandle);
            }

            // Invoke BT layer on the UI thread
            Execute.OnUiThread(() => _controller.SetInquiryMode(InquiryMode.General));
        }

        /// <summary>
        /// Stops inquiry, although platform might have already cancelled it on timeout.
        /// </summary>
        public void StopInquiry()
        {
            // Unregistering the callback ends all later device and RSSI updates until Inquire
            // registers it again.
            IsInquiryOngoing = false;
            _observer.UnregisterCallback(_registrationHandle);
            _registrationHandle = 0;

            // Invoke BT layer on the UI thread
            Execute.OnUiThread(() => _controller.SetInquiryMode(InquiryMode.None));
        }

        public bool IsInquiryOngoing
        {
            get { return _isInquiryOngoing; }
            // Notify only on an actual change, so repeated Start or Stop calls do not raise the
            // event again.
            private set
            {
                // Notify only if load state changed
                if (_isInquiryOngoing != value)
                {
                    _isInquiryOngoing = value;
                    OnPropertyChanged("IsInquiryOngoing");
                }
            }
        }
        
        private readonly object _discoveredDevicesLock = new object();

        #endregion
    }
}
