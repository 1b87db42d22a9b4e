// Stand-in helper: notices the changes that a person (or another process) makes to a file or folder under the phone
// root, as the phone's own services would notice them. It polls, so no operating-system watch is held per watched
// file: the stand-ins of one process share one timer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DeviceHub.Stubs
{
    public sealed class FileWatch : IDisposable
    {
        private static readonly List<FileWatch> Watches = new List<FileWatch>();
        private static Timer _timer;
        private static int _polling;

        private readonly string _path;
        private readonly string _root;
        private readonly Action _changed;
        private string _state;

        /// <summary>Calls changed (on a thread-pool thread) each time the file, or the folder's entries, change.</summary>
        public FileWatch(string path, Action changed)
        {
            _path = path;
            _root = PhoneRoot.Path;
            _changed = changed;
            _state = State(path);
            lock (Watches)
            {
                Watches.Add(this);
                if (_timer == null) _timer = new Timer(_ => Poll(), null, 100, 100);
            }
        }

        public void Dispose()
        {
            lock (Watches)
            {
                Watches.Remove(this);
            }
        }

        private static string State(string path)
        {
            try
            {
                if (File.Exists(path)) return Entry(new FileInfo(path));
                if (!Directory.Exists(path)) return string.Empty;
                var state = new StringBuilder("dir");
                foreach (var entry in new DirectoryInfo(path).EnumerateFileSystemInfos().OrderBy(e => e.Name, StringComparer.Ordinal))
                {
                    state.Append('|').Append(entry.Name).Append(':').Append(Entry(entry));
                }
                return state.ToString();
            }
            catch (IOException)
            {
                return null;
            }
        }

        private static string Entry(FileSystemInfo entry) => (entry is FileInfo file ? file.Length : -1) + "@" + entry.LastWriteTimeUtc.Ticks;

        private static void Poll()
        {
            if (Interlocked.Exchange(ref _polling, 1) == 1) return;
            try
            {
                PollOnce();
            }
            finally
            {
                Volatile.Write(ref _polling, 0);
            }
        }

        private static void PollOnce()
        {
            List<FileWatch> watches;
            lock (Watches)
            {
                watches = Watches.ToList();
            }
            foreach (var watch in watches)
            {
                // A phone whose root is gone (a test's phone, deleted) tells nothing more.
                if (!Directory.Exists(watch._root))
                {
                    watch.Dispose();
                    continue;
                }
                var state = State(watch._path);
                if (state == null || state == watch._state) continue;
                watch._state = state;
                try
                {
                    watch._changed();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("stand-in file watch on " + watch._path + " failed: " + e);
                }
            }
        }
    }
}
