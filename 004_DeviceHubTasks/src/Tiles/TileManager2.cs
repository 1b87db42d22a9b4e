using System;
using System.Linq;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Windows.UI.StartScreen;
using Common;
using Common.Converters;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.Tasks.Tiles
{
    /// <summary>
    /// Container class for all types of tiles.
    /// </summary>
    public sealed class TileManager
    {
        /// <summary>
        /// The default disconnected tile background color hex value.
        /// </summary>
        private const string _disconnectedTileBackgroundColor = "1F1F1F";

        /// <summary>
        /// The name field of the legacy registry entry stored in the LocalState of the deviceAgent.
        /// </summary>
        private const string _legacyDeviceNameKey = "DeviceName";

        /// <summary>
        /// The isConnected field of the legacy registry entry stored in the LocalState of the deviceAgent.
        /// </summary>
        private const string _legacyDeviceIsConnectedKey = "IsConnected";

        /// <summary>
        /// The method for creating and updating secondary tiles of accessories.
        /// If the method should be used to create a new tile or only update an existing tile is determined by the caller.
        /// </summary>
        /// <param name="bluetoothAddress">The Bluetooth address in UInt64.</param>
        /// <param name="accessoryId">The accessoryId int value.</param>
        /// <param name="isConnected">A value whether or not the accessory is connected.</param>
        /// <param name="completionHandler">The callback to notify on the completion.</param>
        /// <param name="createTileOptions">Should tile be created if didn't previously exist, or only be updated.</param>
        /// <param name="tileId">The secondary tile id to be used when calling RequestCreateAsync.</param>
        public static void CreateOrUpdateDeviceTile(UInt64 bluetoothAddress, int accessoryId, bool isConnected, ITileUpdateCallback completionHandler, CreateTileOptions createTileOptions, string tileId = null)
        {
            CreateOrUpdateDeviceTile(bluetoothAddress, accessoryId, isConnected, completionHandler, (TileCreateMode)createTileOptions, tileId);
        }

        internal static void CreateOrUpdateDeviceTile(UInt64 bluetoothAddress, int accessoryId, bool isConnected, ITileUpdateCallback completionHandler, TileCreateMode createTileOptions, string tileId = null)
        {
            // Bail out unless there is a tile to update: DoNotCreate needs a tile keyed by the
            // address, and UpdateLegacyTile needs a non-blank legacy tile id that still exists.
            // Any other mode falls through and may prompt the user to pin a new tile.
            if ((createTileOptions == TileCreateMode.DoNotCreate && !SecondaryTile.Exists(bluetoothAddress.ToString()))
                || (createTileOptions == TileCreateMode.UpdateLegacyTile && ((string.IsNullOrWhiteSpace(tileId) || (!SecondaryTile.Exists(tileId))))))
            {
                return;
            }

            CreateOrUpdateDeviceTile(bluetoothAddress, accessoryId, isConnected, completionHandler, tileId);
        }

        /// <summary>
        /// The method for creating and updating secondary tiles of accessories.
        /// Method will try to create and/or update tiles for all secondary tile scenarios:
        /// protocol activation tiles, new legacy tiles and previously created legacy tiles.
        /// </summary>
        /// <param name="bluetoothAddress">The Bluetooth address in UInt64.</param>
        /// <param name="accessoryId">The accessoryId int value.</param>
        /// <param name="isConnected">A value whether or not the accessory is connected.</param>
        /// <param name="completionHandler">The callback to notify on the completion.</param>
        /// <param name="tileId">The secondary tile id to be used when calling RequestCreateAsync.</param>
        public async static void CreateOrUpdateDeviceTile(UInt64 bluetoothAddress, int accessoryId, bool isConnected, ITileUpdateCallback completionHandler = null, string tileId = null)
        {
            // The raw int is cast without a range check. Values outside AccessoryId reach the
            // default branch and get the common generator.
            var id = (AccessoryId)accessoryId;

            // Generated tile content based on concrete accessory type.
            ITileContentGenerator generator = null;
            switch (id)
            {
                case AccessoryId.TreasureTag:
                case AccessoryId.TreasureTagMini:
                case AccessoryId.Valora:
                    generator = new TreasureTagTileGenerator();
                    break;
                default:
                    generator = new CommonTileContentGenerator();
                    break;
            }

            // The switch always assigns a generator, so this branch and the trace in its else are
            // only a guard.
            if (generator != null)
            {
                var settings = SettingsFactory.ForDevice(bluetoothAddress);
                var content = await generator.GenerateTileContent(bluetoothAddress, id, isConnected, settings.BatteryLevel);
                if (content != null)
                {
                    SecondaryTile secondaryTile;
                    var isUpdate = false;
                    // The address-keyed tile wins over the legacy id. Once an accessory has a
                    // current tile, a leftover legacy tile with the same address is no longer
                    // touched.
                    if (SecondaryTile.Exists(bluetoothAddress.ToString()))
                    {
                        isUpdate = true;
                        secondaryTile = new SecondaryTile(bluetoothAddress.ToString());
                    }
                    else if (tileId != null && SecondaryTile.Exists(tileId))
                    {
                        isUpdate = true;
                        secondaryTile = new SecondaryTile(tileId);
                        secondaryTile.Arguments = bluetoothAddress.ToString();
                    }
                    else
                    {
                        secondaryTile = new SecondaryTile();
                        secondaryTile.TileId = bluetoothAddress.ToString();
                    }

                    // Arguments are rewritten on every path so that each tile, whatever its id,
                    // launches with the decimal address. For example, address 0x001122334455
                    // launches with "73588229205".
                    secondaryTile.Arguments = bluetoothAddress.ToString();
                    secondaryTile.DisplayName = content.TileText;
                    secondaryTile.VisualElements.Square71x71Logo = content.TileImageUri;
                    secondaryTile.VisualElements.Square150x150Logo = content.TileImageUri;
                    secondaryTile.VisualElements.ShowNameOnSquare150x150Logo = true;
                    secondaryTile.VisualElements.ForegroundText = ForegroundText.Light;

                    // Set TileBackgroundColor.
                    if (isConnected)
                    {
                        secondaryTile.VisualElements.BackgroundColor = generator.ConnectedBackgroundColor;
                    }
                    else
                    {
                        secondaryTile.VisualElements.BackgroundColor = Helper.HexToColor(_disconnectedTileBackgroundColor);
                    }

                    // Updating an existing tile needs no user consent, so IsPinned is set once
                    // UpdateAsync completes.
                    if (isUpdate)
                    {
                        await secondaryTile.UpdateAsync();
                        settings.IsPinned = true;
                    }
                    else
                    {
                        // RequestCreateAsync asks the user to confirm pinning. IsPinned is set
                        // only when the user accepts; a refusal leaves the setting unchanged.
                        var result = await secondaryTile.RequestCreateAsync();
                        if (result)
                        {
                            settings.IsPinned = true;
                        }
                    }
                }
                else
                {
                    Tracer.Trace("Unable to get tile content task from generator.");
                }
            }
            else
            {
                Tracer.Trace("Null tile content generator, unable to create or update tile.");
            }

            // The callback fires after the awaited tile work, or right after a logged failure.
            // Because the method is async void, callers learn of completion only through this
            // callback and cannot await it.
            if (completionHandler != null)
            {
                completionHandler.TileUpdateCompleted();
            }
        }

        /// <summary>
        /// The method to remove the tile.
        /// </summary>
        /// <param name="bluetoothAddress">The Bluetooth address in UInt64.</param>
        public async static void RemoveDeviceTile(UInt64 bluetoothAddress)
        {
            var accessorySettings = SettingsFactory.ForDevice(bluetoothAddress);
            if (SecondaryTile.Exists(bluetoothAddress.ToString()))
            {
                var secondaryTile = new SecondaryTile(bluetoothAddress.ToString());
                // RequestDeleteAsync asks the user to confirm. If the user declines, the tile
                // stays and IsPinned stays true.
                var res = await secondaryTile.RequestDeleteAsync();
                if (res)
                {
                    accessorySettings.IsPinned = false;
                    Tracer.Trace("Successfully removed a secondary tile for the accessory. Address: " + bluetoothAddress.ToString());
                }
                else
                {
                    Tracer.Trace("Failed to remove a secondary tile for the accessory. Address: " + bluetoothAddress.ToString());
                }
            }
            else
            {
                // The tile may have been removed elsewhere, so make sure the pinned flag does not stay set.
                accessorySettings.IsPinned = false;
                Tracer.Trace("A secondary tile for accessory does not exist. Address: " + bluetoothAddress.ToString());
            }
        }

        /// <summary>
        /// Method for updating tiles created using device agent in previous version of DeviceHub.
        /// </summary>
        /// <param name="completionHandler">The callback to notify on the completion.</param>
        public async static void UpdateLegacyTiles(ITileUpdateCallback completionHandler)
        {
            Tracer.Trace(">>>");
            var registryRead = new RegistryAccess();

            var devices = registryRead.GetDevices().ToList();

            var nameIdConverter = new AccessoryNameToIdConverter();
            var secondaryTiles = await SecondaryTile.FindAllAsync();

            Tracer.Trace("Secondary tile count: " + secondaryTiles.Count.ToString());

            // Iterate and find tiles to update.
            foreach (var secondaryTile in secondaryTiles)
            {
                ulong bluetoothAddress = TileUtils.ParseBluetoothAddressFromLegacySecondaryTileLaunch(secondaryTile.Arguments);
                // Zero means the arguments did not parse as a legacy launch address. Such tiles,
                // including current ones, are skipped.
                if (bluetoothAddress != 0)
                {
                    // Registry entries are compared as converted addresses, not as strings, so the
                    // text format of a stored address does not affect the match.
                    var match = devices.FirstOrDefault(x => x.ToUlongFromBtAddress() == bluetoothAddress);
                    if (!string.IsNullOrEmpty(match))
                    {
                        Tracer.Trace("Matched tile address with legacy device: " + match);
                        var devInfo = registryRead.GetDeviceProperties(match);

                        // Check if the entry we found has devInfo correctly retrieved.
                        if (devInfo != null)
                        {
                            // Get the name for accessory.
                            string name = string.Empty;
                            if (devInfo.TryGetValue(_legacyDeviceNameKey, out name))
                            {
                                Tracer.Trace("Legacy device info found, name: " + name);
                                var isConnectedString = string.Empty;
                                bool isConnected = false;
                                if (devInfo.TryGetValue(_legacyDeviceIsConnectedKey, out isConnectedString))
                                {
                                    // The legacy flag is stored as an int string. Any non-zero
                                    // value counts as connected; a missing or unparsable value
                                    // counts as disconnected.
                                    var connectedTry = 0;
                                    if (int.TryParse(isConnectedString, out connectedTry))
                                    {
                                        isConnected = connectedTry == 0 ? false : true;
                                    }
                                }

                                // The converter's result is unboxed straight to int, so it must
                                // return an AccessoryId or int for every stored name.
                                object idObject = nameIdConverter.Convert(name, typeof(AccessoryId), null, null);
                                Tracer.Trace("Starting tile update.");
                                // Each legacy tile is updated only, never created, and gets no
                                // callback. CreateOrUpdateDeviceTile is async void, so these
                                // updates may still be running when UpdateLegacyTiles reports
                                // completion below.
                                CreateOrUpdateDeviceTile(bluetoothAddress, (int)idObject, isConnected, null, TileCreateMode.UpdateLegacyTile, secondaryTile.TileId);
                            }
                        }
                    }
                }
            }

            if (completionHandler != null)
            {
                completionHandler.TileUpdateCompleted();
            }
        }

        /// <summary>
        /// Updates application tile based on the connection statuses of devices.
        /// </summary>
        public static void UpdateApplicationTile()
        {
            var tileText = GetApplicationTileString();

            XmlDocument tileXml = null;
            // An empty string means no accessory is connected, or the single connected one could
            // not be found. In that case the tile is reset to a blank template instead of keeping
            // an old count.
            if (string.IsNullOrWhiteSpace(tileText))
            {
                // Generate a completely empty tile / remove all text and images
                tileXml = TileUpdateManager.GetTemplateContent(TileTemplateType.TileSquare150x150Image);
            }
            else
            {
                tileXml = TileUpdateManager.GetTemplateContent(TileTemplateType.TileSquare150x150PeekImageAndText04);
                var tileTextAttributes = tileXml.GetElementsByTagName("text");
                // The peek template is assumed to contain at least one text element and one image
                // element; index 0 of each is filled in.
                tileTextAttributes[0].InnerText = tileText;

                var tileImageAttribute = tileXml.GetElementsByTagName("image");
                ((XmlElement)tileImageAttribute[0]).SetAttribute("src", "ms-appx:///Assets/StoreLogo.png");
            }

            var tileNotification = new TileNotification(tileXml);
            var tileUpdater = TileUpdateManager.CreateTileUpdaterForApplication();
            // Each update replaces the previous application tile notification.
            tileUpdater.Update(tileNotification);
        }

        /// <summary>
        /// Get application tile string based on numberOfConnectedDevices and the displayed string.
        /// If zero devices are connected, default string is used.
        /// If one device is connected, the device name is displayed.
        /// If more then one device is connected, number of connected devices is displayed.
        /// </summary>
        /// <returns>The application tile text.</returns>
        private static string GetApplicationTileString()
        {
            Tracer.Trace();
            // The device folder comes from the service configuration on every call, so the count
            // reflects what DeviceParser finds at that moment.
            var serviceConfiguration = ServiceConfiguration.Parse((new DhConfig()).GetServiceConfiguration());
            var devices = DeviceParser.Scan(serviceConfiguration.DeviceFolder, null);
            var connectedDevices = devices.Count(x => x.IsConnected);
            Tracer.Trace("Amount of connected devices is " + connectedDevices.ToString());
            var tileText = String.Empty;
            if (connectedDevices > 0)
            {
                // With exactly one accessory connected its display name is shown; with two or
                // more, only the count is shown.
                if (connectedDevices == 1)
                {
                    var connectedDevice = devices.FirstOrDefault(x => x.IsConnected);
                    if (connectedDevice != null)
                    {
                        // The localized format string takes {0} as the device name here and as the
                        // connected count below.
                        tileText = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubDevicesConnectedStatusTileText"), connectedDevice.DisplayName);
                    }
                }
                else
                {
                    tileText = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubDevicesConnectedTileText"), connectedDevices.ToString());
                }
            }
            
            if (string.IsNullOrEmpty(tileText))
            {
                Tracer.Trace("Tile text is empty.");
            }
            else
            {
                Tracer.Trace("Tile text is: " + tileText);
            }

            return tileText;
        }
    }
}
