/*
 * Left-side image choice: none, or one of three low-battery images.
 */
namespace Common.Utils
{
    public enum LeftSideImageElement
    {
        None = 0,
        BatteryLow0 = 1,
        BatteryLow10 = 2,
        BatteryLow20 = 3,
    }
}
