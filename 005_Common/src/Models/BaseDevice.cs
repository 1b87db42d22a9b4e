/*
 * Models one Bluetooth accessory for a data-bound device list. Setting DeviceState updates
 * ConnectionStatus and IsConnected. IsConnected then updates ConnectionState and raises change
 * notifications for the visibility properties that depend on it. Pair, Connect, Disconnect and
 * Unpair send requests through Helper.BtConnectionManager, cast to IBtRadioController. The
 * instance is passed as the pairing callback, so the manager reports pairing results back through
 * OutgoingPairingCompleted. A static address set, shared by all instances and guarded by a lock,
 * marks devices as disconnecting: Disconnect sets the mark and clears it two seconds later, and
 * Unpair clears it when it finishes.
 */
using BtConnectionManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Common.Utils;

namespace Common.Models
{
    public class BaseDevice : global::Utils.NotifyPropertyChanged, IComparable, IBtPairingRequestCallback
    {
        /// <summary>
        /// Each instance holds its own converter, and AccessoryId uses it on every read to map Name
        /// to an accessory id.
        /// </summary>
        private readonly Converters.AccessoryNameToIdConverter _accessoryNameToIdConverter =
            new Converters.AccessoryNameToIdConverter();

        private readonly Converters.BluetoothConnectionStateConverter _connectionStatetoStringConverter =
            new Converters.BluetoothConnectionStateConverter();

        /// <summary>
        /// Shared by every BaseDevice and keyed by address, so any code can ask IsDisconnecting
        /// about an address without holding the instance. All access goes through a lock on the set
        /// itself.
        /// </summary>
        private static readonly HashSet<ulong> Disconnecting = new HashSet<ulong>();
        /// <summary>
        /// Starting value used by CompareTo until the first reading is stored.
        /// </summary>
        private int _rssi = -99;

        public BaseDevice()
        {

        }

        public BaseDevice(ulong btAddress, string name)
        {
            BluetoothAddress = btAddress;
            Name = name;
            // The parameterless constructor skips this assignment, so for such instances the first
            // RssiTimeSpan is measured from default(DateTime).
            _rssiReceived = DateTime.UtcNow;
        }

        #region Propertues

        #region Characteristics

        private DeviceCharacteristics _characteristics;

        internal DeviceCharacteristics Characteristics
        {
            get { return _characteristics; }
            set
            {
                // Notifies only when != reports a difference, so assigning the same object again
                // raises nothing.
                if (_characteristics != value)
                {
                    _characteristics = value;
                    OnPropertyChanged("Characteristics");
                }
            }
        }

        #endregion

        #region RSSI

        public int Rssi
        {
            get { return _rssi; }
            set
            {
                // Equal readings are ignored entirely, so the timestamp does not move and
                // RssiTimeSpan measures time since the last changed value rather than since the
                // last report.
                if (_rssi != value)
                {
                    _rssi = value;
                    var rssiReceived = DateTime.UtcNow;
                    // Order matters: the elapsed span is taken against the previous reading before
                    // the timestamp is replaced. This is current minus previous, so the span is
                    // zero or positive, e.g. readings 3 s apart give 00:00:03.
                    RssiTimeSpan = rssiReceived - _rssiReceived;
                    _rssiReceived = rssiReceived;
                    OnPropertyChanged("Rssi");
                }
            }
        }

        private DateTime _rssiReceived;

        /// <summary>
        /// Specifies the amount of time that has elapsed since the last RSSI reading for this device was
        /// performed.
        /// </summary>
        public TimeSpan RssiTimeSpan
        {
            get { return _rssiTimeSpan; }
            set
            {
                _rssiTimeSpan = value;
                OnPropertyChanged("RssiTimeSpan");
            }
        }

        private TimeSpan _rssiTimeSpan;

        #endregion

        #region BluetoothAddress
        public UInt64 BluetoothAddress
        {
            get { return _bluetoothAddress; }
            set
            {
                // Raises a notification even when the value is unchanged. AutomationId is computed
                // from this field but gets no notification of its own.
                _bluetoothAddress = value;
                OnPropertyChanged("BluetoothAddress");
            }
        }

        private UInt64 _bluetoothAddress;
        #endregion

        #region AutomationId
        /// <summary>
        /// Automation ID only for the device element within the list
        /// </summary>
        public string AutomationId
        {
            // The address is concatenated in decimal, e.g. address 255 gives "BTA255".
            get { return String.Concat("BTA", _bluetoothAddress); }
        }
        #endregion

        #region Name

