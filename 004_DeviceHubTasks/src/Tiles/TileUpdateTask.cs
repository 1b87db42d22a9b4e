/*
 * Refreshes the app's Start tiles when an OEM trigger reports a device event, reading the event
 * from a string dictionary of trigger details. Run picks one branch by the "eventname" value:
 * Bluetooth or wired-headset events, USB dock events, or a Bluetooth radio event whose "btradio"
 * value is not "DH_BRS_ENABLED". Each branch refreshes the application tile and, where a matching
 * secondary tile exists, asks TileManager to update the device tile with this object as the
 * callback. Run then blocks on a shared ManualResetEvent that TileUpdateCompleted sets.
 */
using System;
using System.Linq;
using Common;
using Common.Converters;
using Common.Models;
using Common.Utils;
using Windows.ApplicationModel.Background;
using Windows.UI.StartScreen;
using System.Threading;

namespace DeviceHub.Tasks.Tiles
{
    /// <summary>
    /// Implements ITileUpdateCallback so that TileManager can report back to this same instance,
    /// whose event Run waits on.
    /// </summary>
    public sealed class TileUpdateTask : IBackgroundTask, ITileUpdateCallback
    {
        // An event that we'll wait on until the tile update is complete.
        // All background tasks should do this so that the system knows when it's
        // safe to freely tear down the background task's resource allocations.
        ManualResetEvent _tileUpdateCompletionEvent = new ManualResetEvent(false);

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            Tracer.Trace("updating tiles...");
            var trigger = Common.Utils.OemTrigger.ForTask(taskInstance, typeof(TileUpdateTask));
            var details = trigger.TriggerDetails;
            // True for either wired-headset event; these carry no "btaddress", so the checks below
            // let them through without one.
            var wiredHeadSetEvent = details.ContainsKey("eventname") && (details["eventname"] == "wiredheadset" || details["eventname"] == "wiredheadsetwithmic");
            // Because && binds tighter than ||, a wired-headset event enters this branch without
            // the Count and "btdeviceevent" tests.
            if (details.Count > 0 && details.ContainsKey("eventname") && details["eventname"] == "btdeviceevent" || wiredHeadSetEvent) 
            {
                TileManager.UpdateApplicationTile();
                Tracer.Trace(details["eventname"]);
                if (details.ContainsKey("btaddress") || wiredHeadSetEvent)
                {
                    ulong btAddress = 0;
                    string name = string.Empty;
                    if (details["eventname"] == "wiredheadset")
                    {
                        // A wired headset has no Bluetooth address, so a fixed value,
                        // ulong.MaxValue - 1, keys its secondary tile and settings; the mic
                        // variant uses ulong.MaxValue.
                        btAddress = 18446744073709551614ul;
                        name = "wiredheadset";
                    }
                    else if (details["eventname"] == "wiredheadsetwithmic")
                    {
                        btAddress = ulong.MaxValue;
                        name = "wiredheadsetwithmic";
                    }
                    else
                    {
                        // Converts the "btaddress" text to a ulong; its decimal ToString() is the
                        // tile id looked up below.
                        btAddress = details["btaddress"].ToUlongFromBtAddress();
                        name = details["name"];
                    }
                    // Only existing tiles are updated; a Bluetooth event also needs a "state" key,
                    // while wired-headset events pass without one.
                    if (SecondaryTile.Exists(btAddress.ToString()) && (details.ContainsKey("state") || wiredHeadSetEvent))
                    {
                        var settings = SettingsFactory.ForDevice(btAddress);
                        var converter = new AccessoryNameToIdConverter();
                        var accessoryId = converter.Convert(name, typeof(AccessoryId), null, null);
                        // Starts as true, so a value matching neither test below leaves the tile
                        // shown as connected; for example "state"="BDS_PAIRED" gives false and
                        // "connected"="1" gives true.
                        var connected = true;
                        if (details.Keys.Contains("state") && details["state"] == "BDS_CONNECTED" ||
                            (details.Keys.Contains("connected") && details["connected"] == "1"))
                        {
                            connected = true;
                        }
                        else if (details.Keys.Contains("state") && details["state"] == "BDS_PAIRED" ||
                                 (details.Keys.Contains("connected") && details["connected"] == "0"))
                        {
                            connected = false;
                        }
                        // This branch alone passes TileCreateMode.DoNotCreate; completion arrives
                        // through TileUpdateCompleted on this object.
                        TileManager.CreateOrUpdateDeviceTile(btAddress,(int)accessoryId, connected, this, TileCreateMode.DoNotCreate);
                        // Blocks this background thread until the callback sets the event.
                        _tileUpdateCompletionEvent.WaitOne();
                    }
                }
            }
            else if (details.Count > 0 && details.ContainsKey("eventname") && details["eventname"] == "usbdockevent")
            {
                TileManager.UpdateApplicationTile();
                // The dock uses another fixed key, ulong.MaxValue - 2, as tile id and settings
                // key; both "connected" and "name" must be present.
                if (SecondaryTile.Exists(18446744073709551613ul.ToString()) && details.ContainsKey("connected") &&
                    details.ContainsKey("name"))
                {
                    var settings = SettingsFactory.ForDevice(18446744073709551613ul);
                    var converter = new AccessoryNameToIdConverter();
                    var accessoryId = converter.Convert(details["name"], typeof(AccessoryId), null, null);
                    
                    // Any "connected" value other than "1" leaves the dock shown as disconnected.
                    var connected = false;
                    if (details["connected"] == "1")
                    {
                        connected = true;
                    }
                    else if (details["connected"] == "0")
                    {
                        connected = false;
                    }
                    TileManager.CreateOrUpdateDeviceTile(18446744073709551613ul,(int)accessoryId, connected, this);
                    _tileUpdateCompletionEvent.WaitOne();
                }
            }
            else if (details.Count > 0 && details.ContainsKey("eventname") &&
                     (details["eventname"] == "btradioevent") &&
                     details.ContainsKey("btradio") && details["btradio"] != "DH_BRS_ENABLED")
            {
                Tracer.Trace("BT master switch is off");
                TileManager.UpdateApplicationTile();
                // Every paired device with a secondary tile, matched by its decimal Bluetooth
                // address, is marked disconnected.
                var devicesOfInterest = Helper.PairedDevices.Where(i => SecondaryTile.Exists(i.BluetoothAddress.ToString())).ToArray();
                Tracer.Trace("secondarytiles to be updated: " + devicesOfInterest.Length);
                if (devicesOfInterest.Any())
                {
                    foreach (var device in devicesOfInterest)
                    {
                        Tracer.Trace("updating.. ");
                        TileManager.CreateOrUpdateDeviceTile(device.BluetoothAddress, (int)device.AccessoryId, false, this);
                        Tracer.Trace("done.. ");
                    }

                    Tracer.Trace("signaling event.. ");
                    // A single wait follows the loop rather than one per device.
                    _tileUpdateCompletionEvent.WaitOne();
                    Tracer.Trace("... signaling event DONE ");
                }
            }
            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Setting the event releases whichever WaitOne in Run is blocking; the event is never
        /// reset, so any later WaitOne on this instance returns at once.
        /// </summary>
        public void TileUpdateCompleted()
        {
            Tracer.Trace("Tile update completed 1/2");
            // Signal our event
            _tileUpdateCompletionEvent.Set();
            Tracer.Trace("Tile update completed 2/2");
        }
    }
}
