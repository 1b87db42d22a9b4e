/*
 * Alert strength levels; SilentAlert shares None's value, zero.
 */
namespace Common.TreasureTag
{
    public enum AlertLevel
    {
        None = 0,
        Mild = 1,
        High = 2,
        Unknown = 3,
        SilentAlert = None
    }
}
