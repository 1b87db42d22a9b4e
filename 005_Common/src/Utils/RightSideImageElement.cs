/*
 * Right-side image choice: nothing (0) or the muted image (1).
 */
namespace Common.Utils
{
    public enum RightSideImageElement
    {
        None = 0,
        Muted = 1
    }
}
