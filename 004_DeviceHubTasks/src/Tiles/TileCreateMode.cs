/*
 * An internal mode that has the same three numeric values as CreateTileOptions.
 */
namespace DeviceHub.Tasks.Tiles
{
    internal enum TileCreateMode
    {
        CreateIfNotExists = 0,
        DoNotCreate = 1,
        UpdateLegacyTile = 2,
    }
}
