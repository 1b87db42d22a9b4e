/*
 * Static tile operations keyed by Bluetooth address, plus one for the application tile. Every
 * method body here is empty, so each call returns at once, changes no tile and does not call the
 * completion handler it receives.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Foundation.Metadata;

namespace DeviceHub.Tasks.Tiles
{
    public sealed class TileManager
    {
        /// <summary>
        /// The two overloads differ only in the CreateTileOptions parameter, and each Overload
        /// attribute gives one its own Windows Runtime name; [In] marks every parameter as input
        /// only.
        /// </summary>
        [Overload("CreateOrUpdateDeviceTile1")]
        public static void CreateOrUpdateDeviceTile([In]UInt64 bluetoothAddress, [In]Int32 accessoryId, [In]Boolean isConnected, [In]ITileUpdateCallback completionHandler, [In]CreateTileOptions createTileOptions, [In]String tileId)
        {
            // Do nothing
        }


        [DebuggerStepThrough]
        [Overload("CreateOrUpdateDeviceTile2")]
        public static void CreateOrUpdateDeviceTile([In]UInt64 bluetoothAddress, [In]Int32 accessoryId, [In]Boolean isConnected, [In]ITileUpdateCallback completionHandler, [In]String tileId)
        {
            // Do nothing
        }

        [DebuggerStepThrough]
        public static void UpdateLegacyTiles([In]ITileUpdateCallback completionHandler)
        {
            // Do nothing
        }

        [DebuggerStepThrough]
        public static void RemoveDeviceTile([In]UInt64 bluetoothAddress)
        {
            // Do nothing
        }

        /// <summary>
        /// Takes no arguments and no callback, so the caller gets no signal that it has finished.
        /// </summary>
        public static void UpdateApplicationTile()
        {
            // Do nothing
        }
    }
}
