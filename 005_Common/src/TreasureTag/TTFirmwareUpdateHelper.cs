/*
 * Supports over-the-air firmware update of a Bluetooth LE tag. It holds the GATT service and
 * characteristic GUIDs, parses firmware image headers, picks which packaged image to send, and
 * decides whether an update is needed. The tag's current header is parsed from an identify
 * notification by GetDeviceOADImgHeader. IsUpdateNeeded then reads the matching file header via
 * GetFileOADImgHeader, which asks GetImageFilePath (and through it GetColor) for the file name
 * under Assets/Firmware, and CheckUpdate compares the two headers. WriteBlockValueAsync sends one
 * block and waits for it. All members are static, and the only shared state is constants.
 */
using Common.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Common.Gatt;


namespace Common.TreasureTag
{
    /// <summary>
    /// A class that holds the important GATT service and characteristic UID's;
    /// </summary>
    public class TTFirmwareUpdateHelper
    {
        /// <summary>
        /// Version of the packaged image files named below. CheckUpdate separately refuses to
        /// update tags that report "3.1".
        /// </summary>
        public const string FileSWVersion = "3.2";
        /// <summary>
        /// Each colour has an A image and a B image. GetImageFilePath picks the one for the slot
        /// opposite to the image the tag is running now.
        /// </summary>
        private const string OadImagePreciousWhiteA = "Precious_v3.2_White_A.bin";
        private const string OadImagePreciousWhiteB = "Precious_v3.2_White_B.bin";
        private const string OadImagePreciousBlackA = "Precious_v3.2_Black_A.bin";
        private const string OadImagePreciousBlackB = "Precious_v3.2_Black_B.bin";
        private const string OadImagePreciousCyanA = "Precious_v3.2_Cyan_A.bin";
        private const string OadImagePreciousCyanB = "Precious_v3.2_Cyan_B.bin";
        private const string OadImagePreciousYellowA = "Precious_v3.2_Yellow_A.bin";
        private const string OadImagePreciousYellowB = "Precious_v3.2_Yellow_B.bin";

        /// <summary>
        /// Number of bytes read from the start of an image file. GetFileOADImgHeader parses bytes 4
        /// to 11 of them (version/type word, length, 4-byte uid) and ignores bytes 0 to 3.
        /// </summary>
        private const Int32 FileBufferHdrSize = 12;

        #region Uids

        /* OAD Service */
        public static Guid OadService
        {
            // Every getter in this region builds a new Guid on each access; the values never
            // change.
            get { return new Guid("{F000FFC0-0451-4000-B000-000000000000}"); }
        }

        /* OAD characteristics */

        /* Write and notify */
        public static Guid OadImageIdentify
        {
            get { return new Guid("{F000FFC1-0451-4000-B000-000000000000}"); }
        }

        /* Write only */
        public static Guid OadImageBlock
        {
            get { return new Guid("{F000FFC2-0451-4000-B000-000000000000}"); }
        }

        /// <summary>
        /// Standard Bluetooth Device Information service (0x180A). GetDeviceSwRevision reads its
        /// Software Revision String characteristic (0x2A28), defined below.
        /// </summary>
        public static Guid DeviceInformationService
        {
            get { return new Guid("{0000180A-0000-1000-8000-00805f9b34fb}"); }
        }

        public static Guid DeviceSoftwareRevision
        {
            get { return new Guid("{00002a28-0000-1000-8000-00805f9b34fb}"); }
        }

        /* Accelerometer Sensor Service */

        public static Guid AccService
        {
            get { return new Guid("{F000AA10-0451-4000-B000-000000000000}"); }
        }

        /* Accelerometer Sensor Tag - Configuration Service */
        public static Guid AccConfiguration
        {
            get { return new Guid("{f000aa12-0451-4000-b000-000000000000}"); }
        }

        /* Connection control service */

        public static Guid CcService
        {
            get { return new Guid("{f000ccc0-0451-4000-b000-000000000000}"); }
        }

        #endregion




