/*
 * Builds DFU firmware packages byte by byte and checks how the parser reads their prefix, images
 * and suffix, which exceptions malformed packages raise, and how firmware version strings and
 * packed numbers compare and format. Dfu is internal, so other tests can build packages with it.
 */
using System;
using System.IO;
using System.Linq;
using Common.Utils;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>The dock's DFU firmware package and firmware version comparison.</summary>
    public class FirmwareImageTests
    {
        /// <summary>A DFU package: prefix, images (type byte as given), suffix.</summary>
        internal static byte[] Dfu(uint swVersion, byte updateType, params byte[] imageTypes)
        {
            // BinaryWriter writes little-endian, so the low byte of each uint comes first.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // The prefix's own length, counting this field: 4 + 4 + 25 + 4 + 32 + 1 + 4 = 74
            // bytes, covering everything up to and including the image count.
            writer.Write(4u + 4 + 25 + 4 + 32 + 1 + 4);
            // Its low byte lands at offset 4, the byte the version-error test changes to 2.
            writer.Write(1u);
            writer.Write(new byte[25]);
            writer.Write(swVersion);
            writer.Write(new byte[32]);
            writer.Write(updateType);
            writer.Write((uint)imageTypes.Length);
            // Each image gets the same fixed header and three data bytes, and only its type byte
            // differs; the 3u written first matches those three bytes.
            foreach (var type in imageTypes)
            {
                writer.Write(new byte[6]);
                writer.Write(3u);
                writer.Write(0x00010203u);
                writer.Write(0u);
                writer.Write((byte)0);
                writer.Write(type);
                writer.Write(8u);
                writer.Write(new byte[255]);
                writer.Write(new byte[] { 1, 2, 3 });
            }
            // The two suffix bytes; the first is read back as Suffix.Byte1.
            writer.Write(new byte[] { 0xAA, 0x55 });
            return stream.ToArray();
        }

        [Fact]
        public void DfuPackageParsesPrefixImagesAndSuffix()
        {
            // SwVersion 0x00030201 formats as "03.02.01", two digits per byte from the most
            // significant used byte; update type 1 reads as Mandatory.
            var dfu = Common.Utils.Dfu.Parse(Dfu(0x00030201, 1, 0x80, 0x81));

            Assert.Equal("03.02.01", Common.Utils.Dfu.FormatVersion(dfu.Prefix.SwVersion));
            Assert.Equal(DfuUpdateType.Mandatory, dfu.Prefix.UpdateType);
            // The package carries the type bytes 0x80 and 0x81; the parse must find a High image
            // flagged encrypted and a Low image whose data are 1, 2, 3.
            Assert.True(dfu.GetImage(DfuImageType.High).Encrypted);
            Assert.Equal(new byte[] { 1, 2, 3 }, dfu.GetImage(DfuImageType.Low).Image);
            Assert.Equal(0xAA, dfu.Suffix.Byte1);
        }

        [Fact]
        public void DfuPackageErrors()
        {
            // Exceptions are matched by type name: a single image of type 0x01 is a content error,
            // update type 7 is a format error, a package cut short by 20 bytes is a format error,
            // and format version 2 at offset 4 is a version error.
            Assert.Equal("DfuContentException", Assert.ThrowsAny<Exception>(() => Common.Utils.Dfu.Parse(Dfu(1, 0, 0x01))).GetType().Name);
            Assert.Equal("DfuFormatException", Assert.ThrowsAny<Exception>(() => Common.Utils.Dfu.Parse(Dfu(1, 7, 0x00, 0x01))).GetType().Name);
            var truncated = Dfu(1, 0, 0x00, 0x01);
            Assert.Equal("DfuFormatException", Assert.ThrowsAny<Exception>(() => Common.Utils.Dfu.Parse(truncated.Take(truncated.Length - 20).ToArray())).GetType().Name);
            var unsupported = Dfu(1, 0, 0x00, 0x01);
            unsupported[4] = 2;
            Assert.Equal("DfuVersionException", Assert.ThrowsAny<Exception>(() => Common.Utils.Dfu.Parse(unsupported)).GetType().Name);
        }

        [Fact]
        public void FirmwareVersionsCompareFromTheMostSignificantPart()
        {
            // The first part that differs decides: 01.02.03 is lower than 01.03.00 because of its
            // middle part, and 02.00.00 is not lower than 01.09.09 because its first part is
            // greater.
            Assert.True(Common.Utils.Dfu.VersionIsLower("01.02.03", "01.03.00"));
            Assert.False(Common.Utils.Dfu.VersionIsLower("02.00.00", "01.09.09"));
            // A packed number and a string compare in either order, returning 0 when equal and 1
            // when the first is greater: 0x00010203 equals "01.02.03", and "01.02.04" is greater.
            Assert.Equal(0, Common.Utils.Dfu.CompareVersion(0x00010203u, "01.02.03"));
            Assert.Equal(1, Common.Utils.Dfu.CompareVersion("01.02.04", 0x00010203u));
            Assert.Equal("unknown", Common.Utils.Dfu.FormatVersion(0));
        }
    }
}
