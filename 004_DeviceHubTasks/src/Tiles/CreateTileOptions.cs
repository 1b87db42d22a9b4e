/*
 * Tile creation choices: three distinct values, while Update, SuppressCreation and
 * LargeTileLivePrimaryOnly are aliases for them.
 */
namespace DeviceHub.Tasks.Tiles
{
    public enum CreateTileOptions
    {
        CreateIfNotExists = 0,
        DoNotCreate = 1,
        UpdateLegacyTile = 2,
        Update = DoNotCreate,
        SuppressCreation = UpdateLegacyTile,
        LargeTileLivePrimaryOnly = DoNotCreate,
    }
}