        /// <summary>
        /// Enables notifications, then writes the single byte 0 without response and waits for it.
        /// It enables notifications again and writes byte 1 the same way. Write exceptions are only
        /// traced, so the second write still runs when the first one fails.
        /// </summary>
        public static async Task WriteIdentifyCharTest(Characteristic<int> characteristic)
        {
            await EnableNotificationAsync(characteristic);
            var writer = new DataWriter();
            byte blockNum = 0;
            writer.WriteByte(blockNum);
            try
            {
               // Waiting on the task wraps any failure in an AggregateException, which the catch
               // below handles.
               Task<GattCommunicationStatus> t=characteristic.GattCharacteristic.WriteValueAsync(writer.DetachBuffer(), GattWriteOption.WriteWithoutResponse).AsTask();
               t.Wait();
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Exception {0}", ex), TRACE_ZONE.ALL);
            }
            
            await EnableNotificationAsync(characteristic);

            writer = new DataWriter();
            blockNum = 1;
            writer.WriteByte(blockNum);
            try
            {
                Task<GattCommunicationStatus> t=characteristic.GattCharacteristic.WriteValueAsync(writer.DetachBuffer(), GattWriteOption.WriteWithoutResponse).AsTask();
                t.Wait();
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Exception {0}", ex), TRACE_ZONE.ALL);
            }
        }

        /// <summary>
        /// Writes Notify into the client characteristic configuration descriptor. The outcome
        /// (success, failure status, null wrapper or exception) is only traced, so callers cannot
        /// tell whether notifications were enabled.
        /// </summary>
        public static async Task EnableNotificationAsync(Characteristic<int> characteristic)
        {
            

                try
                {
                    if(characteristic != null)
                    {
                        Tracer.Trace("WriteClientCharacteristicConfigurationDescriptorAsync.", TRACE_ZONE.ALL);
                        
                        // A non-null wrapper whose GattCharacteristic is null throws a
                        // NullReferenceException here, which the catch traces.
                        var status = await characteristic.GattCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);

                        if (status == GattCommunicationStatus.Success)
                        {
                            Tracer.Trace("Succesfully wrote client configuration descriptor", TRACE_ZONE.ALL);
                        }
                        else
                        {
                            Tracer.Trace("Failed to write client configuration descriptor", TRACE_ZONE.ALL);
                        }        
                    }else
                        Tracer.Trace("Null characteristic.", TRACE_ZONE.ALL);
                }
                catch (System.Exception e)
                {
                    Tracer.Trace("Failed: " + e, TRACE_ZONE.ALL);
                }
            
        }



        /// <summary>
        /// Get the Device OAD Img Header structure
        /// </summary>
        /// <param name="e">EventArgs containg the device information</param>
        /// <returns>OADImgHdr device header structure. </returns>
        public static OADImgHdr GetDeviceOADImgHeader(GattValueChangedEventArgs e)
        {
            // Bytes 0-1 of the notification form a 16-bit word: the low bit is the slot and the
            // remaining bits are the version. Bytes 2-3 are the length. For example, bytes 07 00
            // give 7, so ver 3 and type 'B'. A value shorter than 4 bytes throws, and the catch
            // returns null. uid is not filled here.
            try
            {
                var headerStruct = new OADImgHdr();
                var data = new byte[e.CharacteristicValue.Length];
                data = e.CharacteristicValue.ToArray();
                var versionType = BitConverter.ToInt16(new[] { data[0], data[1] }, 0);
                headerStruct.ver = (Int16)(versionType / 2);
                headerStruct.imgType = ((versionType & 0x1) == 0x1) ? 'B' : 'A';
                headerStruct.len = BitConverter.ToInt16(new[] { data[2], data[3] }, 0);
                return headerStruct;
            }
            catch
            {
                Tracer.Trace("Failed. ", TRACE_ZONE.ALL);
                return null;
            }   
        }

        /// <summary>
        /// Get the Image file to be downloaded to the device
        /// </summary>
        /// <param name="leDevice">Device Information</param>
        /// <param name="targetImgHeader">OADImgHdr device header structure</param>
        /// <returns>Right Image</returns>
        public static async Task<string> GetImageFilePath(BluetoothLEDevice leDevice, OADImgHdr targetImgHeader)
        {
            // A tag running image 'A' gets the B file, and any other type gets the A file. For
            // example, colour 0xFF333333 with type 'B' gives Precious_v3.2_Black_A.bin. A colour
            // not listed leaves the empty string, which GetFileOADImgHeader treats as no image.
            var imageFromResource = string.Empty;
            var color = await GetColor(leDevice);
            switch (color)
            {
                case 0xFFCCCCCC:
                    imageFromResource = targetImgHeader.imgType == 'A' ? OadImagePreciousWhiteB : OadImagePreciousWhiteA;
                    break;
                case 0xFF333333:
                    imageFromResource = targetImgHeader.imgType == 'A' ? OadImagePreciousBlackB : OadImagePreciousBlackA;
                    break;
                case 0xFF1790E6:
                    imageFromResource = targetImgHeader.imgType == 'A' ? OadImagePreciousCyanB : OadImagePreciousCyanA;
                    break;
                case 0xFFEBDC18:
                    imageFromResource = targetImgHeader.imgType == 'A' ? OadImagePreciousYellowB : OadImagePreciousYellowA;
                    break;
            }
            return imageFromResource;

        }
        

       

