/*
 * Holds one state dictionary per Frame in memory and writes all of them to a JSON file in the
 * local folder. NavigationHelper reads and writes these dictionaries directly, and the lock on
 * FrameStates guards the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.Common
{
    /// <summary>
    /// Keeps the pages' saved state per frame for the session, and writes it to the app's local
    /// folder when the app is suspended.
    /// </summary>
    internal static class SuspensionManager
    {
        private const string SessionStateFilename = "_sessionState.json";

        private static readonly Dictionary<Frame, Dictionary<string, object>> FrameStates = new Dictionary<Frame, Dictionary<string, object>>();

        public static Dictionary<string, object> SessionStateForFrame(Frame frame)
        {
            lock (FrameStates)
            {
                Dictionary<string, object> state;
                if (frame == null)
                {
                    // A null frame gets a fresh dictionary that is never stored, so whatever is
                    // written to it is dropped.
                    return new Dictionary<string, object>();
                }
                if (!FrameStates.TryGetValue(frame, out state))
                {
                    state = new Dictionary<string, object>();
                    FrameStates.Add(frame, state);
                }
                return state;
            }
        }

        public static async Task SaveAsync()
        {
            string text;
            lock (FrameStates)
            {
                // Only the dictionaries are written, not their Frame keys, so the file does not
                // record which frame each came from.
                var session = new List<Dictionary<string, object>>(FrameStates.Values);
                // Serializing under the lock keeps the map from changing mid-read. The file is
                // written after the lock is released because await is not allowed inside a lock.
                text = JsonConvert.SerializeObject(session);
            }
            // ReplaceExisting overwrites the file of the previous session.
            var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(SessionStateFilename, CreationCollisionOption.ReplaceExisting);
            using (var stream = await file.OpenStreamForWriteAsync())
            using (var writer = new StreamWriter(stream))
            {
                await writer.WriteAsync(text);
            }
        }
    }
}
