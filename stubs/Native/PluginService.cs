// Stand-in for the phone's plug-in service host, as its native component DeviceHub_ServiceUpdateRT.PluginService
// shows it to the updater (002 PluginServiceHost): a client registers with the host, which loads and unloads
// services by id from a path and says whether the phone must restart. Codes are Win32 error codes, 0 for success.
// The host keeps its state under the phone root, folder service/plugins:
//   stopped      a person writes it to play a phone whose plug-in service host is not running: every call answers
//                ERROR_SERVICE_NOT_ACTIVE (1062);
//   <id>.path    the path (a phone path) that the service <id> was last loaded from;
//   <id>.loaded  present while the service is loaded;
//   reboot       present while the phone must restart: a service configuration was updated while a service was
//                loaded, and the loaded service takes it at the next start. Reboot prints "reboot" and clears it.
// A registration belongs to the client that made it (this instance), as a connection to the host does. Loading
// needs a file at the path that is a loadable image (it starts with "MZ"), as the phone's loader does.
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DeviceHub.Stubs;

namespace DeviceHub_ServiceUpdateRT
{
    public sealed class PluginService
    {
        private const int Success = 0;
        private const int ErrorFileNotFound = 2;
        private const int ErrorBadExeFormat = 193;
        private const int ErrorServiceDoesNotExist = 1060;
        private const int ErrorServiceNotActive = 1062;

        private bool _registered;

        private static string Folder => PhoneRoot.Folder("service", "plugins");

        private static bool Stopped => File.Exists(Path.Combine(Folder, "stopped"));

        private static string RebootFile => Path.Combine(Folder, "reboot");

        private static string PathFile(string id) => Path.Combine(Folder, id + ".path");

        private static string LoadedFile(string id) => Path.Combine(Folder, id + ".loaded");

        public int Register()
        {
            if (Stopped) return ErrorServiceNotActive;
            _registered = true;
            return Success;
        }

        public int UnRegister()
        {
            if (Stopped) return ErrorServiceNotActive;
            _registered = false;
            return Success;
        }

        public int IsRegistered()
        {
            return !Stopped && _registered ? Success : ErrorServiceNotActive;
        }

        public void Close()
        {
            _registered = false;
        }

        public int GetServicePath(string guid, out string path)
        {
            path = string.Empty;
            if (Stopped) return ErrorServiceNotActive;
            if (!File.Exists(PathFile(guid))) return ErrorServiceDoesNotExist;
            path = File.ReadAllText(PathFile(guid));
            return Success;
        }

        public int IsServiceLoaded(string guid, out int isLoaded)
        {
            isLoaded = 0;
            if (Stopped) return ErrorServiceNotActive;
            isLoaded = File.Exists(LoadedFile(guid)) ? 1 : 0;
            return Success;
        }

        public int LoadService(string guid, string path)
        {
            if (Stopped) return ErrorServiceNotActive;
            var local = PhoneRoot.Map(path);
            if (!File.Exists(local)) return ErrorFileNotFound;
            var header = new byte[2];
            using (var image = File.OpenRead(local))
            {
                if (image.Read(header, 0, 2) < 2 || Encoding.ASCII.GetString(header) != "MZ") return ErrorBadExeFormat;
            }
            File.WriteAllText(PathFile(guid), path);
            File.WriteAllText(LoadedFile(guid), string.Empty);
            return Success;
        }

        public int UnloadService(string guid)
        {
            if (Stopped) return ErrorServiceNotActive;
            if (!File.Exists(LoadedFile(guid))) return ErrorServiceNotActive;
            File.Delete(LoadedFile(guid));
            return Success;
        }

        public int UpdateServiceConfig()
        {
            if (Stopped || !_registered) return ErrorServiceNotActive;
            if (Directory.GetFiles(Folder, "*.loaded").Any()) File.WriteAllText(RebootFile, string.Empty);
            return Success;
        }

        public bool IsRebootNeeded()
        {
            return File.Exists(RebootFile);
        }

        public int Reboot()
        {
            PhoneRoot.Print("reboot");
            File.Delete(RebootFile);
            return Success;
        }

        public void Sleep(int milisec)
        {
            Thread.Sleep(milisec);
        }
    }
}
