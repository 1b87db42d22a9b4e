/*
 * Turns device-state text into Device objects. Scan lists a folder's files through CFileAccess,
 * reads each one and hands its content to Parse. Parse uses DeviceStateEventParser to get
 * key/value fields, then picks a Device subclass from the eventname field and, for Bluetooth
 * events, from the name field. After parsing, if Bluetooth is off, every scanned device except
 * those with AccessoryId Munchkin, WiredAudio or WiredAudioWithMic is marked Paired and not
 * connected. Parse can also be called on its own with a single payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Converters;
using Common.Models;
using Common.TreasureTag;
using Common.WirelessCharger;

namespace Common.Utils
{
    using DeviceHub.ServiceWrapper;

    public class DeviceParser
    {
        /// <summary>
        /// Event names Parse accepts. The lookup is an exact, case-sensitive match, so only
        /// lowercase names get past it, even though the value is lowercased afterwards.
        /// </summary>
        private static readonly string[] _supportedEvents = 
        {
            "btdeviceevent", "btradioevent", "batteryevent", "usbdockevent", "updateprogressevent",
            "wiredheadset", "wiredheadsetwithmic", "nfc"
        };
        /// <summary>
        /// Returns null rather than a partial list when anything inside the try throws, including
        /// Parse throwing for a file with no eventname. Files that fail to read, or that parse to
        /// null, are skipped.
        /// </summary>
        public static IList<Device> Scan(string deviceFolder, RPCInterface rpc = null)
        {
            Tracer.Trace(">>>", TRACE_ZONE.ALL);
            var list = new List<Device>();

            try
            {
                var result = CFileAccess.EnumFilesInFolder(deviceFolder);

                // The folder listing comes back as one semicolon-separated string. Each entry is
                // appended to deviceFolder as is, so deviceFolder must already end with its path
                // separator.
                var listOfFiles = result.Content.Split(';');

                if (listOfFiles.Count() > 0 && listOfFiles[0] != ";")
                {
                    foreach (var file in listOfFiles)
                    {
                        var fileResult = CFileAccess.ReadFile(deviceFolder + file);

                        if (fileResult.Success)
                        {
                            // parse read data and create new device
                            var device = Parse(fileResult.Content, rpc);

                            if (device != null)
                                list.Add(device); 
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace("Failed to read device file data. Exception: " + ex, TRACE_ZONE.ALL);
                return null; 
            }
            
            // Runs after parsing, so the connection states read from files are overridden whenever
            // the radio is off.
            if (!Helper.IsBluetoothOn)
            {
                Tracer.Trace("Bluetooth is off, setting all Bluetooth accessories as disconnected.", TRACE_ZONE.ALL);
                var nonBluetoothAccessories = new List<AccessoryId> {AccessoryId.Munchkin, AccessoryId.WiredAudio, AccessoryId.WiredAudioWithMic};

                bool predicate(Device x) => !nonBluetoothAccessories.Contains(x.AccessoryId);

                foreach (var device in list.Where(predicate))
                {
                    device.DeviceState = BtConnectionManager.BluetoothDeviceState.Paired;
                    device.IsConnected = false;
                }
            }

            Tracer.Trace("<<<", TRACE_ZONE.ALL);
             return list;
        }

        /// <summary>
        /// Returns null for empty or unparseable payloads, unsupported events and Bluetooth devices
        /// reported as BDS_NOT_VISIBLE. Throws ArgumentException when fields exist but eventname is
        /// missing.
        /// </summary>
        public static Device Parse(string deviceInfo, RPCInterface rpc = null)
        {
            var @event = DeviceStateEventParser.Parse(deviceInfo);

            if (@event == null || !@event.Any())
            {
                return null;
            }

            if (!@event.ContainsKey("eventname"))
            {
                throw new ArgumentException("eventname is missing!");
            }

            if (!_supportedEvents.Contains(@event["eventname"]))
            {
                Tracer.Trace("unknown event: " + @event["eventname"], TRACE_ZONE.ALL);
                return null;
            }

            var eventName = @event["eventname"].ToLowerInvariant();

            switch (eventName)
            {
                // A dock without its own btaddress gets ulong.MaxValue - 2, beside the wired
                // headsets' MaxValue - 1 and MaxValue, so the three synthesized addresses differ.
                case "usbdockevent":
                    if (!@event.ContainsKey("btaddress"))
                        @event.Add("btaddress", (ulong.MaxValue - 2).ToString());
                    return new UsbDockDevice(@event);
                // Only this case leaves the switch. Everything after the switch handles Bluetooth
                // device events.
                case "btdeviceevent":
                    {
                        if (@event.ContainsKey("state") && @event["state"] == "BDS_NOT_VISIBLE")
                            return null;
                    }

                    break;
                case "wiredheadset":
                    {   
                        // The state is Connected only when the payload has connected equal to "1";
                        // any other value, or no field at all, leaves it Paired.
                        var dState = BtConnectionManager.BluetoothDeviceState.Paired;
                        if (@event.ContainsKey("connected") && (@event["connected"] == "1"))
                            dState = BtConnectionManager.BluetoothDeviceState.Connected;

                        // Add throws if the payload already had a btaddress field, and inside Scan
                        // that makes the whole scan return null.
                        @event.Add("btaddress", (ulong.MaxValue - 1).ToString());

                        return new Device(@event) { DeviceState = dState, DisplayName = AppDefinitions.WiredAudioName, Name = "wiredheadset" };
                    }
                case "wiredheadsetwithmic":
                    {
                        var dState = BtConnectionManager.BluetoothDeviceState.Paired;
                        if (@event.ContainsKey("connected") && (@event["connected"] == "1"))
                            dState = BtConnectionManager.BluetoothDeviceState.Connected;

                        @event.Add("btaddress", ulong.MaxValue.ToString());

                        return new Models.Device(@event) { DeviceState = dState, DisplayName = AppDefinitions.WiredAudioWithMicName, Name = "wiredheadsetwithmic" };
                    }
                case "nfc":
                    return new NfcDevice(@event);
                default:
                    return null;
            }
           

            if (@event.ContainsKey("state"))
            {
                if (@event["state"] == "BDS_NOT_VISIBLE")
                    return null;
            }

            Models.Device device = null;

            // The name is mapped to an AccessoryId. Models not listed below, and events without a
            // name, fall through to a plain Device.
            if (@event.TryGetValue("name", out var name))
            {
                var converter = new AccessoryNameToIdConverter();
                var accessoryId = (AccessoryId)converter.Convert(name, null, null, "ignore");

                switch (accessoryId)
                {
                    case AccessoryId.Md12:
                    case AccessoryId.Bh121:
                    case AccessoryId.Bh907:
                    case AccessoryId.Bh940:
					case AccessoryId.Bh222:
                    case AccessoryId.JblPlayUp:
                    case AccessoryId.JblPowerUp:
                        // Only these models get a BluetoothDevice, which is the one type here that
                        // receives the rpc interface.
                        device = new Models.BluetoothDevice(@event, rpc);
                        break;
                    case AccessoryId.TreasureTag:
                    case AccessoryId.TreasureTagMini:
                    case AccessoryId.Valora:
                        device = new TreasureTagDevice(@event);
                        break;
                    case AccessoryId.WirelessCharger:
                        device = new WirelessChargerDevice(@event);
                        break;

                    default:
                        break;
                }
            }

            if (device == null)
                device = new Device(@event);

            return device;
        }

        
    }
}
