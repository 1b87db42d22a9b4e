/*
 * Looks up a trigger payload for a background task by reading a file from a folder named after a
 * type, parsing it into key/value details, and caching the result per task instance. ForTask
 * checks the static cache first, then lists the folder, reads the last listed file, deletes it and
 * builds a trigger from the parsed details. A null result is not cached, so a later call for the
 * same task looks at the folder again. Reset empties the cache shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Windows.ApplicationModel.Background;
using Windows.Storage;
using DeviceHub.ServiceWrapper;
using System.Linq.Expressions;

namespace Common.Utils
{
    public class OemTrigger
    {
        /// <summary>
        /// Shared by every call to ForTask; entries stay until Reset runs.
        /// </summary>
        static readonly IDictionary<IBackgroundTaskInstance, OemTrigger> _triggers = new Dictionary<IBackgroundTaskInstance, OemTrigger>();

        protected OemTrigger(IDictionary<string, string> triggerDetails)
        {
            TriggerDetails = triggerDetails;
        }

        public IDictionary<string, string> TriggerDetails { get; private set; }

        public static async void Test()
        {
            var fileUri = new Uri("ms-appx:///Assets/nightmode.json");
            var file = await StorageFile.GetFileFromApplicationUriAsync(fileUri);
            using (var sourceStream = await file.OpenStreamForReadAsync())
            {

            }
        }

        public static OemTrigger ForTask(IBackgroundTaskInstance taskInstance, Type type)
        {
            Tracer.Trace(String.Format(">>>Need trigger for task {0} of type {1} ", taskInstance, type));

            if (_triggers.ContainsKey(taskInstance))
            {
                Tracer.Trace(String.Format("<<<Found cached trigger: {0}", _triggers[taskInstance]));
                return _triggers[taskInstance];
            }

            var folderPath = "c:\\Data\\SharedData\\OEM\\Public\\Nokia\\DeviceHub\\OemTriggers\\" + type.FullName; 
            Tracer.Trace("About to call CFileAccess.EnumFilesInFolder");
            // The enumeration result is a semicolon-separated list; empty content splits into one
            // empty string, so files.Length is 1, not 0, and the else branch handles it.
            string[] files = CFileAccess.EnumFilesInFolder("c:\\Data\\SharedData\\OEM\\Public\\Nokia\\DeviceHub\\OemTriggers\\" + type.FullName).Content.Split(new char[] { ';' }); 

            Tracer.Trace(String.Format("{0} trigger files found", files.Length));

            IDictionary<string, string> triggerDetails = null;
            if (files.Length > 0 && !String.IsNullOrEmpty(files[0]))
            {
                // With content "a.txt;b.txt" only b.txt, the last entry, is read; earlier entries
                // are left in place.
                var triggerFile = folderPath + "\\" + files[files.Length - 1];
                Tracer.Trace(String.Format("Reading {0}", triggerFile));

                var fileResult = CFileAccess.ReadFile(triggerFile);

                if (fileResult.Success)
                {
                    using (StreamWriter writer = new StreamWriter(new MemoryStream()))
                    {
                        Tracer.Trace("File result content: " + fileResult.Content);
                        triggerDetails = DeviceStateEventParser.Parse(fileResult.Content);
                    }
                }
                else
                {
                    Tracer.Trace("Unable to read file!");
                }

                // The file is removed whether or not the read succeeded; a failed delete is only
                // traced.
                try
                {
                    Tracer.Trace("deleting trigger file");
                    CFileAccess.RemoveFile(triggerFile);
                }
                catch (Exception ex)
                {
                    Tracer.Trace("Trigger file delete failed. Exception: " + ex.Message);
                }
            }
            else
            {
                Tracer.Trace("Files length: " + files.Length.ToString());
                if (files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        Tracer.Trace("Files[" + i.ToString() + "]: " + files[i]);
                    }
                }
            }

            // Nothing is added to the cache on this path, so a failed lookup is retried on the
            // next call for the same task.
            if (triggerDetails == null)
            {
                Tracer.Trace("<<<No trigger details found. Returning null.");
                return null;
            }

            OemTrigger trigger = new OemTrigger(triggerDetails);
            _triggers.Add(taskInstance, trigger);
            Tracer.Trace("<<<");
            return trigger;
        }

        public static void Reset()
        {
            _triggers.Clear();
        }
    }
}
