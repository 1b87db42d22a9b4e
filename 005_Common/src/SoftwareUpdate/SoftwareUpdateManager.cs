/*
 * Checks an online software repository for firmware packages for known accessories, downloads any
 * newer package, and installs it into a fixed firmware folder. CheckForUpdates selects the
 * devices, and for each one calls DiscoverFirmwareAsync and then ProcessFirmwareUpdateFile, which
 * compares the package revision with the one recorded in the application settings. Those recorded
 * revisions are stored as a key-value string keyed by the accessory id name, and
 * UpdateAccessoryFirmareVersion writes to that same store. Failures are traced and turned into
 * null results rather than thrown to the caller.
 */
using Common.Models;
using Common.Utils;
using Newtonsoft.Json;
using SoReLib.Discovery;
using SoReLib.Streaming;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Common.SoftwareUpdate
{
    public class SoftwareUpdateManager
    {

        /// <summary>
        /// Shared by CheckForUpdates, which reads FirmwareVersionsAvailable, and
        /// UpdateAccessoryFirmareVersion, which rewrites it.
        /// </summary>
        private ApplicationSettings _applicationSettings = new ApplicationSettings();

        private string GetSoftwareRepositoryUrl()
        {
            if (_applicationSettings.UseProductionSoftwareRepository)
                return "https://firmware-repository.example";
            else
                return "https://firmware-repository.example";
        }

        private string GetSoftwareRepositoryUserAgent()
        {
            return "SuotaUpdater";
        }

        private string GetFirmwareFolder()
        {
            return @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\Firmware\";
        }

        /// <summary>
        /// Passing a device limits the check to that one device. With null, every scanned device
        /// whose AccessoryId is in the accessory map is checked.
        /// </summary>
        public async Task CheckForUpdates(Common.Models.Device device = null)
        {
            Tracer.Trace(">>>");
            // Maps each supported accessory id to the hardware model name sent in the repository
            // query. Devices whose id is absent here are never checked, even when passed in
            // explicitly.
            Dictionary<AccessoryId, string> accessories = new Dictionary<AccessoryId, string>()
            {
                { AccessoryId.Munchkin, "HD-500" },
            };

            ServiceConfiguration sc = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
            var devices = DeviceParser.Scan(sc.DeviceFolder);

            List<Common.Models.Device> updateableDevices = null;

            if (device != null)
            {
                updateableDevices = new List<Common.Models.Device>(new Device[] { device });
            }
            else
            {
                updateableDevices = devices.Where(d => accessories.Keys.Contains(d.AccessoryId)).ToList();
            }

            Tracer.Trace("Updateable device count: " + updateableDevices.Count);

            // Recorded revisions, keyed by AccessoryId.ToString(). A missing key leaves
            // currentPackageRevision null, which forces a download.
            IDictionary<string, string> firmwareVersions = _applicationSettings.FirmwareVersionsAvailable.ToDictionary();

            foreach (var d in updateableDevices)
            {
                if (accessories.ContainsKey(d.AccessoryId))
                {
                    string modelName = accessories[d.AccessoryId];
                    string strAccessoryId = d.AccessoryId.ToString();
                    string currentPackageRevision = null;

                    // Removing the entry means each accessory type is checked and downloaded at
                    // most once per call, even if several scanned devices share it. A second
                    // device with the same id fails the ContainsKey test above.
                    accessories.Remove(d.AccessoryId);
                    if (firmwareVersions.ContainsKey(strAccessoryId))
                    {
                        currentPackageRevision = firmwareVersions[strAccessoryId];
                    }

                    DiscoveryResult result = await DiscoverFirmwareAsync(modelName, currentPackageRevision);
                    // Receives a null result when discovery failed. ProcessFirmwareUpdateFile then
                    // returns null without downloading.
                    string fileName = await ProcessFirmwareUpdateFile(result, currentPackageRevision, modelName, d);

                    // A non-null name means a new file was installed. Only then does a USB dock
                    // rebuild its version data and the accessory get marked as checked.
                    if (fileName != null)
                    {
                        if (d is UsbDockDevice)
                        {
                            var helper = new UsbDockFirmwareHelper();
                            await helper.ExtractVersionsData();
                        }
                        FirstTimeUse.FirmwareUpdateCheckedForAccessory(d.AccessoryId);
                    }
                }
            }

            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Queries the repository for public firmware packages of the given model. It returns the
        /// raw DiscoveryResult, or null if any exception was thrown and traced.
        /// </summary>
        public async Task<DiscoveryResult> DiscoverFirmwareAsync(string modelName, string currentPackageRevision)
        {
            try
            {
                var discoverer = new Discoverer()
                {
                    SoftwareRepositoryAlternativeBaseUrl = GetSoftwareRepositoryUrl(),
                    SoftwareRepositoryUserAgent = GetSoftwareRepositoryUserAgent()
                };

                var query = new DiscoveryQueryParameters()
                {
                    ManufacturerName = "Microsoft",
                    ManufacturerProductLine = "Accessories",
                    PackageType = "Firmware",
                    PackageClass = "Public",
                    ManufacturerHardwareModel = modelName
                };

                var discoveryParams = new DiscoveryParameters()
                {
                    Query = query
                };

                DiscoveryResult result = await discoverer.DiscoverAsync(discoveryParams);
                // The package count is only traced when every level of the result is present; the
                // result is returned either way.
                if (result != null && result.Result != null && result.Result.SoftwarePackageList != null)
                {
                    Tracer.Trace($"Found packages: {result.Result.SoftwarePackageList.Count}");
                }
                return result;
            }
            catch (Exception ex)
            {
                Tracer.Trace(ex.ToString(), TRACE_ZONE.EXCEPTION);
            }
            return null;
        }

        /// <summary>
        /// Returns the full path of the installed firmware file. It returns null when there is no
        /// usable package, when the revision already matches, or when any step throws.
        /// </summary>
        public async Task<string> ProcessFirmwareUpdateFile(DiscoveryResult result, string currentPackageRevision, string modelName, Device device)
        {
            try
            {
                // Only an HTTP 200 result with at least one package is processed, and only the
                // first package and its first file are used.
                if (result != null && (int)result.StatusCode == 200 && result.Result != null && result.Result.SoftwarePackageList.Count > 0)
                {
                    var package = result.Result.SoftwarePackageList.First();

                    if (package.Files != null && package.Files.Count > 0)
                    {
                        // A matching revision counts as a completed check, so the accessory is
                        // marked here too. No download happens in this case.
                        if (!string.IsNullOrEmpty(currentPackageRevision) && package.PackageRevision == currentPackageRevision)
                        {
                            FirstTimeUse.FirmwareUpdateCheckedForAccessory(device.AccessoryId);
                            return null;
                        }

                        var file = package.Files.First();
                        var folder = ApplicationData.Current.LocalFolder;
                        // Deletes a leftover local file of the same name before downloading.
                        // GetFileAsync throws when the file is absent, and the empty catch treats
                        // that as nothing to delete.
                        try
                        {
                            StorageFile tempFile = await folder.GetFileAsync(file.FileName);
                            if (tempFile != null)
                            {
                                await tempFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                            }
                        }
                        catch (Exception) { }

                        var tokenSource = new CancellationTokenSource();
                        // The streamer is initialized with the package file name and disposed
                        // after GetFileAsync completes. The next step then reopens that name from
                        // the local folder.
                        using (var streamer = new StorageStreamer())
                        {
                            streamer.Initialize(file.FileName);
                            Downloader downloader = new Downloader()
                            {
                                SoftwareRepositoryAlternativeBaseUrl = GetSoftwareRepositoryUrl(),
                                SoftwareRepositoryUserAgent = GetSoftwareRepositoryUserAgent()
                            };

                            DownloadProgress<DownloadProgressInfo> progress = new DownloadProgress<DownloadProgressInfo>(info => { });
                            downloader.DownloadReady += (sender, e) =>
                            {
                            };

                            await downloader.GetFileAsync(package.Id, file.FileName, streamer, tokenSource.Token, progress);
                        }

                        var tmpFile = await ApplicationData.Current.LocalFolder.GetFileAsync(file.FileName);

                        StorageFolder newFolder = await StorageFolder.GetFolderFromPathAsync(GetFirmwareFolder());
                        // For example, model "HD-500" becomes "HD-500.dfu". ReplaceExisting
                        // overwrites any earlier firmware for that model.
                        string tempName = modelName + ".dfu";
                        await tmpFile.MoveAsync(newFolder, tempName, NameCollisionOption.ReplaceExisting);
                        return GetFirmwareFolder() + tempName;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Trace(ex.ToString(), TRACE_ZONE.EXCEPTION);
            }
            return null;
        }

        /// <summary>
        /// Records the firmware version for an accessory, adding the key if absent. This is the
        /// revision CheckForUpdates later compares against repository packages.
        /// </summary>
        public void UpdateAccessoryFirmareVersion(AccessoryId accessoryId, string version)
        {
            string strAccessoryId = accessoryId.ToString();
            var firmwareVersions = _applicationSettings.FirmwareVersionsAvailable.ToDictionary();
            if (firmwareVersions.ContainsKey(strAccessoryId))
            {
                firmwareVersions[strAccessoryId] = version;
            }
            else
            {
                firmwareVersions.Add(strAccessoryId, version);
            }
            // The whole dictionary is serialized back into the settings string, so all other
            // accessories' entries are kept.
            _applicationSettings.FirmwareVersionsAvailable = firmwareVersions.ToKeyValuePairString();
        }
    }
}
