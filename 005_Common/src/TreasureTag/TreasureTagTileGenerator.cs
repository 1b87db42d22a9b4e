/*
 * Builds the tile content for one tag. It reads the per-device settings for the given address,
 * turns the silent alert level and the chosen tag icon into image elements, and asks TileUtils for
 * the tile image path. That path is paired with a display name taken from the nickname, else the
 * settings name, else a paired device with the same address. ConnectedBackgroundColor supplies a
 * fixed colour for the connected state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Common.Converters;
using Common.Utils;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;

namespace Common.TreasureTag
{
    public class TreasureTagTileGenerator : ITileContentGenerator
    {
        /// <summary>
        /// The Bluetooth address.
        /// </summary>
        private ulong _bluetoothAddress;

        /// <summary>
        /// Generates the tile content.
        /// </summary>
        /// <param name="BluetoothAddress">To device address</param>
        /// <param name="Id">Accessory id</param>
        /// <param name="IsConnected">bool</param>
        /// <param name="BatteryLevel">Percentage battery level</param>
        /// <returns>TileContent</returns>        
        public async Task<TileContent> GenerateTileContent(ulong BluetoothAddress, AccessoryId Id, bool IsConnected, int BatteryLevel)
        {
            this._bluetoothAddress = BluetoothAddress;
            var converter = new BluetoothConnectionStateConverter();

            // Get TagIcon
            var settings = SettingsFactory.ForDevice(BluetoothAddress);
            // Only SilentAlert adds the muted marker; every other alert level shows no right-side
            // image.
            var alertLevel = settings.AlertLevel == AlertLevel.SilentAlert ? RightSideImageElement.Muted : RightSideImageElement.None;

            // TileUtils maps the battery percentage to a battery element, and the icon setting is
            // mapped to a center element, before the image path is requested.
            var elementTilePath = await TileUtils.GetAccessorySpecificTileImage(Id, IsConnected, TileUtils.GetBatteryLevelElement(BatteryLevel), alertLevel, TagIconTypeToCenterImageElement(settings.TagIcon));

            // A null or empty nickname counts as unset, so the settings name is used instead.
            var name = string.IsNullOrEmpty(settings.NickName) ? settings.Name : settings.NickName;

            // Falls back to the paired-device name when a paired device has this address.
            if (string.IsNullOrEmpty(name))
                name = Helper.PairedDevices.FirstOrDefault(i => i.BluetoothAddress == BluetoothAddress)?.Name ?? name;

            // The name can still be null or empty here when none of the three sources had one.
            var tileContent = new TileContent(name, elementTilePath);

            return tileContent;
        }

        public Color ConnectedBackgroundColor
        {
            get
            {
                // Each read parses the same hex string into a new colour.
                return Helper.HexToColor("#FFEF6950");
            }
        }

        /// <summary>
        /// Maps each listed tag icon type to the center image element of the same name; any other
        /// value falls through to None.
        /// </summary>
        private CenterImageElement TagIconTypeToCenterImageElement(TagIconType tagIconType)
        {
            var result = CenterImageElement.None;

            switch (tagIconType)
            {
                case TagIconType.Backpack:
                    result = CenterImageElement.Backpack;
                    break;
                case TagIconType.Bag:
                    result = CenterImageElement.Bag;
                    break;
                case TagIconType.Bicycle:
                    result = CenterImageElement.Bicycle;
                    break;
                case TagIconType.Car:
                    result = CenterImageElement.Car;
                    break;
                case TagIconType.Default:
                    result = CenterImageElement.Default;
                    break;
                case TagIconType.Heart:
                    result = CenterImageElement.Heart;
                    break;
                case TagIconType.Keys:
                    result = CenterImageElement.Keys;
                    break;
                case TagIconType.Star:
                    result = CenterImageElement.Star;
                    break;
                case TagIconType.Suitcase:
                    result = CenterImageElement.Suitcase;
                    break;
                case TagIconType.Toy:
                    result = CenterImageElement.Toy;
                    break;
                case TagIconType.Umbrella:
                    result = CenterImageElement.Umbrella;
                    break;
                case TagIconType.Wallet:
                    result = CenterImageElement.Wallet;
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
