/*
 * Byte codes for image contents; each Encrypted code is its plain code with bit 0x80 set, e.g.
 * 0x87 = 0x07 | 0x80.
 */
namespace Common.Utils
{
    public enum MunchkinContent
    {
        Undefined = 0x00,
        Low = 0x07,
        High = 0x08,
        PD = 0x09,
        ANX7737FW = 0x0a,
        ANX7750FW = 0x0b,
        LowEncrypted = 0x87,
        HighEncrypted = 0x88,
        PDEncrypted = 0x89,
        ANX7737FWEncrypted = 0x8a,
        ANX7750FWEncrypted = 0x8b,
    }
}
