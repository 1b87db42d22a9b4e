// Stand-in helper: the phone's storage. Every path the parts name (c:\Data\..., the app's local folder and
// settings, the registry values behind the native components) lives under one folder on this machine:
// DEVICEHUB_PHONE_ROOT, default ./phone under the current directory. Whatever the phone would show outside
// the page (toast, tile, dialog, GATT write, sound, launch) is printed as one line on standard output.
using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DeviceHub.TaskHost")]

namespace DeviceHub.Stubs
{
    public static class PhoneRoot
    {
        public static string Path
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("DEVICEHUB_PHONE_ROOT");
                return global::System.IO.Path.GetFullPath(string.IsNullOrEmpty(root) ? global::System.IO.Path.Combine(Directory.GetCurrentDirectory(), "phone") : root);
            }
        }

        /// <summary>Maps a phone path such as c:\Data\x\y to root/c/Data/x/y; a relative path lands under the root.</summary>
        public static string Map(string phonePath)
        {
            if (phonePath == null) throw new ArgumentNullException(nameof(phonePath));
            var path = phonePath.Replace('\\', '/');
            if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
            {
                path = char.ToLowerInvariant(path[0]) + "/" + path.Substring(2).TrimStart('/');
            }
            else if (path.StartsWith(Path + "/", StringComparison.Ordinal) || path == Path)
            {
                return path;
            }
            return global::System.IO.Path.Combine(Path, path.TrimStart('/'));
        }

        /// <summary>A folder under the root, created on first use.</summary>
        public static string Folder(params string[] parts)
        {
            var folder = global::System.IO.Path.Combine(Path, global::System.IO.Path.Combine(parts));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static readonly object PrintLock = new object();

        /// <summary>One line on standard output for what the phone shows outside the page.</summary>
        public static void Print(string line)
        {
            lock (PrintLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
