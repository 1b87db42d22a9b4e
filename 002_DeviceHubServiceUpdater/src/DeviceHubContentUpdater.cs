using System;
using System.IO;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Storage;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.ServiceUpdater
{
    /// <summary>
    /// The service content: the app package ships it encoded under Service\ with the service's
    /// file name, and an update decodes it into the service folder that the service configuration
    /// names. Its version is the app package's; the installed version is kept in a file beside the
    /// installed service.
    /// </summary>
    public class DeviceHubContentUpdater
    {
        private const string PackagedContentFolder = "Service\\";
        private const string InstalledVersionFileName = "ServiceVersion.txt";

        private readonly IEncoder _encoder;
        private readonly IFile _file;

        public DeviceHubContentUpdater(IEncoder encoder, IFile file)
        {
            _encoder = encoder;
            _file = file;
        }

        public static string PackagedVersion
        {
            get
            {
                PackageVersion version = Package.Current.Id.Version;
                return String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
            }
        }

        public static string ServicePath(ServiceConfiguration configuration)
        {
            return configuration.SvcFolder.TrimEnd('\\') + "\\" + configuration.SvcDll;
        }

        private static string InstalledVersionPath(ServiceConfiguration configuration)
        {
            return configuration.SvcFolder.TrimEnd('\\') + "\\" + InstalledVersionFileName;
        }

        public async Task<bool> IsContentPackaged(ServiceConfiguration configuration)
        {
            IStorageItem content = await Package.Current.InstalledLocation.TryGetItemAsync(PackagedContentFolder + configuration.SvcDll);
            return content != null;
        }

        /// <summary>
        /// Returns null when no version was installed, or when its file cannot be read.
        /// </summary>
        public async Task<string> GetInstalledVersion(ServiceConfiguration configuration)
        {
            string versionPath = InstalledVersionPath(configuration);
            if (!CFileAccess.FileOrFolderExists(versionPath))
            {
                return null;
            }
            using (StreamReader reader = await _file.OpenText(versionPath))
            {
                return reader == null ? null : (await reader.ReadToEndAsync()).Trim();
            }
        }

        /// <summary>
        /// An update is needed when the package carries service content of another version than the
        /// installed one.
        /// </summary>
        public async Task<bool> IsUpdateNeeded(ServiceConfiguration configuration)
        {
            if (!await IsContentPackaged(configuration))
            {
                Tracer.Trace("The app package carries no service content.");
                return false;
            }

            string installedVersion = await GetInstalledVersion(configuration);
            Tracer.Trace(String.Format("Packaged service content: {0}, installed: {1}", PackagedVersion, installedVersion ?? "none"));
            return installedVersion != PackagedVersion;
        }

        /// <summary>
        /// Decodes the packaged content over the installed service file. On failure the partly
        /// written file is removed and false is returned.
        /// </summary>
        public async Task<bool> CopyContent(ServiceConfiguration configuration)
        {
            Tracer.Trace(">>>");
            string servicePath = ServicePath(configuration);
            try
            {
                StorageFile content = await Package.Current.InstalledLocation.GetFileAsync(PackagedContentFolder + configuration.SvcDll);
                // The write stream cannot be created over an existing file, so the old one goes first.
                CFileAccess.RemoveFile(servicePath);
                using (Stream input = await content.OpenStreamForReadAsync())
                using (Stream output = await _file.CreateFileWriteStream(servicePath))
                {
                    if (output == null)
                    {
                        Tracer.Trace("No stream to write the service file " + servicePath);
                        return false;
                    }
                    _encoder.Decode(input, output);
                }
            }
            catch (Exception e)
            {
                Tracer.Trace(String.Format("Copying the service content failed. Exception: {0}", e.Message));
                CFileAccess.RemoveFile(servicePath);
                return false;
            }

            Tracer.Trace("<<<");
            return true;
        }

        public async Task<bool> SetInstalledVersion(ServiceConfiguration configuration)
        {
            string versionPath = InstalledVersionPath(configuration);
            CFileAccess.RemoveFile(versionPath);
            using (Stream output = await _file.CreateFileWriteStream(versionPath))
            {
                if (output == null)
                {
                    return false;
                }
                using (StreamWriter writer = new StreamWriter(output))
                {
                    await writer.WriteAsync(PackagedVersion);
                }
            }
            return true;
        }
    }
}