        /// <summary>
        /// A plain auto-property with no notification, so bindings to AccessoryId and the
        /// visibility properties are not refreshed when Name changes.
        /// </summary>
        public string Name { get; set; }

        public string AutomationId_ForDeviceName
        {
            get { return "DeviceName:" + Name; }
        }

        #endregion

        #region DeviceState

        /// <summary>
        /// Returns the current paired/not paired state of the device.
        /// </summary>
        public BluetoothDeviceState DeviceState
        {
            get { return _deviceState; }
            set
            {
                if (_deviceState != value)
                {
                    _deviceState = value;
                    // The converter receives "en-us" as its culture argument, so the status text
                    // does not follow the current UI culture.
                    ConnectionStatus = (string)_connectionStatetoStringConverter.Convert(value, typeof(String), null, "en-us");
                    // Assigned after ConnectionStatus, and only inside the change check. Repeating
                    // the same state therefore never re-runs the IsConnected cascade.
                    IsConnected = value == BluetoothDeviceState.Connected;
                    OnPropertyChanged("DeviceState");
                }
            }
        }

        private BluetoothDeviceState _deviceState;

        public string AutomationId_ForLastSeenInfoName
        {
            // Uses the enum member name, e.g. Connected gives "LastSeenInfoConnected".
            get { return String.Concat("LastSeenInfo", _deviceState); }
        }

        #endregion

        #region ConnectionStatus

        /// <summary>
        /// Let's us know whether the device is currently paired and connected to the phone.
        /// </summary>
        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            set
            {
                if (_connectionStatus != value)
                {
                    _connectionStatus = value;
                    OnPropertyChanged("ConnectionStatus");
                }
            }
        }

        private string _connectionStatus;

        #endregion

        #region IsConnected
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    // A drop in connection does not overwrite ManuallyDisconnected, which
                    // Disconnect sets. A user-initiated disconnect therefore stays distinguishable
                    // from a lost link.
                    if (value)
                    {
                        ConnectionState = ConnectionState.Connected;
                    }
                    else if(ConnectionState != ConnectionState.ManuallyDisconnected)
                    {
                        ConnectionState = ConnectionState.Disconnected;
                    }
                    //Just to update UI bindings
                    OnPropertyChanged("IsConnected");
                    OnPropertyChanged("TileBrush");

