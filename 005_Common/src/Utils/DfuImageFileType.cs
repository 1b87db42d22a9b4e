/*
 * The two encodings a Dfu image file may use.
 */
namespace Common.Utils
{
    public enum DfuImageFileType
    {
        Binary,
        ASCII
    }
}
