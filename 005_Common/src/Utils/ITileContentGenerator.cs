/*
 * Builds tile content asynchronously from address, id, connection state and battery, plus a
 * connected background colour.
 */
using System;
using System.Threading.Tasks;
using Windows.UI;

namespace Common.Utils
{
    public interface ITileContentGenerator
    {
        Task<TileContent> GenerateTileContent(UInt64 BluetoothAddress, AccessoryId Id, bool IsConnected, int BatteryLevel);
        Color ConnectedBackgroundColor { get; }
    }

}
