/*
 * Plain data holder for an image header: four-byte uid, version, length and type.
 */
namespace Common.TreasureTag
{
    public class OADImgHdr
    {
        public byte[] uid = new byte[4];
        public short ver;
        public short len;
        public char imgType;
    };
}
