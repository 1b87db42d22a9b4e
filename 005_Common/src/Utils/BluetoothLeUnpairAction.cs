/*
 * Unpairs a Bluetooth LE device by connecting to it and writing a reset value to a given GATT
 * characteristic. Execute connects and either sends the reset at once or waits on connection
 * events, while a 10 second timer reports a key mismatch if nothing reconnected.
 * OnConnectionPropertyChanged forces one reconnect after a disconnect, then triggers the reset.
 * SendFirmwareReset runs at most once per Execute, detaches the handler and stops the timer, then
 * calls UnpairCompletedAction even after a mismatch report.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Common.Gatt;
using Common.TreasureTag;


namespace Common.Utils
{
  public class BluetoothLeUnpairAction
  {
    readonly ulong _bluetoothAddress;
    readonly Guid _characteristicGuid;
    readonly Guid _serviceGuid;
    int _connectRetryCount;
    Connection _connection;
    bool _forceConnectDone;
    bool _waitForService;
    bool _resetSent;
    Windows.UI.Xaml.DispatcherTimer _forceUnpairTimer;

    public BluetoothLeUnpairAction(Guid serviceGuid, Guid chararacteristicGuid, UInt64 bluetoothAddress)
    {
      _serviceGuid = serviceGuid;
      _characteristicGuid = chararacteristicGuid;
      _bluetoothAddress = bluetoothAddress;

      _forceUnpairTimer = new Windows.UI.Xaml.DispatcherTimer();
      _forceUnpairTimer.Tick += ForceUnpairTimer_Tick;
      _forceUnpairTimer.Interval = TimeSpan.FromSeconds(10);
    }

    void ForceUnpairTimer_Tick(object sender, object e)
    {
      _forceUnpairTimer.Stop();

      // Connect attempt was failed
      if (_connectRetryCount == 0 && !_connection.IsConnected)
      {
        if (PairingKeyMismatchAction != null) PairingKeyMismatchAction();
      }
    }

    public Action UnpairCompletedAction { get; set; }
    public Action PairingKeyMismatchAction { get; set; }

    public async Task Execute()
    {
      // Reset retry counter
      _connectRetryCount = 0;
      _resetSent = false;

      // Send firmware reset command
      _connection = Connection.ForAddress(_bluetoothAddress);
      // The handler is attached before Connect, so connection changes raised during the connect
      // reach it.
      _connection.PropertyChanged += OnConnectionPropertyChanged;

      var success = await _connection.Connect();
      if (!success)
      {
        // A failed connect reports completion here and stops, so no timer is started.
        if (UnpairCompletedAction != null) UnpairCompletedAction();
        return;
      }

      if (_connection.IsConnected)
      {
        // Already connected - send reset immediately
        await SendFirmwareReset();
      }
      else
      {
        _forceUnpairTimer.Start();
      }

    }

    async void OnConnectionPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != "IsConnected") return;

      // Only the first disconnect forces a reconnect; once _forceConnectDone is set, any later
      // IsConnected change, connect or disconnect, goes on to the reset.
      if (!_connection.IsConnected && !_forceConnectDone)
      {
        // This is a bug hack fix for Nokia Lumia 520 (RM-914). In debug mode the firmware 
        // doesn't emulates disconnection when Valora Platform Service is closed.

        if (++_connectRetryCount > 3)
        {
          if (PairingKeyMismatchAction != null) PairingKeyMismatchAction();
          return;
        }

        Common.Utils.Tracer.Trace("manually disconnected - connecting in order to unpair");
        _waitForService = true;

        BtConnectionManager.IBtRadioController controller = Helper.BtConnectionManager;
        controller.ConnectDevice(_connection.Device.BluetoothAddress);

        // This Connect isn't awaited, so the handler returns and the reset waits for the next
        // IsConnected change.
        _connection.Connect();
        _forceConnectDone = true;
        return;
      }
      await SendFirmwareReset();
    }

    private async Task SendFirmwareReset()
    {
      // The flag keeps the event handler and Execute from both writing the reset.
      if (_resetSent) return;
      _resetSent = true;
      _forceUnpairTimer.Stop();
      _connection.PropertyChanged -= OnConnectionPropertyChanged;

      var status = Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Unreachable;

      // The settings characteristic takes a bool true and any other one an int 1, both written
      // without response.
      if (_characteristicGuid == ExtendedGattCharacteristicUuids.ValoraSettings)
      {
        var characteristic = new Characteristic<bool>(_connection.Device, _serviceGuid, _characteristicGuid);
        status = await characteristic.Write(true, Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteOption.WriteWithoutResponse);
      }
      else
      {

        var characteristic = new Characteristic<int>(_connection.Device, _serviceGuid, _characteristicGuid);
        status = await characteristic.Write(1, Windows.Devices.Bluetooth.GenericAttributeProfile.GattWriteOption.WriteWithoutResponse);

      }
      // The 2.5 second pause comes before either callback runs.
      await Task.Delay(2500);

      // Unreachable is reported as a key mismatch; any other status is only traced, and completion
      // is signalled in every case.
      if (status == Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Unreachable)
      {
        if (PairingKeyMismatchAction != null) PairingKeyMismatchAction();
      }
      else
      {
        Tracer.Trace(status == Windows.Devices.Bluetooth.GenericAttributeProfile.GattCommunicationStatus.Success ? "Bluetooth LE device - firmware reset completed" : "Bluetooth LE device - firmware reset failed");
      }

      var completedAction = UnpairCompletedAction;
      if (completedAction != null) completedAction();
    }
  }
}
