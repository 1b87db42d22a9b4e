// Stand-in for the platform's Windows.Storage: files and folders are real files under the phone root
// (DeviceHub.Stubs.PhoneRoot); ms-appx:/// is the program's own output folder; ms-appdata:///local/ and
// ApplicationData.LocalFolder are a folder under the phone root; LocalSettings persist there as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeviceHub.Stubs;
using Windows.Foundation;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
        OpenIfExists = 3,
    }

    public enum NameCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        FailIfExists = 2,
    }

    public enum StorageDeleteOption
    {
        Default = 0,
        PermanentDelete = 1,
    }

    public enum FileAccessMode
    {
        Read = 0,
        ReadWrite = 1,
    }

    public interface IStorageItem
    {
        string Name { get; }
        string Path { get; }
    }

    public sealed class StorageFolder : IStorageItem
    {
        internal StorageFolder(string localPath)
        {
            LocalPath = localPath;
        }

        internal string LocalPath { get; }

        public string Name => global::System.IO.Path.GetFileName(LocalPath.TrimEnd('/'));

        public string Path => LocalPath;

        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return AsyncOperation<StorageFolder>.Run(() =>
            {
                var local = PhoneRoot.Map(path);
                if (!Directory.Exists(local)) throw new FileNotFoundException("The system cannot find the folder specified.", path);
                return Task.FromResult(new StorageFolder(local));
            });
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return AsyncOperation<StorageFile>.Run(() =>
            {
                var local = Combine(name);
                if (!File.Exists(local)) throw new FileNotFoundException("The system cannot find the file specified.", name);
                return Task.FromResult(new StorageFile(local));
            });
        }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name)
        {
            return AsyncOperation<StorageFolder>.Run(() =>
            {
                var local = Combine(name);
                if (!Directory.Exists(local)) throw new FileNotFoundException("The system cannot find the folder specified.", name);
                return Task.FromResult(new StorageFolder(local));
            });
        }

        public IAsyncOperation<IStorageItem> TryGetItemAsync(string name)
        {
            return AsyncOperation<IStorageItem>.Run(() =>
            {
                var local = Combine(name);
                IStorageItem item = File.Exists(local) ? new StorageFile(local) : Directory.Exists(local) ? new StorageFolder(local) : null;
                return Task.FromResult(item);
            });
        }

        public IAsyncOperation<StorageFile> CreateFileAsync(string name, CreationCollisionOption option = CreationCollisionOption.FailIfExists)
        {
            return AsyncOperation<StorageFile>.Run(() =>
            {
                // The folder is created here if it is missing, so creating a file in a folder that
                // has been deleted still succeeds; on the platform a StorageFolder whose folder is
                // gone makes CreateFileAsync fail.
                Directory.CreateDirectory(LocalPath);
                var local = Combine(name);
                if (File.Exists(local))
                {
                    switch (option)
                    {
                        case CreationCollisionOption.FailIfExists:
                            throw new IOException("Cannot create a file when that file already exists.");
                        case CreationCollisionOption.ReplaceExisting:
                            File.WriteAllBytes(local, new byte[0]);
                            break;
                        case CreationCollisionOption.GenerateUniqueName:
                            local = UniqueName(local);
                            File.WriteAllBytes(local, new byte[0]);
                            break;
                    }
                }
                else
                {
                    File.WriteAllBytes(local, new byte[0]);
                }
                return Task.FromResult(new StorageFile(local));
            });
        }

        public IAsyncOperation<StorageFolder> CreateFolderAsync(string name, CreationCollisionOption option = CreationCollisionOption.FailIfExists)
        {
            return AsyncOperation<StorageFolder>.Run(() =>
            {
                var local = Combine(name);
                if (Directory.Exists(local))
                {
                    if (option == CreationCollisionOption.FailIfExists) throw new IOException("Cannot create a folder when that folder already exists.");
                    if (option == CreationCollisionOption.ReplaceExisting) Directory.Delete(local, true);
                    if (option == CreationCollisionOption.GenerateUniqueName) local = UniqueName(local);
                }
                Directory.CreateDirectory(local);
                return Task.FromResult(new StorageFolder(local));
            });
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            return AsyncOperation<IReadOnlyList<StorageFile>>.Run(() =>
                Task.FromResult<IReadOnlyList<StorageFile>>(Directory.GetFiles(LocalPath).OrderBy(f => f, StringComparer.Ordinal).Select(f => new StorageFile(f)).ToList()));
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync(CommonFileQuery query)
        {
            return GetFilesAsync();
        }

        internal string Combine(string name) => global::System.IO.Path.Combine(LocalPath, name.Replace('\\', '/'));

        internal static string UniqueName(string local)
        {
            var dir = global::System.IO.Path.GetDirectoryName(local);
            var stem = global::System.IO.Path.GetFileNameWithoutExtension(local);
            var ext = global::System.IO.Path.GetExtension(local);
            for (var i = 2; ; i++)
            {
                var candidate = global::System.IO.Path.Combine(dir, stem + " (" + i + ")" + ext);
                if (!File.Exists(candidate) && !Directory.Exists(candidate)) return candidate;
            }
        }
    }

    public sealed class StorageFile : IStorageItem
    {
        internal StorageFile(string localPath)
        {
            LocalPath = localPath;
        }

        internal string LocalPath { get; }

        public string Name => global::System.IO.Path.GetFileName(LocalPath);

        public string Path => LocalPath;

        /// <summary>
        /// Only these three extensions are known, and every other extension gives
        /// application/octet-stream; the platform instead reports the MIME type registered for the
        /// file's extension.
        /// </summary>
        public string ContentType => global::System.IO.Path.GetExtension(LocalPath).ToLowerInvariant() switch
        {
            ".wav" => "audio/wav",
            ".mp3" => "audio/mpeg",
            ".png" => "image/png",
            _ => "application/octet-stream",
        };

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return AsyncOperation<StorageFile>.Run(() => Task.FromResult(Existing(PhoneRoot.Map(path), path)));
        }

        /// <summary>ms-appx:/// is the program's output folder; ms-appdata:///local/ the app's local folder.</summary>
        public static IAsyncOperation<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            return AsyncOperation<StorageFile>.Run(() => Task.FromResult(Existing(ApplicationData.LocalPathOf(uri), uri.ToString())));
        }

        private static StorageFile Existing(string local, string name)
        {
            if (!File.Exists(local)) throw new FileNotFoundException("The system cannot find the file specified.", name);
            return new StorageFile(local);
        }

        public IAsyncOperation<StorageFile> CopyAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return AsyncOperation<StorageFile>.Run(() =>
            {
                var target = Target(destinationFolder, desiredNewName, option);
                File.Copy(LocalPath, target, true);
                return Task.FromResult(new StorageFile(target));
            });
        }

        public IAsyncAction MoveAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            // This object keeps its old LocalPath after the move, so its Path, Name and later
            // opens still point to where the file used to be; on the platform the moved
            // StorageFile takes on its new location.
            return AsyncAction.FromTask(Task.Run(() => File.Move(LocalPath, Target(destinationFolder, desiredNewName, option), true)));
        }

        private static string Target(StorageFolder folder, string name, NameCollisionOption option)
        {
            var target = folder.Combine(name);
            if (File.Exists(target))
            {
                if (option == NameCollisionOption.FailIfExists) throw new IOException("Cannot create a file when that file already exists.");
                if (option == NameCollisionOption.GenerateUniqueName) target = StorageFolder.UniqueName(target);
            }
            return target;
        }

        public IAsyncAction DeleteAsync(StorageDeleteOption option)
        {
            // The option is ignored and the file is always deleted outright; on the platform, only
            // PermanentDelete always deletes outright, and Default may send the file to the
            // recycle bin instead.
            return AsyncAction.FromTask(Task.Run(() => File.Delete(LocalPath)));
        }

        public StorageItemContentProperties Properties => new StorageItemContentProperties();

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            return AsyncOperation<BasicProperties>.Run(() => Task.FromResult(new BasicProperties((ulong)new FileInfo(LocalPath).Length)));
        }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode mode)
        {
            return AsyncOperation<IRandomAccessStream>.Run(() => Task.FromResult<IRandomAccessStream>(new RandomAccessStream(
                new FileStream(LocalPath, mode == FileAccessMode.Read ? FileMode.Open : FileMode.OpenOrCreate, mode == FileAccessMode.Read ? FileAccess.Read : FileAccess.ReadWrite, FileShare.ReadWrite))));
        }

        public IAsyncOperation<IRandomAccessStream> OpenReadAsync()
        {
            return OpenAsync(FileAccessMode.Read);
        }
    }

    public static class FileIO
    {
        public static IAsyncOperation<IBuffer> ReadBufferAsync(StorageFile file)
        {
            return AsyncOperation<IBuffer>.Run(async () => (IBuffer)new Streams.Buffer(await File.ReadAllBytesAsync(file.LocalPath)));
        }

        public static IAsyncAction WriteBytesAsync(StorageFile file, byte[] buffer)
        {
            return AsyncAction.FromTask(File.WriteAllBytesAsync(file.LocalPath, buffer));
        }
    }
}

namespace Windows.Storage.FileProperties
{
    public sealed class StorageItemContentProperties
    {
        /// <summary>
        /// This always returns an empty MusicProperties and reads nothing from the file; the
        /// platform fills it from the sound file's tags, such as title, artist and duration.
        /// </summary>
        public IAsyncOperation<MusicProperties> GetMusicPropertiesAsync() => AsyncOperation<MusicProperties>.FromResult(new MusicProperties());
    }

    /// <summary>Nothing of a sound file's tags is read by the parts.</summary>
    public sealed class MusicProperties
    {
    }

    public sealed class BasicProperties
    {
        internal BasicProperties(ulong size)
        {
            Size = size;
        }

        public ulong Size { get; }
    }
}

namespace Windows.Storage.Search
{
    public enum CommonFileQuery
    {
        DefaultQuery = 0,
    }
}

namespace System.IO
{
    using global::Windows.Storage;

    /// <summary>The platform's extension methods that open a StorageFile as a .NET stream.</summary>
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this StorageFile file)
        {
            return Task.Run(() => (Stream)new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        public static Task<Stream> OpenStreamForWriteAsync(this StorageFile file)
        {
            return Task.Run(() => (Stream)new FileStream(file.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite));
        }
    }
}
