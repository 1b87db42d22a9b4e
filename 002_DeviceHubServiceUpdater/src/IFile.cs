/*
 * Implements IFile over Windows.Storage, so callers can copy files and open read, text or write
 * streams by plain path strings. FolderOf and NameOf split each path at its last backslash into
 * the folder to look up and the file name inside it. Before a write stream is made, CreateFolder
 * creates every missing folder level. CreateFileWriteStream and OpenText trace failures and return
 * null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using Windows.Storage;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace DeviceHub.ServiceUpdater
{
    public interface IFile
    {
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        Task<Stream> CreateFileWriteStream(string path);
        Task<StreamReader> OpenText(string path);
        Task<Stream> OpenRead(string path);
    }

    public class DHFile : IFile
    {
        public DHFile()
        {
            Tracer.Trace();
        }

        /// <summary>
        /// This is async void, so the caller cannot await it: the call returns before the copy
        /// ends, and errors are not passed back to the caller.
        /// </summary>
        public async void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            StorageFile source = await StorageFile.GetFileFromPathAsync(sourceFileName);
            NameCollisionOption nameCollisionOption = NameCollisionOption.FailIfExists;
            if (overwrite == true)
            {
                nameCollisionOption = NameCollisionOption.ReplaceExisting;
            }
            // The destination folder is looked up, not created, so it must already exist, unlike
            // the folder in CreateFileWriteStream.
            await source.CopyAsync(await StorageFolder.GetFolderFromPathAsync(FolderOf(destFileName)), NameOf(destFileName), nameCollisionOption);
        }

        public async Task<Stream> CreateFileWriteStream(string path)
        {
            try
            {
                var directory = await CreateFolder(FolderOf(path));
                if (directory != null)
                {
                    // With no collision option given, a file that already exists makes this throw,
                    // and the catch below turns that into null.
                    var file = await directory.CreateFileAsync(NameOf(path));
                    Stream mytextstream = await file.OpenStreamForWriteAsync();
                    return mytextstream;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Tracer.Trace(String.Format("Failed to create a stream. Exception: {0}", e.ToString()));
                return null;
            }
        }

        public async Task<StreamReader> OpenText(string path)
        {
            try
            {
                Stream mytextstream = await OpenRead(path);
                // The reader takes over the stream. A missing file, or a null stream, throws here
                // and ends in the catch, which returns null.
                StreamReader mytextreader = new StreamReader(mytextstream);
                return mytextreader;
            }
            catch (Exception e)
            {
                Tracer.Trace(String.Format("Failed to create a stream reader. Exception: {0}", e.ToString()));
                return null;
            }
        }

        public async Task<Stream> OpenRead(string path)
        {
            var file = await StorageFile.GetFileFromPathAsync(path);
            if (file != null)
            {
                Stream mytextstream = await file.OpenStreamForReadAsync();
                return mytextstream;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The folder and the name of a phone path. Phone paths use backslashes, which System.IO.Path
        /// takes for separators only on Windows.
        /// </summary>
        private static string FolderOf(string path)
        {
            // For example, "C:\Data\a.txt" gives "C:\Data". A path with no backslash falls back to
            // Path's own separator rules.
            int slash = path.LastIndexOf('\\');
            return slash < 0 ? Path.GetDirectoryName(path) : path.Substring(0, slash);
        }

        private static string NameOf(string path)
        {
            int slash = path.LastIndexOf('\\');
            // For example, "C:\Data\a.txt" gives "a.txt".
            return slash < 0 ? Path.GetFileName(path) : path.Substring(slash + 1);
        }

        public static bool FileOrFolderExists(string fullPath)
        {
            return CFileAccess.FileOrFolderExists(fullPath);
        }

        public static async Task<StorageFolder> CreateFolder(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                Tracer.Trace("ERROR. Empty folder name as argument.");
                return null;
            }
            if (FileOrFolderExists(fullPath) == false)
            {
                char slash = '\\';
                List <string> missing = new List<string>();
                string cPath = fullPath;
                do
                {
                    // Each piece keeps its leading backslash, so joining the pieces back together
                    // restores the separators. The path must reach an existing ancestor through
                    // backslashes, or LastIndexOf gives -1 and Substring throws.
                    string s = cPath.Substring(cPath.LastIndexOf(slash), cPath.Length - cPath.LastIndexOf(slash));
                    missing.Add(s);
                    cPath = cPath.Substring(0, cPath.LastIndexOf(slash));
                } while (FileOrFolderExists(cPath) == false);

                // For example, "C:\Data\A\B" with only "C:\Data" existing collects "\B" then "\A".
                // Reversed, the folders are created as "C:\Data\A" and then "C:\Data\A\B".
                missing.Reverse();

                string restoredPath = cPath;
                foreach (string piece in missing)
                {
                    restoredPath += piece;
                    bool created = CFileAccess.CreateFolder(restoredPath);
                    if (created == false)
                    {
                        // Stops at the first level that fails. Any levels already created stay in
                        // place.
                        return null;
                    }
                }
            }
            // Returns the folder whether it already existed or was just created.
            StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(fullPath);
            return folder;
        }
    }
}
