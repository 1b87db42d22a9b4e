/*
 * Parses the DFU file prefix at a given offset. The fields are a 32-bit prefix size, a format
 * version that must be 1, a 25-byte product code, a 32-bit software version, a 32-byte hardware
 * version, an update-type byte (0 optional, 1 mandatory) and a 32-bit image count of at least one.
 * Together they take 74 bytes. ParseFrom returns the offset after the image count.
 */
using System;

using Common.Utils;

namespace Common.Utils
{
    public class DfuPrefix
    {
        public uint PrefixSize { get; private set; }
        public uint FileFormat { get; private set; }
        public byte[] ProductCode { get; private set; }
        public uint SwVersion { get; private set; }
        public byte[] HwVersion { get; private set; }
        public DfuUpdateType UpdateType { get; private set; }
        public uint NumberOfImages { get; private set; }

        private const int ProductCodeLength = 25;
        private const int HwVersionLength = 32;
        private const int SupportedDfuFormat = 1;

        public int ParseFrom(byte[] bytes, int pos)
        {
            if (bytes.Length - pos < 4)
            {
                throw new DfuFormatException("DFU prefix: Can't parse");
            }
            PrefixSize = BitConverter.ToUInt32(bytes, pos);
            // PrefixSize is measured from the start of the size field itself. The field reads
            // below have no checks of their own and depend on the buffer holding that many bytes.
            if (bytes.Length - pos < PrefixSize)
            {
                throw new DfuFormatException("DFU prefix: Can't parse ");
            }
            pos += 4;
            FileFormat = BitConverter.ToUInt32(bytes, (int) pos);
            pos += 4;
            // A version other than 1 throws DfuVersionException, which keeps it apart from
            // malformed-data errors.
            if (FileFormat != SupportedDfuFormat)
            {
                throw new DfuVersionException("DFU prefix: File format version " + FileFormat + " is not supported by this application");
            }
            ProductCode = new byte[ProductCodeLength];
            Array.Copy(bytes, pos, ProductCode, 0, ProductCodeLength);
            pos += ProductCodeLength;
            SwVersion = BitConverter.ToUInt32(bytes, pos);
            pos += 4;
            HwVersion = new byte[HwVersionLength];
            Array.Copy(bytes, pos, HwVersion, 0, HwVersionLength);
            pos += HwVersionLength;
            switch (bytes[pos])
            {
                case 0:
                    {
                        UpdateType = DfuUpdateType.Optional;
                    }
                    break;
                case 1:
                    {
                        UpdateType = DfuUpdateType.Mandatory;
                    }
                    break;
                default:
                    {
                        throw new DfuFormatException("DFU prefix: Unknown update type:" + bytes[pos]);
                    }
            }
            pos++;
            NumberOfImages = BitConverter.ToUInt32(bytes, pos);
            pos += 4;
            // A prefix that declares zero images is rejected as malformed.
            if (NumberOfImages < 1)
            {
                throw new DfuFormatException();
            }
            return pos;
        }
    }
}