        /// <summary>
        /// Reads the accessory colour characteristic and packs its first four bytes big-endian into
        /// a uint. For example, FF 33 33 33 gives 0xFF333333. A value shorter than four bytes
        /// throws, and nothing here catches it.
        /// </summary>
        private static async Task<uint> GetColor(BluetoothLEDevice leDevice)
        {
            var characteristic = new Characteristic<int>(leDevice, ExtendedGattServiceUuids.NokiaConfig,
                                                         ExtendedGattCharacteristicUuids.AccessoryColor);

            var result = await characteristic.GattCharacteristic.ReadValueAsync();
            var data = new byte[result.Value.Length];
            DataReader.FromBuffer(result.Value).ReadBytes(data);
            var val = (uint)data[0] << 24 | (uint)data[1] << 16 | (uint)data[2] << 8 | data[3];
            return val;
        }



        /// <summary>
        /// Send/Write a Block to the Tag
        /// </summary>
        /// <param name="charasteristic">The block charasteristic</param>
        /// <param name="writer">The block Descriptor Writer</param>
        /// <returns>GattCommunicationStatus</returns>
        public static GattCommunicationStatus WriteBlockValueAsync(GattCharacteristic charasteristic, DataWriter writer)
        {
            // Runs synchronously despite its name. It blocks until the write completes and returns
            // its status. Any exception is traced and reported as Unreachable. Detaching the
            // buffer leaves the writer empty, so the caller must refill it for the next block.
            try
            {
                var task = charasteristic.WriteValueAsync(writer.DetachBuffer(), GattWriteOption.WriteWithoutResponse).AsTask();

                task.Wait();

                var status = task.Result;

                return status;
            }
            catch (Exception ex)
            {
                Tracer.Trace(String.Format("Exception {0}", ex), TRACE_ZONE.ALL);
            }
            return GattCommunicationStatus.Unreachable; 
        }


        /// <summary>
        /// Determines if based on the received image header type and tag header structure if the tag needs to be updated.
        /// </summary>
        /// <param name="LEDevice">tag BluettoothLEDevice</param>
        /// <param name="targetHdr">The image header currently on the tag</param>
        /// <returns>true update is required, false the tag is on the correct image type.</returns>
        public static async Task<bool> IsUpdateNeeded(BluetoothLEDevice LEDevice, OADImgHdr targetHdr, string tagVersion)
        {
            // A null file header (no image for the colour, or an IOException while reading it)
            // means no update.
            var fileHdr = await GetFileOADImgHeader(LEDevice, targetHdr);
            if (fileHdr != null)
                return CheckUpdate(LEDevice, targetHdr, fileHdr, tagVersion);
            return false;
        }

        /// <summary>
        /// The rules apply in order, and the first match returns false. Examples: tag A ver 3 with
        /// file ver 4 gives false by the A rule. Tag B ver 3 with file ver 4 gives true. Tag A ver
        /// 3 with file ver 5 gives true. Equal versions give false.
        /// </summary>
        private static Boolean CheckUpdate(BluetoothLEDevice LEDevice, OADImgHdr targetHdr, OADImgHdr fileHdr, string tagVersion)
        {
            Tracer.Trace(string.Format("tag version: {0} tag type: {1}", targetHdr.ver, targetHdr.imgType), TRACE_ZONE.ALL);
            Tracer.Trace(string.Format("file version: {0} file type: {1}", fileHdr.ver, fileHdr.imgType), TRACE_ZONE.ALL);

            // Exact string match only. Any other string, including the empty string returned by a
            // failed GetDeviceSwRevision, falls through to the header comparison.
            if (tagVersion == "3.1")
            {
                Tracer.Trace("return false. No need to update from 3.1 to 3.2", TRACE_ZONE.ALL);
                return false;
            }

            // Do not update from A to B if both are the same version
            if (targetHdr.imgType == 'A' && ((targetHdr.ver + 1) == fileHdr.ver))
            {
                Tracer.Trace("return false. Do not update from A to B if both are same versions", TRACE_ZONE.ALL);
                return false;
            }

            // Sanity check (image that we have in the package has a version equal to or less than what's on tag)
            if (targetHdr.ver >= fileHdr.ver)
            {
                Tracer.Trace("return false. Available update has lower version.", TRACE_ZONE.ALL);
                return false;
            }

            Tracer.Trace("return true", TRACE_ZONE.ALL);
            return true;
        }

