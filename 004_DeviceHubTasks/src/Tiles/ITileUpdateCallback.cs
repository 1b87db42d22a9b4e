/*
 * The method that TileTask and UpdateTask implement to complete their deferral when a tile update
 * ends.
 */
namespace DeviceHub.Tasks.Tiles
{
    public interface ITileUpdateCallback
    {
        void TileUpdateCompleted();
    }
}
