/*
 * Reads the two trailing bytes of a DFU file at the given offset and returns the offset after
 * them. It throws DfuFormatException if fewer than two bytes remain.
 */
using Common.Utils;

namespace Common.Utils
{
    public class DfuSuffix
    {
        public byte Byte1 { get; private set; }
        public byte Byte2 { get; private set; }

        public int ParseFrom(byte[] bytes, int pos)
        {
            if (bytes.Length - pos < 2)
            {
                throw new DfuFormatException();
            }
            Byte1 = bytes[pos];
            pos++;
            Byte2 = bytes[pos];
            pos++;
            return pos;
        }
    }
}
