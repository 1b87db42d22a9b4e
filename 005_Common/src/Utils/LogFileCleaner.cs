/*
 * Deletes extra log files from a fixed shared folder while keeping the two active logs, and
 * reports progress through a static callback. CleanAllLogFiles lists the folder, filters by name,
 * then deletes one file at a time, sending the same Status instance after each step.
 */
using Windows.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage.Search;

namespace Common.Utils
{
    public class Status
    {
        public int Index { get; set; }
        public int Count { get; set; }
        public string Message { get; set; }
    }

    public class LogFileCleaner
    {
        /// <summary>
        /// Static, so one subscriber receives progress from every call; the Status object is reused
        /// and mutated, so copy it to keep a snapshot.
        /// </summary>
        public static Action<Status> StatusUpdated { get; set; }

        public static async Task CleanAllLogFiles()
        {
            Tracer.Trace(">>>");
            Status status = new Status {Message = "Getting files..."};

            if (StatusUpdated != null)
            {
                StatusUpdated(status);
            }
                              
            var publicFolder = await StorageFolder.GetFolderFromPathAsync(@"c:\Data\SharedData\OEM\Public\");
            // GetFilesAsync lists only the folder's top level; subfolders are not searched.
            IReadOnlyList<StorageFile> files = await publicFolder.GetFilesAsync();
            // A lowercase substring test, so devicehub.log.1 is also collected; the exact active
            // names are removed below, leaving only such copies to delete.
            List<StorageFile> logFilesList = files.Where(i => i.Name.ToLower().Contains("devicehub_app.log") || i.Name.ToLower().Contains("devicehub.log")).ToList();
            StorageFile devicehubLogFile = files.FirstOrDefault(i => i.Name.ToLower() == "devicehub.log");
            StorageFile devicehubAppLogFile = files.FirstOrDefault(i => i.Name.ToLower() == "devicehub_app.log");

            if (null != devicehubLogFile)
            {
                logFilesList.Remove(devicehubLogFile);
            }

            if (null != devicehubAppLogFile)
            {
                logFilesList.Remove(devicehubAppLogFile);
            }

            string dbgMessage = string.Format("About to delete {0} files...", logFilesList.Count);
            status.Message = dbgMessage;
            status.Index = 0;
            status.Count = logFilesList.Count;

            if (StatusUpdated != null)
            {
                StatusUpdated(status);
            }

            Tracer.Trace(dbgMessage);

            foreach (var logFile in logFilesList)
            {
                try
                {
                    // Index goes up before the delete, so it runs from 1 to Count and still
                    // advances when a delete fails.
                    status.Index++;
                    status.Message = "Deleting...";
                    if (StatusUpdated != null)
                        StatusUpdated(status);
                    await logFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
                catch (Exception ex)
                {
                    // A failed delete is reported and traced, and the loop carries on with the
                    // next file.
                    dbgMessage = string.Format("Could not delete file {0}", logFile.Name);
                    status.Message = dbgMessage;
                    if (StatusUpdated != null)
                        StatusUpdated(status);
                    Tracer.Trace(dbgMessage + " Exception: " + ex, TRACE_ZONE.EXCEPTION);
                }
            }


            // Count and Index go back to zero with the final Done message.
            status.Message = "Done";
            status.Count = 0;
            status.Index = 0;

            if (StatusUpdated != null)
            {
                StatusUpdated(status);
            }
            Tracer.Trace("<<<");

        }
    }
}