        /// <summary>
        /// Reads the revision string uncached and drops the last byte of the value; a 4-byte value
        /// yields a 3-character string. Any exception or non-success status gives an empty string.
        /// An empty value makes the unsigned count wrap, so ReadString throws and the catch returns
        /// empty.
        /// </summary>
        public static async Task<string> GetDeviceSwRevision(BluetoothLEDevice LEDevice)
        {
            try
            {
                var characteristic = new Characteristic<int>(LEDevice, TTFirmwareUpdateHelper.DeviceInformationService, TTFirmwareUpdateHelper.DeviceSoftwareRevision);
                    
                if (characteristic != null)
                {
                    var result = await characteristic.GattCharacteristic.ReadValueAsync(BluetoothCacheMode.Uncached);
                    if (result.Status == GattCommunicationStatus.Success)
                    {
                        var revisionString = DataReader.FromBuffer(result.Value).ReadString(result.Value.Length - 1);
                        return revisionString;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace("Failed to read firmware version: " + ex, TRACE_ZONE.ALL);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the Image Header from the image need to be updated.
        /// </summary>
        /// <param name="LEDevice">the Device to obtain the image identification. </param>
        /// <param name="targetImgHdr">The target image identification</param>
        /// <returns>image header</returns>
        private static async Task<OADImgHdr> GetFileOADImgHeader(BluetoothLEDevice LEDevice, OADImgHdr targetImgHdr)
        {
            // Read the oad header
            var buffer = new Byte[FileBufferHdrSize];

            // Only IOExceptions from folder and file access are caught (traced, giving null).
            // Other exceptions, such as from GetColor, propagate to the caller.
            try
            {
                var assetsFolder = await Windows.ApplicationModel.Package.Current.InstalledLocation.GetFolderAsync("Assets");
                var fwfolder = await assetsFolder.GetFilesAsync(CommonFileQuery.DefaultQuery);

                var dir = await assetsFolder.GetFolderAsync("Firmware");
                var imgName = await GetImageFilePath(LEDevice, targetImgHdr);
                // An empty name means the tag's colour matched none of the known values.
                if (imgName.Length == 0)
                    return null;

                var file = await dir.GetFileAsync(imgName);

                var strea = await file.OpenStreamForReadAsync();

                // Reads into the 12-byte buffer. Bytes the file does not supply stay zero.
                await strea.ReadAsync(buffer, 0, buffer.Length);
            }
            catch (IOException ex)
            {
                Tracer.Trace(string.Format("Exception:{0}", ex), TRACE_ZONE.ALL);
                return null;
            }

            var hdr = new OADImgHdr();
            // Same version/type layout as the notification, but shifted: bytes 4-5 are the
            // version/type word and 6-7 the length. Bytes 8-11 are copied into hdr.uid, which must
            // already hold at least 4 bytes, or Array.Copy throws.
            var versionType = BitConverter.ToInt16(new[] { buffer[4], buffer[5] }, 0);
            hdr.ver = (Int16)(versionType / 2);
            hdr.imgType = ((versionType & 0x1) == 0x1) ? 'B' : 'A';
            hdr.len = BitConverter.ToInt16(new[] { buffer[6], buffer[7] }, 0);
            Array.Copy(buffer, 8, hdr.uid, 0, 4);
            Tracer.Trace(string.Format("OADHelper.GetFileOADImgHeader() Image file: ver:{0} type:{1}",
                hdr.ver, (char)hdr.imgType), TRACE_ZONE.ALL);
            return hdr;
        }
    }
}