                    OnPropertyChanged("BubbleBrush");
                    OnPropertyChanged("AccentBrush");
                    OnPropertyChanged("UseBubbleText");
                    OnPropertyChanged("ConfigureBubbleText");
                    OnPropertyChanged("UseBubbleSubText");
                    OnPropertyChanged("FindBubbleText");
                    OnPropertyChanged("FindBubbleSubText");
                    // These three getters read IsConnected, so they must be re-announced here.
                    // RenameOptionVisibility does not depend on IsConnected and is not listed.
                    OnPropertyChanged("ConnectOptionVisibility");
                    OnPropertyChanged("DisconnectOptionVisibility");
                    OnPropertyChanged("RemoveOptionVisibility");
                }
            }
        }

        private bool _isConnected;
        #endregion

        #region ConnectionState

        public ConnectionState ConnectionState
        {
            get { return _connectionState; }
            set
            {
                _connectionState = value;
                OnPropertyChanged("ConnectionState");
            }
        }

        private ConnectionState _connectionState;
        #endregion

        #region IsPinned

        public bool IsPinned
        {
            get
            {
                // Nothing is cached. Each read and each write looks up the per-address settings
                // object, so the value always reflects the settings store.
                var deviceSetting = SettingsFactory.ForDevice(BluetoothAddress);
                return deviceSetting.IsPinned;
            }
            set
            {
                var deviceSetting = SettingsFactory.ForDevice(BluetoothAddress);
                deviceSetting.IsPinned = value;
                OnPropertyChanged("IsPinned");
            }
        }

        #endregion

        #region ConnectOptionVisibility

        public Windows.UI.Xaml.Visibility ConnectOptionVisibility
        {
            get
            {
                // The five listed accessories never show Connect. For all others, Connect appears
                // only while disconnected.
                if (AccessoryId == AccessoryId.WiredAudio || AccessoryId == AccessoryId.WiredAudioWithMic || AccessoryId == AccessoryId.Lulu || AccessoryId == AccessoryId.Pisa || AccessoryId == AccessoryId.Munchkin)
                {
                    return Windows.UI.Xaml.Visibility.Collapsed;
                }
                return IsConnected ? Windows.UI.Xaml.Visibility.Collapsed : Windows.UI.Xaml.Visibility.Visible;
            }
        }
        
        #endregion

        #region DisconnectOptionVisibility

        public Windows.UI.Xaml.Visibility DisconnectOptionVisibility
        {
            get
            {
               
                if (AccessoryId == AccessoryId.WiredAudio || AccessoryId == AccessoryId.WiredAudioWithMic || AccessoryId == AccessoryId.Lulu || AccessoryId == AccessoryId.Pisa || AccessoryId == AccessoryId.Munchkin)
                {
                    return Windows.UI.Xaml.Visibility.Collapsed;
                }
                // The inverse of ConnectOptionVisibility for non-excluded accessories: shown only
                // while connected.
                return IsConnected ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
            }
        }

        #endregion

        #region RenameOptionVisibility

        public Windows.UI.Xaml.Visibility RenameOptionVisibility
        {
            get
            {
                // Only three accessories hide Rename. Lulu and Pisa, which hide Connect and
                // Disconnect, still show it.
                if (AccessoryId == AccessoryId.WiredAudio || AccessoryId == AccessoryId.WiredAudioWithMic || AccessoryId == AccessoryId.Munchkin)
                {
                    return Windows.UI.Xaml.Visibility.Collapsed;
                }
                return Windows.UI.Xaml.Visibility.Visible;
            }
        }

        #endregion

        #region RemoveOptionVisibility

        public Windows.UI.Xaml.Visibility RemoveOptionVisibility
        {
            get
            {
                if (AccessoryId == AccessoryId.WiredAudio || AccessoryId == AccessoryId.WiredAudioWithMic || AccessoryId == AccessoryId.Munchkin)
                {
                    // For these three accessories, Remove is offered only while disconnected.
                    // Every other accessory always shows it.
                    return IsConnected ? Windows.UI.Xaml.Visibility.Collapsed : Windows.UI.Xaml.Visibility.Visible;
                }
                return Windows.UI.Xaml.Visibility.Visible;
            }
        }

        #endregion

        #region DeviceClass

        public ClassOfDevice DeviceClass { get; set; }

        #endregion

        #region AccessoryId

        public AccessoryId AccessoryId
        {
            get
            {
                // Recomputed from Name on each read. The visibility getters compare it up to five
                // times, so each check runs the converter again.
                return (AccessoryId)_accessoryNameToIdConverter.Convert(Name, typeof(AccessoryId), null, "ignore");
            }
        }
        #endregion

        #region IsBusy

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private bool _isBusy;

        #endregion

        #region UnpairAction

        public BluetoothLeUnpairAction UnpairAction
        {
            get;
            set;
        }

        #endregion

        #region PairingComplete/Unpair
        public delegate void PairingCompletedEventHandler(object sender, PairingCompletedEventArgs e);

        public event PairingCompletedEventHandler InAppPairingCompleted;

        public delegate void UnpairCompleteEventHandler(object sender, UnpairCompletedEventArgs e);

        public event UnpairCompleteEventHandler UnpairCompleted;
       

        /// <summary>
        /// Called back by the connection manager because Pair registers this instance as the
        /// callback. The HResult is logged in hex, e.g. -1 is written as "FFFFFFFF".
        /// </summary>
        public void OutgoingPairingCompleted(ulong btAddress, int hResult)
        {
            Tracer.Trace("Bluetooth pairing completed. Address: " + btAddress + " HResult: " + hResult);
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.InAppPairingHResult,
                new { HResult = hResult.ToString("X") });
            Execute.OnUiThread(() =>
            {
                // The subscriber check runs inside the UI-thread delegate, so handlers attached or
                // removed before it runs are taken into account.
                if (InAppPairingCompleted != null)
                {
                    InAppPairingCompleted(this, new PairingCompletedEventArgs(btAddress, hResult, Name));
                }
            });
        }
        #endregion

        #region IBtPairingRequestCallback
        /// <summary>
        /// Empty implementations of the pairing callback, so numeric comparison, PIN and passkey
        /// prompts from the manager get no response from this class.
        /// </summary>
        public void CompareNumber(ulong btAddr, int iNumber)
        {
            //dud
        }

        public void GetPin(ulong btAddr)
        {
            //dud
        }

        public void ShowPasskey(ulong btAddr, int cbPasskey, byte[] pbPasskey)
        {
            //dud
        }
        #endregion
        #endregion

        #region IComparable
        public int CompareTo(object obj)
        {
            BaseDevice baseDevice = obj as BaseDevice;

            // Anything that is not a BaseDevice, including null, sorts as smaller than this
            // instance.
            if (baseDevice == null)
                return 1;

            // Sorts stronger signals first. With this at -50 and the other at -70, the result is
            // -70 - (-50) = -20, so this instance comes first.
            return baseDevice._rssi - this._rssi;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Unpairs a paired device
        /// </summary>
        public virtual void Unpair()
        {
            try
            {
                Tracer.Trace("Unpairing device.");
                var bluetoothConnectionManager =
                    (IBtRadioController)Helper.BtConnectionManager;
                bluetoothConnectionManager.UnpairDevice(
                    BluetoothAddress);
            }
            catch (Exception e)
            {
                Tracer.Trace("Failed to unpair device. Exception: " + e, TRACE_ZONE.EXCEPTION);
                // NOTE: The unpair/disconnect API may throw spurious errors on some platforms.
                // We don't let those bubble up to the caller since the whole point is to reset the
                // connection.
                if (UnpairCompleted != null)
                {
                    UnpairCompleted(this, new UnpairCompletedEventArgs(BluetoothAddress, false));
                }
            }
            finally
            {
                // The finally block runs whether or not UnpairDevice threw. The state is reset to
                // Disconnected and the disconnecting mark is removed in every case.
                ConnectionState = ConnectionState.Disconnected;
                SetDisconnecting(BluetoothAddress, false);
                if (UnpairCompleted != null)
                {
                    UnpairCompleted(this, new UnpairCompletedEventArgs(BluetoothAddress, true));
                }
            }
        }

        /// <summary>
        /// Sends a request to pair a Bluetooth device with the phone.
        /// </summary>
        public virtual void Pair()
        {
            try
            {
                Tracer.Trace("Pairing device.");
                var bluetoothConnectionManager =
                    (IBtRadioController)(Helper.BtConnectionManager);

                IBtPairingRequest pairingRequest;
                // Passing this registers the instance as the callback, which is how
                // OutgoingPairingCompleted and the prompt methods get invoked.
                bluetoothConnectionManager.CreatePairingRequest(BluetoothAddress, this, out pairingRequest);
                pairingRequest.StartPairing(AuthenticationRequirements.MITMProtectionRequiredBonding,
                    IntPtr.Zero);
            }
            catch (Exception e)
            {
                // A failure is only traced. InAppPairingCompleted is not raised from here, so
                // subscribers hear nothing when the request cannot be created.
                Tracer.Trace("Failed to create Bluetooth pairing request. Exception: " + e);
            }
        }

        /// <summary>
        /// Virtual hooks that only trace. Subclasses override them to act on pairing or connection.
        /// </summary>
        public virtual void OnPairingOccured()
        {
            
            Tracer.Trace(">>>No default action defined<<<");            
        }

        public virtual void OnConnectOccured()
        {
            Tracer.Trace(">>>No default action defined<<<");
        }

        /// <summary>
        /// Called by the client app when the user selects to disconnect paired device to the phone.
        /// </summary>
        public virtual void Disconnect()
        {
            Tracer.Trace(">>>");
            // Set before the disconnect request is sent, so IsDisconnecting already reports true
            // while the request is in flight.
            SetDisconnecting(BluetoothAddress, true);
            var bluetoothConnectionManager =
                (IBtRadioController)(Helper.BtConnectionManager);
            bluetoothConnectionManager.DisconnectDevice(BluetoothAddress);
            // Set after the request, and kept by the IsConnected setter when the link drops. This
            // marks the disconnect as user-initiated.
            ConnectionState = ConnectionState.ManuallyDisconnected;
            FirstTimeUse.ForgetConnection(BluetoothAddress);

            // The mark is cleared on a thread-pool task two seconds later, without waiting for
            // confirmation that the device actually disconnected.
            Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    SetDisconnecting(BluetoothAddress, false);
                }
                );
        }

        public virtual void Connect()
        {
            Tracer.Trace(">>>");
            var bluetoothConnectionManager = (IBtRadioController)(Helper.BtConnectionManager);
            bluetoothConnectionManager.ConnectDevice(BluetoothAddress);
            // do not set connection state... we don't know that it works yet.
            Tracer.Trace("<<<");
        }

        public static bool IsDisconnecting(UInt64 bluetoothAddress)
        {
            lock (Disconnecting)
            {
                // Scans the set linearly. The result is the same as a membership test.
                return Disconnecting.Any(i => i == bluetoothAddress);
            }
        }

        public static void SetDisconnecting(UInt64 bluetoothAddress, bool value)
        {
            lock (Disconnecting)
            {
                if (value)
                {
                    // Adding an address that is already present and removing one that is absent
                    // both leave the set unchanged, so repeated calls are harmless.
                    Disconnecting.Add(bluetoothAddress);
                }
                else
                {
                    Disconnecting.Remove(bluetoothAddress);
                }
            }
        }
        #endregion
    }
}
