/*
 * Dfu image kinds; MunchkinContent uses the same names with different codes.
 */
namespace Common.Utils
{
    public enum DfuImageType
    {
        Low,
        High,
        PD,
        ANX7737FW,
        ANX7750FW
    }
}
