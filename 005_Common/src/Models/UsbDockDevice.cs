/*
 * Models a USB dock as a Device built from the string property map that the service sends. The
 * constructor parses the error code, connection flag, serial number, MCU firmware version and
 * update status whenever their keys are present. The connection state drives the accent brush and
 * both bubble texts. UpdateProperties copies the dock fields from a freshly built instance, so an
 * existing object can be refreshed in place and its bindings notified.
 */
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace Common.Models
{
  /// <summary>
  /// Class for USB Dock device specific properties and resources.
  /// </summary>
  public class UsbDockDevice : Device
  {
    public UsbDockDevice(IDictionary<string, string> properties)
      : base(properties)
    {
      // Every key is optional, and a missing one leaves its field at the default. int.Parse throws
      // FormatException on non-numeric text, which makes construction fail.
      if (properties.ContainsKey(RPCDefinitions.DH_USB_ERROR))
      {
        Error = int.Parse(properties[RPCDefinitions.DH_USB_ERROR]);
      }
      if (properties.ContainsKey(RPCDefinitions.DH_ACC_CONNECTED))
      {
        // Only a value that parses to 1 counts as connected; 0, 2 or any other number means
        // disconnected.
        var connected = int.Parse(properties[RPCDefinitions.DH_ACC_CONNECTED]) == 1;
        // DeviceState mirrors the connection: connected maps to Paired, disconnected to Unpaired.
        // It is set first, because its setter clears IsConnected for any state but Connected.
        DeviceState = connected ? BtConnectionManager.BluetoothDeviceState.Paired : BtConnectionManager.BluetoothDeviceState.Unpaired;
        IsConnected = connected;
      }
      if (properties.ContainsKey(RPCDefinitions.DH_USB_SERIAL_NUMBER))
      {
        UsbSerialNumber = properties[RPCDefinitions.DH_USB_SERIAL_NUMBER];
      }
      if (properties.ContainsKey(RPCDefinitions.DH_MCU_FIRMWARE_VERSION))
      {
        McuVersionNumber = properties[RPCDefinitions.DH_MCU_FIRMWARE_VERSION];
      }
      if (properties.ContainsKey(RPCDefinitions.DH_UPDATE_STATUS))
      {
        UpdateStatus = properties[RPCDefinitions.DH_UPDATE_STATUS];
      }
    }

    public override Brush AccentBrush
    {
      get
      {
        // A connected dock uses the system accent color from the application resources, and a
        // disconnected one uses translucent white. A new brush is created on every read.
        var accent = IsConnected ? (Windows.UI.Color)Windows.UI.Xaml.Application.Current.Resources["SystemColorControlAccentColor"]
          : Common.Utils.Helper.HexToColor("#99FFFFFF");
        return new SolidColorBrush(accent);
      }
    }

    public override string UseBubbleText
    {
      get
      {
        if (!IsConnected)
        {
          return Utils.LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedPlugInText");
        }
        else
        {
          return Utils.LocalizationManager.GetString("NLNokiaDeviceHubUseOwnAppText");
        }
      }
    }

    public override string ConfigureBubbleText
    {
      get
      {
        if (!IsConnected)
        {
          return Utils.LocalizationManager.GetString("NLNokiaDeviceHubDisconnectedPlugInText");
        }
        else
        {
          // The localized format string receives the device name as {0} and a fixed feature name
          // as {1}.
          return string.Format(Utils.LocalizationManager.GetString("NLNokiaDeviceHubCustomiseOwnAppText"), Name, "Continuum");
        }
      }
    }

    public int Error
    {
      get { return _error; }
      set
      {
        _error = value;
        OnPropertyChanged("Error");
      }
    }

    public string UsbSerialNumber
    {
      get { return _usbSerialNumber; }
      set
      {
        _usbSerialNumber = value;
        OnPropertyChanged("UsbSerialNumber");
      }
    }

    public string McuVersionNumber
    {
      get { return _mcuVersionNumber; }
      set
      {
        _mcuVersionNumber = value;
        OnPropertyChanged("McuVersionNumber");
      }
    }

    public string UpdateStatus
    {
      get { return _updateStatus; }
      set
      {
        _updateStatus = value;
        OnPropertyChanged("UpdateStatus");
      }
    }

    private int _error;
    private string _usbSerialNumber;
    private string _mcuVersionNumber;
    private string _updateStatus;

    /// <summary>
    /// Update USB Dock properties.
    /// </summary>
    /// <param name="other">USB Dock properties from service.</param>
    public override void UpdateProperties(Device other)
    {
      Utils.Tracer.Trace(">>>");

      // The base class copies the common fields first. The dock fields are copied only when other
      // is also a UsbDockDevice; otherwise only the base fields change.
      base.UpdateProperties(other);
      if (other is UsbDockDevice)
      {
        // The before and after trace lines record serial number, MCU version and error, so each
        // refresh can be followed in the trace.
        string tracestr = string.Format("was: {0}, {1}, {2}", UsbSerialNumber, McuVersionNumber, Error);
        Utils.Tracer.Trace(tracestr);

        UsbDockDevice source = other as UsbDockDevice;
        UsbSerialNumber = source.UsbSerialNumber;
        McuVersionNumber = source.McuVersionNumber;
        UpdateStatus = source.UpdateStatus;
        IsConnected = source.IsConnected;
        Error = source.Error;
        McuVersionNumber = source.McuVersionNumber;
        BluetoothAddress = source.BluetoothAddress;
        tracestr = string.Format("now: {0}, {1}, {2}", UsbSerialNumber, McuVersionNumber, Error);
        Utils.Tracer.Trace(tracestr);

        // The raw property map is taken over last, after all typed fields have been copied from
        // the source.
        Properties = other.Properties;
      }
      Utils.Tracer.Trace("<<<");
    }

  }
}
