/*
 * Parses one image record out of a DFU byte buffer, starting at a given offset. The record holds a
 * 6-byte signature, then size, version and CRC as 32-bit values read in machine byte order through
 * BitConverter. After them come a file-type byte and a content byte, whose high bit flags
 * encryption and whose low seven bits give the content type. A 32-bit name length, a fixed
 * 255-byte name area and FileSize bytes of image data follow, so 279 header bytes come before the
 * data. ParseFrom returns the offset just past the record, where parsing can continue.
 */
using Common.Utils;
using System;
using System.Collections.Generic;

namespace Common.Utils
{
    public class DfuImage
    {
        public byte[] Signature { get; private set; }
        public int FileSize { get; private set; }
        public uint FileVersion { get; private set; }
        /// <summary>
        /// This is the only property with a public setter, so callers can overwrite the parsed CRC.
        /// </summary>
        public uint FileCRC { get; set; }
        public DfuImageFileType FileType { get; private set; }
        public bool Encrypted { get; private set; }
        public DfuImageType ContentType { get; private set; }

        /// <summary>
        /// The key is the content type with 0x80 added when the image is encrypted; for example,
        /// encrypted type 2 gives key 0x82 and returns 0x89. A content type outside 0 to 4 makes
        /// the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public int ContentRegister { get { return values[(Encrypted ? EncryptionFlag : 0) | (int)ContentType]; } }
        public int FileNameLength { get; private set; }
        public byte[] FileName { get; private set; }
        public byte[] Image { get; private set; }

        private const int SignatureLength = 6;
        private const int FileNameAreaLength = 255;
        private const byte EncryptionFlag = 0x80;
        private const byte ImageVersionMask = 0x7f;
        /// <summary>
        /// The keys cover content types 0 to 4 with and without the encryption bit, and each value
        /// is its key plus 7.
        /// </summary>
        private static Dictionary<int, int> values = new Dictionary<int, int>() {
            { 0x00, 0x7 },
            { 0x01, 0x8 },
            { 0x02, 0x9 },
            { 0x03, 0xa },
            { 0x04, 0xb },
            { 0x80, 0x87 },
            { 0x81, 0x88 },
            { 0x82, 0x89 },
            { 0x83, 0x8a },
            { 0x84, 0x8b },
        };

        public int ParseFrom(byte[] bytes, int pos)
        {
            // Every field is preceded by a length check, so truncated input throws
            // DfuFormatException instead of an exception from BitConverter or Array.Copy.
            if (bytes.Length - pos < SignatureLength)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            Signature = new byte[SignatureLength];
            Array.Copy(bytes, pos, Signature, 0, SignatureLength);
            pos += SignatureLength;
            if (bytes.Length - pos < 4)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            FileSize = (int)BitConverter.ToUInt32(bytes, (int)pos);
            pos += 4;
            if (bytes.Length - pos < 4)
            {
                throw new DfuFormatException();
            }
            FileVersion = BitConverter.ToUInt32(bytes, (int)pos);
            pos += 4;
            if (bytes.Length - pos < 4)
            {
                throw new DfuFormatException();
            }
            FileCRC = BitConverter.ToUInt32(bytes, (int)pos);
            pos += 4;
            if (bytes.Length - pos < 1)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            switch (bytes[pos])
            {
                case 0:
                    {
                        FileType = DfuImageFileType.Binary;
                    }
                    break;
                case 1:
                    {
                        FileType = DfuImageFileType.ASCII;
                    }
                    break;
                default:
                    {
                        throw new DfuFormatException("DFU image: Unknown file type");
                    }
            }
            pos++;
            if (bytes.Length - pos < 1)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            // Enum.ToObject accepts values the enum does not define, so any low seven bits become
            // ContentType; for example, byte 0x83 gives content type 3 with Encrypted true.
            ContentType = (DfuImageType)(Enum.ToObject(typeof(DfuImageType), bytes[pos] & 0x7f));
            Encrypted = !(((bytes[pos] & EncryptionFlag) == 0));
            pos++;
            if (bytes.Length - pos < 4)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            // This value is read, but the name area below is always copied at its full 255 bytes.
            FileNameLength = (int)BitConverter.ToUInt32(bytes, (int)pos);
            pos += 4;
            if (bytes.Length - pos < FileNameAreaLength)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            FileName = new byte[FileNameAreaLength];
            Array.Copy(bytes, pos, FileName, 0, FileNameAreaLength);
            pos += FileNameAreaLength;
            // A size above int.MaxValue turns negative in the cast above (0xFFFFFFFF becomes -1),
            // and the negative check rejects it.
            if (FileSize < 0 || bytes.Length - pos < FileSize)
            {
                throw new DfuFormatException("DFU image: Invalid image format at pos:" + pos);
            }
            Image = new byte[FileSize];
            Array.Copy(bytes, pos, Image, 0, FileSize);
            pos += FileSize;
            return pos;
        }
    }
}
