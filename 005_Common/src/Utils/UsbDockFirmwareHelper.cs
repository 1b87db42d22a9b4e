/*
 * Manages the dock firmware package in a shared device folder. It makes sure the package file is
 * present, copying it from the app package when it is absent, then parses it with Dfu. It writes
 * the per-image firmware files plus small key|value text files that describe versions, CRCs and
 * the update type. IsFirmwareUpdateRequiredAndMandatory compares the versions reported in an event
 * against the package images. IsFirmwareUpdateMandatory reads the updatetype line back from
 * versions.inf, so a mandatory flag can only be found after ExtractVersionsData or
 * ExtractAllFirmwareData has written that file. The parsing methods all read the package from one
 * fixed path and write their outputs into the same folder, replacing earlier copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Common.SoftwareUpdate;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Common.Utils
{
    /// <summary>
    /// Has no instance fields, so every member works only through the fixed folder and file names
    /// below and any instance behaves the same.
    /// </summary>
    public class UsbDockFirmwareHelper
    {
        /// <summary>
        /// Shared folder that holds the package copy, the extracted images, versions.inf and the
        /// per-image .inf files.
        /// </summary>
        private const string _firmwarePath = @"C:\Data\SharedData\OEM\Public\Nokia\DeviceHub\Firmware";
        /// <summary>
        /// Name of the package inside the shared folder. It is also the target name when copying
        /// from the app package, so later lookups by GetFirmwareFilename find the copy.
        /// </summary>
        private const string _firmwareFilename = "HD-500.dfu";
        /// <summary>
        /// Text file of key|value lines, written by WriteVersionsInf and read by IsVersionsInfExist
        /// and IsFirmwareUpdateMandatory.
        /// </summary>
        private const string _versionsFile = "versions.inf";

        /// <summary>
        /// Extract information required for Connection Service startup.
        /// </summary>
        public async Task<bool> ExtractVersionsData()
        {
            Tracer.Trace(">>>");
            bool status = false;

            try
            {
                String firmwarePath;
                StorageFile srcFile;

                firmwarePath = GetFirmwareFilename();
                // This lookup throws if the shared folder does not exist, which lands in the outer
                // catch and gives false; the folder is never created here.
                var devhubFolder = await StorageFolder.GetFolderFromPathAsync(_firmwarePath);
                srcFile = null;

                try
                {
                    // A failed lookup is swallowed and leaves srcFile null, which selects the copy
                    // below instead of failing the whole method.
                    srcFile = await StorageFile.GetFileFromPathAsync(firmwarePath);
                }
                catch (Exception)
                {
                    // Firmware file not yet present in shared repository
                }

                if (srcFile == null)
                {
                    // Copy firmware file from package to shared repository
                    var firmwareFile = await StorageFile.GetFileFromApplicationUriAsync(GetFirmwareFilenameFromAppPackage());
                    // ReplaceExisting overwrites any file of that name, and the returned copy
                    // becomes the file that is parsed, so the shared path and the parsed data
                    // match.
                    srcFile = await firmwareFile.CopyAsync(devhubFolder, _firmwareFilename, NameCollisionOption.ReplaceExisting);
                }

                var fileBuffer = await FileIO.ReadBufferAsync(srcFile);
                
                // Errors from Parse or GetImage are caught by the outer catch, so a corrupt
                // package gives false and versions.inf is not rewritten.
                var dfuFile = Dfu.Parse(fileBuffer.ToArray());
                var dfuImageLow = dfuFile.GetImage(DfuImageType.Low);
                dfuFile.GetImage(DfuImageType.High);
                var pdImage = dfuFile.GetImage(DfuImageType.PD);
                var anx7737Image = dfuFile.GetImage(DfuImageType.ANX7737FW);
                var anx7750Image = dfuFile.GetImage(DfuImageType.ANX7750FW);

                // Write out versions data.
                status = await WriteVersionsInf(devhubFolder, dfuFile, dfuImageLow, pdImage, anx7750Image, anx7737Image);
            }
            catch (Exception e)
            {
                // Any failure in lookup, copy, parse or write ends here; status is discarded and
                // false is returned.
                Tracer.Trace("Exception detected: " + e.Message);
                return false;
            }

            Tracer.Trace("<<<");
            return status;
        }

        /// <summary>
        /// Checks if versions.inf file exists in the filesystem.
        /// </summary>
        public async Task<bool> IsVersionsInfExist()
        {
            Tracer.Trace(">>>");

            try
            {
                // A missing folder or file throws and the catch returns false, so callers get the
                // same false for an absent, unreadable or empty file.
                var folder = await StorageFolder.GetFolderFromPathAsync(_firmwarePath);
                var file = await folder.GetFileAsync(_versionsFile);
                var fileProperties = await file.GetBasicPropertiesAsync();

                // A zero-byte file counts as absent. CreateFileAsync in WriteVersionsInf creates
                // the file before writing, so a write that failed after creation would leave one.
                if (fileProperties.Size > 0)
                {
                    Tracer.Trace("File exists.");
                    return true;
                }
                else
                {
                    Tracer.Trace("File is empty.");
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(ex.Message);
                return false;
            }

            Tracer.Trace("<<<");
            return false;
        }

        /// <summary>
        /// Unlike ExtractVersionsData, this requires the package to be in the shared folder already
        /// and never copies it from the app package, so a missing file gives false. It writes each
        /// image, then versions.inf, then one .inf per image; each step runs only while every
        /// earlier one returned true, so the first false stops the chain.
        /// </summary>
        public async Task<bool> ExtractAllFirmwareData()
        {
            bool status = false;

            try
            {
                String firmwarePath;
                StorageFile srcFile;

                firmwarePath = GetFirmwareFilename();

                srcFile = await StorageFile.GetFileFromPathAsync(firmwarePath);

                var fileBuffer = await FileIO.ReadBufferAsync(srcFile);

                var dfuFile = Dfu.Parse(fileBuffer.ToArray());

                // The same DfuImage variables feed both the .dfu writes and the .inf writes, so
                // each .inf records the CRC field of the image whose bytes were written beside it.
                var dfuImageLow = dfuFile.GetImage(DfuImageType.Low);
                var dfuImageHigh = dfuFile.GetImage(DfuImageType.High);
                var pdImage = dfuFile.GetImage(DfuImageType.PD);
                var anx7737Image = dfuFile.GetImage(DfuImageType.ANX7737FW);
                var anx7750Image = dfuFile.GetImage(DfuImageType.ANX7750FW);

                var folder = await StorageFolder.GetFolderFromPathAsync(_firmwarePath);

                // Write out .dfu file
                status = await WriteFirmwareFile(folder, "mculow.dfu", dfuImageLow);

                // status only becomes true through the first write, so every later step is gated
                // by the result of all steps before it.
                if (status == true)
                {
                    status = await WriteFirmwareFile(folder, "mcuhigh.dfu", dfuImageHigh);
                }

                if (status == true)
                {
                    status = await WriteFirmwareFile(folder, "pd.dfu", pdImage);
                }

                if (status == true)
                {
                    status = await WriteFirmwareFile(folder, "anx7737.dfu", anx7737Image);
                }

                if (status == true)
                {
                    status = await WriteFirmwareFile(folder, "anx7750.dfu", anx7750Image);
                }

                if (status == true)
                {
                    // Write out versions.inf file.
                    status = await WriteVersionsInf(folder, dfuFile, dfuImageLow, pdImage, anx7750Image, anx7737Image);
                }

                // Write out .inf files.
                if (status == true)
                {
                    // Each .inf names its .dfu by the same literal used in the matching write
                    // above; renaming one requires renaming the other.
                    status = await WriteFirmwareInfFile(folder, "mculow.dfu", "mculow.inf", dfuImageLow);
                }

                if (status == true)
                {
                    status = await WriteFirmwareInfFile(folder, "mcuhigh.dfu", "mcuhigh.inf", dfuImageHigh);
                }

                if (status == true)
                {
                    status = await WriteFirmwareInfFile(folder, "pd.dfu", "pd.inf", pdImage);
                }

                if (status == true)
                {
                    status = await WriteFirmwareInfFile(folder, "anx7737.dfu", "anx7737.inf", anx7737Image);
                }

                if (status == true)
                {
                    status = await WriteFirmwareInfFile(folder, "anx7750.dfu", "anx7750.inf", anx7750Image);
                }
            }
            catch (Exception e)
            {
                Tracer.Trace("Exception detected: " + e.Message);
                return false;
            }

            return status;
        }

        /// <summary>
        /// Uses the indexer for eventname, so a dictionary without that key throws
        /// KeyNotFoundException to the caller. For any other event name, both flags stay false.
        /// </summary>
        public async Task<FirmwareUpdateResult> IsFirmwareUpdateRequiredAndMandatory(IDictionary<string, string> properties)
        {
            bool needUpdate = false;
            bool isForceUpdate = false;
            string HwVersion;
            string dmcFwVersion;
            string pdFwVersion;
            string anx7737FwVersion;
            string anx7750FwVersion;

            // first parameter is always the DNC eventname, & the name of the firmware update event is "UsbDockEvent"
            if (properties["eventname"].Equals("usbdockevent", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // Missing keys are only traced. TryGetValue leaves the value null, and the
                    // checks below treat a null version as needing no update.
                    bool ret = properties.TryGetValue("hwversion", out HwVersion);
                    if (!ret)
                    {
                        Tracer.Trace("HW Version missing");
                    }

                    ret = properties.TryGetValue("mcufwversion", out dmcFwVersion);
                    if (!ret)
                    {
                        Tracer.Trace("MCU Version missing");
                    }

                    ret = properties.TryGetValue("pdfwversion", out pdFwVersion);
                    if (!ret)
                    {
                        Tracer.Trace("PD Version missing");
                    }

                    ret = properties.TryGetValue("anx7737fwversion", out anx7737FwVersion);
                    if (!ret)
                    {
                        Tracer.Trace("ANX7737 Version missing");
                    }

                    ret = properties.TryGetValue("anx7750fwversion", out anx7750FwVersion);
                    if (!ret)
                    {
                        Tracer.Trace("ANX7750 Version missing");
                    }

                }
                catch (Exception e)
                {
                    Tracer.Trace("Exception detected: " + e.Message);
                    return new FirmwareUpdateResult(false, false);
                }

                Dfu dfuFile;
                DfuImage dfuImageLow;
                DfuImage pdImage;
                DfuImage anx7737Image;
                DfuImage anx7750Image;

                try
                {
                    StorageFile srcFile;
                    String firmwarePath;

                    // The package must already be in the shared folder here; if it is not, the
                    // catch returns (false, false).
                    firmwarePath = GetFirmwareFilename();
                    srcFile = await StorageFile.GetFileFromPathAsync(firmwarePath);

                    var fileBuffer = await FileIO.ReadBufferAsync(srcFile);

                    dfuFile = Dfu.Parse(fileBuffer.ToArray());

                    dfuImageLow = dfuFile.GetImage(DfuImageType.Low);
                    pdImage = dfuFile.GetImage(DfuImageType.PD);
                    anx7737Image = dfuFile.GetImage(DfuImageType.ANX7737FW);
                    anx7750Image = dfuFile.GetImage(DfuImageType.ANX7750FW);
                }
                catch (Exception e)
                {
                    Tracer.Trace("Exception detected: " + e.Message);
                    return new FirmwareUpdateResult(false, false);
                }

                // Check if version info is with supported range
                // Since we have only MCU LOW image at the moment (so always keep mcu-high in sync with mcu-low) - checking only MCU LOW
                if (!IsMcuSupported(dmcFwVersion, dfuImageLow.FileVersion))
                {
                    // A missing or malformed MCU version, or one whose major part is 0, means no
                    // update even if other components are older, because the component checks are
                    // skipped.
                    needUpdate = false;
                }
                else if (IsUpdateNeeded(dmcFwVersion, dfuImageLow.FileVersion) || IsUpdateNeeded(pdFwVersion, pdImage.FileVersion) || IsUpdateNeeded(anx7737FwVersion, anx7737Image.FileVersion) || IsUpdateNeeded(anx7750FwVersion, anx7750Image.FileVersion))
                {
                    // One older component is enough. Because || short-circuits, later versions are
                    // not parsed once one is found older. The mandatory flag comes from
                    // versions.inf on disk, not from the parsed package, and is read only when an
                    // update is needed.
                    needUpdate = true;
                    isForceUpdate = await IsFirmwareUpdateMandatory();
                }
            }

            return new FirmwareUpdateResult(needUpdate, isForceUpdate);
        }

        /// <summary>
        /// Packs a dotted major.minor.build string as (major &lt;&lt; 16) | (minor &lt;&lt; 8) |
        /// build and returns true only when that value is below target. For example, "1.2.3" gives
        /// 65536 + 512 + 3 = 66051, so a target of 66052 means update and 66051 does not. Null, or
        /// a part count other than three, gives false. A non-numeric part makes Convert.ToUInt32
        /// throw, and nothing here catches it.
        /// </summary>
        private bool IsUpdateNeeded(string current, uint target)
        {
            if (current == null)
            {
                return false;
            }

            string[] fwVer = current.Split('.');
            if (fwVer.Count() == 3)
            {
                uint build = Convert.ToUInt32(fwVer[2]);
                uint minor = Convert.ToUInt32(fwVer[1]);
                uint major = Convert.ToUInt32(fwVer[0]);
                uint fwVersion = (major << 16) | (minor << 8) | build;
                if (fwVersion < target)
                {
                    return true;
                }
            }
            else
            {
                return false;// if version not equals to 3 that menas it is the invalid version
            }
            return false;

        }

        /// <summary>
        /// Accepts a version only when it has three dotted parts and a major part of at least 1;
        /// only the major part is parsed. For example, "0.9.1" is rejected and "1.0.0" is accepted.
        /// </summary>
        private bool IsMcuSupported(string current, uint target)
        {
            if (current == null)
            {
                return false;
            }

            string[] fwVer = current.Split('.');
            if (fwVer.Count() == 3)
            {
                uint major = Convert.ToUInt32(fwVer[0]);
                if (major >= 0x01)
                {
                    return true;
                }
            }
            else
            {
                return false;// if version not equals to 3 that menas it is the invalid version
            }
            return false;
        }

        private Uri GetFirmwareFilenameFromAppPackage()
        {
            // App-package URI of the bundled package, used only as the copy source when the shared
            // folder lacks the package.
            return new Uri("ms-appx:///Assets/Firmware/Munkki_Encrypted_slog0_PD0x0210_ANX_ForcedAlternative_3.0.0.RELEASE.dfu");
        }

        private String GetFirmwareFilename()
        {
            // Joins folder and name with a backslash, giving the absolute path used by every
            // package read.
            return _firmwarePath + "\\" + _firmwareFilename;
        }
        /// <summary>
        /// Extract firmware version
        /// </summary>
        public async Task<string> GetFirmwareVersion()
        {
            // Returns the low MCU image version text from Dfu.FormatVersion, or an empty string
            // when the package is missing or cannot be parsed, so callers must treat empty as
            // unknown.
            try
            {
                String firmwarePath;
                StorageFile srcFile;

                firmwarePath = GetFirmwareFilename();
                srcFile = await StorageFile.GetFileFromPathAsync(firmwarePath);

                var fileBuffer = await FileIO.ReadBufferAsync(srcFile);

                var dfuFile = Dfu.Parse(fileBuffer.ToArray());

                var dfuImageLow = dfuFile.GetImage(DfuImageType.Low);
                return Dfu.FormatVersion(dfuImageLow.FileVersion);
            }
            catch (Exception e)
            {
                Tracer.Trace("Exception detected: " + e.Message);
                return String.Empty;
            }

        }

        async Task<bool> WriteFirmwareFile(StorageFolder folder, string filename, DfuImage image)
        {
            // ReplaceExisting truncates any earlier file. The method returns true whenever the
            // write completes, and exceptions propagate to the caller's catch.
            var storageFile = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

            bool status = false;
            using (var stream = await storageFile.OpenStreamForWriteAsync())
            {
                await stream.WriteAsync(image.Image, 0, image.Image.Count());
                stream.Flush();

                status = true;
            }

            return status;
        }

        public async Task<bool> IsFirmwareUpdateMandatory()
        {
            bool isMandatory = false;

            try
            {
                StorageFolder folder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(_firmwarePath);
                StorageFile storageFile = await folder.GetFileAsync(_versionsFile);
                IBuffer buffer = await Windows.Storage.FileIO.ReadBufferAsync(storageFile);
                var mandatoryFileContent = buffer.ToArray();
                var record = System.Text.Encoding.UTF8.GetString(mandatoryFileContent, 0, mandatoryFileContent.Length);
                // Lines are split on newline and each line on '|'. Only lines with exactly one
                // pipe and the exact, case-sensitive key updatetype are considered. The value is
                // parsed as an integer, so "updatetype|1" and "updatetype|01" both make the update
                // mandatory, and the first such line ends the scan.
                var recordSplittedByline = record.Split('\n');
                foreach (var item in recordSplittedByline)
                {
                    var recordSplittedByPipe = item.Split('|');
                    if ((recordSplittedByPipe.Length == 2) && (recordSplittedByPipe[0].Equals("updatetype")))
                    {
                        var mandatoryValue = recordSplittedByPipe[1];
                        int number = 0;

                        if (int.TryParse(mandatoryValue, out number) && number == 1)
                        {
                            isMandatory = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any read error, including a missing versions.inf, is only traced and leaves the
                // result false, so callers see the update as optional.
                Tracer.Trace("Exception when parsing update type: " + e.Message);
            }

            return isMandatory;
        }

        /// <summary>
        /// Functions required for writing VersionsInf file and Inf files for FW files.
        /// </summary>
        async Task<bool> WriteVersionsInf(StorageFolder folder, Dfu dfuFile, DfuImage dfuImageLow, DfuImage pdImage, DfuImage anxImage7750, DfuImage anxImage7737)
        {
            Tracer.Trace(">>>");
            bool status = false;

            var storageFile = await folder.CreateFileAsync(_versionsFile, CreationCollisionOption.ReplaceExisting);
            using (var stream = await storageFile.OpenStreamForWriteAsync())
            {
                // HwVersion is a byte field. The empty loop counts bytes up to the first zero, so
                // bytes 'A','B',0,0 decode to "AB", and a field with no zero byte is used whole.
                int HwLength = 0;
                for (HwLength = 0; HwLength < dfuFile.Prefix.HwVersion.Length && dfuFile.Prefix.HwVersion[HwLength] != 0; HwLength++)
                {
                }

                string HwVersion = Encoding.UTF8.GetString(dfuFile.Prefix.HwVersion, 0, HwLength);
                // Written as the byte's decimal value, which is what IsFirmwareUpdateMandatory
                // parses and compares with 1.
                byte UpdateType = (byte)dfuFile.Prefix.UpdateType;
                var mcuFwVersion = Dfu.FormatVersion(dfuImageLow.FileVersion);

                // Each line is key|value ended by \n, the format IsFirmwareUpdateMandatory splits
                // on. The ANX parameters are named by chip, so swapping arguments at a call site
                // would swap the written versions.
                var versions = "hwversion|" + HwVersion + "\n" +
                                "mcufwversion|" + mcuFwVersion + "\n" +
                                "pdfwversion|" + Dfu.FormatVersion(pdImage.FileVersion) + "\n" +
                                "anx7750fwversion|" + Dfu.FormatVersion(anxImage7750.FileVersion) + "\n" +
                                "anx7737fwversion|" + Dfu.FormatVersion(anxImage7737.FileVersion) + "\n";

                var updatetype = "updatetype|" + UpdateType + "\n";

                byte[] versionsBuffer = Encoding.UTF8.GetBytes(versions + updatetype);
                stream.Write(versionsBuffer, 0, versionsBuffer.Count());
                stream.Flush();
                // Writing versions.inf also stores the MCU version with SoftwareUpdateManager, so
                // every caller of this method updates that stored accessory version as a side
                // effect.
                SoftwareUpdateManager mgr = new SoftwareUpdateManager();
                // update the downloaded accessory firmware version
                mgr.UpdateAccessoryFirmareVersion(AccessoryId.Munchkin, mcuFwVersion);
                status = true;
            }

            Tracer.Trace("<<<");
            return status;
        }

        async Task<bool> WriteFirmwareInfFile(StorageFolder folder, string fwFilename, string infFilename, DfuImage image)
        {
            bool status = false;

            var storageFile = await folder.CreateFileAsync(infFilename, CreationCollisionOption.ReplaceExisting);
            using (var stream = await storageFile.OpenStreamForWriteAsync())
            {
                // Produces two lines with no trailing newline, "<fwFilename>|<FileCRC>" and
                // "encrypted|1" or "encrypted|0", e.g. "pd.dfu|<crc>\nencrypted|0".
                var infString = fwFilename + "|" + image.FileCRC + "\n" + "encrypted|" + (image.Encrypted == true ? "1" : "0");
                byte[] versionsBuffer = Encoding.UTF8.GetBytes(infString);
                stream.Write(versionsBuffer, 0, versionsBuffer.Count());

                status = true;
            }

            return status;
        }
    }
}
