/*
 * Reads a firmware package laid out as a prefix, then a number of images set by that prefix, then
 * a suffix, and offers lookup by image type plus helpers that format and compare packed versions.
 * Parse walks the byte array once: each section's ParseFrom takes the current offset and returns
 * the next one. Validate then rejects packages that hold only one of the High and Low images.
 * Version comparisons turn both the uint and the dotted-string forms into byte arrays ordered
 * least significant first.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Common.Utils
{
    public class Dfu
    {
        public DfuPrefix Prefix { get; private set; }
        public List<DfuImage> Images { get; private set; }
        public DfuSuffix Suffix { get; private set; }

        public string VersionStr { get; private set; }

        /// <summary>
        /// Returns true on the first image whose ContentType equals type, and false when Images is
        /// null or empty.
        /// </summary>
        public bool ContainsImage(DfuImageType type)
        {
            if (Images == null) return false;

            foreach (DfuImage item in Images)
            {
                if (type.Equals(item.ContentType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as ContainsImage but returns the image; with duplicate types the first in
        /// list order wins, and null means no match or no list.
        /// </summary>
        public DfuImage GetImage(DfuImageType type)
        {
            if (Images == null) return null;

            foreach (DfuImage item in Images)
            {
                if (type.Equals(item.ContentType))
                {
                    return item;
                }
            }

            return null;
        }

        public static string FormatVersion(uint version)
        {
            if (version == 0)
                return "unknown";

            // expected layout of the version field:
            //  3    2    1    0
            // MSB  RSVD SD2  LSB
            // LSB and SD2 are expected to the Sofia OS Major and Minor version IDs (respectively)
            // some building blocks expect these IDS to be BCD-coded

            byte[] verBytes = BitConverter.GetBytes(version);
            // GetBytes follows machine byte order; on little-endian hardware 0x0001020A gives
            // bytes 0A 02 01 00, which prints as 01.02.10 (upper 16 bits, byte 1, byte 0); D2 pads
            // but does not cap.
            byte lsb = verBytes[0];
            byte sd2 = verBytes[1];

            return String.Format("{0:D2}.{1:D2}.{2:D2}",
                BitConverter.ToUInt16(verBytes, 2),
                sd2, 
                lsb);
        }

        public static byte[] ParseVersion(string version)
        {
            string[] parts = version.Split('.');
            // Each dotted part must be a decimal from 0 to 255, else Convert.ToByte throws;
            // reversing puts the last part at index 0, the order GetBytes gives a uint, so
            // "1.2.10" becomes 10, 2, 1.
            byte[] bytes = parts.Select((s) => Convert.ToByte(s, 10)).ToArray();            
            Array.Reverse(bytes);
           return bytes;
        }        
        
        public static int CompareVersion(byte[] bytes1, byte[] bytes2)
        {
            if (bytes1[2] < bytes2[2])
                return -1;
            if (bytes1[2] > bytes2[2])
                return 1;
            if (bytes1[1] < bytes2[1])
                return -1;
            if (bytes1[1] > bytes2[1])
                return 1;
            if (bytes1[0] < bytes2[0])
                return -1;
            if (bytes1[0] > bytes2[0])
                return 1;
            return 0;
        }

        public static int CompareVersion(uint version1, uint version2)
        {
            byte[] verBytes1 = BitConverter.GetBytes(version1);
            byte[] verBytes2 = BitConverter.GetBytes(version2);

           return CompareVersion(verBytes1, verBytes2);

        }
        /// <summary>
        /// Mixes the two forms: uint 0x0001020A and "1.2.10" both give 10, 2, 1 at indexes 0 to 2
        /// and compare equal.
        /// </summary>
        public static int CompareVersion(uint version1, string version2)
        {
            byte[] verBytes1 = BitConverter.GetBytes(version1);
            string[] parts = version2.Split('.');
            byte[]verBytes2 = parts.Select((s) => Convert.ToByte(s, 10)).ToArray();
            Array.Reverse(verBytes2);

            return CompareVersion(verBytes1, verBytes2);
        }

        public static int CompareVersion(string version1, uint version2)
        {
            // Swapping the arguments and negating keeps the sign relative to version1.
            return CompareVersion(version2, version1) * -1;
        }
        public static int CompareVersion(string version1, string version2)
        {
            string[] parts1 = version1.Split('.');
            byte[] verBytes1 = parts1.Select((s) => Convert.ToByte(s, 10)).ToArray();

            string[] parts2 = version2.Split('.');
            byte[] verBytes2 = parts2.Select((s) => Convert.ToByte(s, 10)).ToArray();

            Array.Reverse(verBytes1);
            Array.Reverse(verBytes2);

            return CompareVersion(verBytes1, verBytes2);

        }

        public static bool VersionIsLower(uint VersionCompared, string ReferenceVersion)
        {
            return CompareVersion(VersionCompared, ReferenceVersion) < 0;
        }

        public static bool VersionIsLower(string VersionCompared, string ReferenceVersion)
        {
            return CompareVersion(VersionCompared, ReferenceVersion) < 0;

        }
        
        public static Dfu Parse(byte[] bytes)
        {
            int currentBytesOffsetLocation = 0;
            DfuPrefix prefix = new DfuPrefix();
            // Each ParseFrom returns the offset just past what it read, so the sections must be
            // parsed in this order.
            currentBytesOffsetLocation = prefix.ParseFrom(bytes, currentBytesOffsetLocation);

            List<DfuImage> images = new System.Collections.Generic.List<DfuImage>();
            for (int i = 0; i < prefix.NumberOfImages; i++)
            {
                DfuImage image = new DfuImage();
                currentBytesOffsetLocation = image.ParseFrom(bytes, currentBytesOffsetLocation);
                images.Add(image);
            }

            DfuSuffix suffix = new DfuSuffix();
            currentBytesOffsetLocation = suffix.ParseFrom(bytes, currentBytesOffsetLocation);

            Dfu dfu = new Dfu { Prefix = prefix, Suffix = suffix, Images = images };

            // check we have all necessary images for this dfu
            Validate(dfu);

            return dfu;
        }

        public static void Validate(Dfu dfu)
        {
            // Exactly one of High and Low is an error; having both, or neither, passes.
            if ((dfu.ContainsImage(DfuImageType.High) && !dfu.ContainsImage(DfuImageType.Low)) ||  // High but no Low
                (!dfu.ContainsImage(DfuImageType.High) && dfu.ContainsImage(DfuImageType.Low))) // Low but no High
            {
                throw new DfuContentException("A Munchkin DFU must contain both high and low images");
            }
        }

        public static async Task<Dfu> LoadAsync(string localDfu)
        {
            var file = await StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///Assets/" + localDfu));

            // https://msdn.microsoft.com/library/windows/apps/xaml/windows.storage.fileio
            var dfu = Parse((await FileIO.ReadBufferAsync(file)).ToArray());

            return dfu;
        }



    }
}
