/*
 * Builds an accessory's tile content from its per-device settings, found by Bluetooth address.
 * When the user muted manually, the right side of the image gets a muted marker. TileUtils picks
 * the image from accessory, connection state and battery level. The title is the first non-empty
 * of nickname, stored name and paired-device display name.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Windows.UI;

namespace Common.Utils
{
    public class CommonTileContentGenerator : ITileContentGenerator
    {
        public async Task<TileContent> GenerateTileContent(UInt64 BluetoothAddress, AccessoryId Id, Boolean IsConnected, Int32 BatteryLevel)
        {
            RightSideImageElement RightElement = RightSideImageElement.None;
            AccessorySettings setting = SettingsFactory.ForDevice(BluetoothAddress);

            if (setting.IsMutedManually)
            {
                RightElement = RightSideImageElement.Muted;
            }
            
            Uri ImageUri =
                    await TileUtils.GetAccessorySpecificTileImage(Id, IsConnected, TileUtils.GetBatteryLevelElement(BatteryLevel), RightElement, CenterImageElement.None);

            // An empty nickname falls through to the stored name rather than producing a blank
            // title.
            string title = !string.IsNullOrEmpty(setting.NickName) ? setting.NickName : setting.Name;
            if (string.IsNullOrEmpty(title))
            {
                // Reached only when both nickname and stored name are empty; FirstOrDefault
                // returns null when no paired device has this address, and the title is then
                // left empty.
                title = Helper.PairedDevices.FirstOrDefault(i => i.BluetoothAddress == BluetoothAddress)?.DisplayName ?? string.Empty;
            }

            TileContent content = new TileContent(title, ImageUri);
            return content;
        }
        /// <summary>
        /// Connected tiles from this generator use no background tint.
        /// </summary>
        public Color ConnectedBackgroundColor
        {
            get
            {
                return Colors.Transparent;
            }
        }
    }
}
