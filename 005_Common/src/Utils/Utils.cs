using Common.Models;
using Common.TreasureTag;
using System;
using Windows.ApplicationModel;
using Windows.Data.Xml.Dom;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Common.Utils
{
    /// <summary>
    /// Stateless helpers for the alert sound, toast notifications, single-byte buffer reads and the
    /// camera foreground check.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Path to folder containing audio file to be played.
        /// </summary>
        private const string AlertFolder = @"Assets\TreasureTag\Alerts";

        /// <summary>
        /// Name of audio file to be played.
        /// </summary>
        private const string AudioName = "Precious Phone.wav";

        /// <summary>
        /// The full path to the Treasure Tag registry key
        /// </summary>
        private const string TREASURE_TAG_REGISTRY_PATH = @"SOFTWARE\OEM\Nokia\TreasureTag\Tags";

        /// <summary>
        /// Play "Precious Phone.WAV" audio
        /// </summary>
        public static void PlayAudio()
        {
            // Any failure, such as a missing folder or file, is traced and swallowed, so the
            // caller never learns whether the sound played.
            try
            {
                // The element is created here and not added to any visual tree.
                var me = new MediaElement();
                me.AudioCategory = AudioCategory.BackgroundCapableMedia;

                // Each .Result blocks the calling thread until that async step completes, so the
                // folder, file and stream are ready in order before SetSource.
                StorageFolder storageFolder = Package.Current.InstalledLocation.GetFolderAsync(AlertFolder).AsTask().Result;
                StorageFile file = storageFolder.GetFileAsync(AudioName).AsTask().Result;
                var stream = file.OpenReadAsync().AsTask().Result;
                me.SetSource(stream, file.ContentType);
                me.Play();
            }
            catch (Exception ex)
            {
                Tracer.Trace(string.Format("Failed to play audio. Ex:{0}", ex), TRACE_ZONE.ALL);
            }
        }

        /// <summary>
        /// Utility method for displaying a toast
        /// </summary>
        /// <param name="content">Toast content</param>
        /// <param name="silent">If true no sound is played</param>
        /// <param name="toastNavigation">If set, when toast is displayed it will be used for navigation when app is launched by toast.</param>
        public static void ShowToast(string content, bool silent = false, string toastNavigation = null)
        {
            Tracer.Trace(">>>", TRACE_ZONE.ALL);
            try
            {
                // This template contains one text element and one image element, which is why
                // index 0 is used for both below.
                XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText01);

                XmlNodeList textNodes = toastXml.GetElementsByTagName("text");
                textNodes[0].AppendChild(toastXml.CreateTextNode(content));

                // An audio element with silent set to true on the toast root suppresses the
                // notification sound.
                if (silent == true)
                {
                    XmlElement audio = toastXml.CreateElement("audio");
                    audio.SetAttribute("silent", "true");
                    toastXml.DocumentElement.AppendChild(audio);
                }

                // The launch string is handed back to the app when it is activated from this
                // toast.
                if (toastNavigation != null)
                {
                    IXmlNode toastNode = toastXml.SelectSingleNode("/toast");
                    ((XmlElement)toastNode).SetAttribute("launch", toastNavigation);
                }

                XmlNodeList imageNodes = toastXml.GetElementsByTagName("image");
                ((XmlElement)imageNodes[0]).SetAttribute("src", "ms-appx:///Assets/SmallLogo.scale-240.png");

                var toast = new ToastNotification(toastXml);
                ToastNotificationManager.CreateToastNotifier().Show(toast);
            }
            catch (Exception ex)
            {
                // Any failure is traced and swallowed, so a toast that fails to build or show is
                // silently skipped.
                Tracer.Trace(string.Format("Failed to generate and show toast. Ex:{0}", ex), TRACE_ZONE.ALL);
            }
            Tracer.Trace("<<<", TRACE_ZONE.ALL);
        }

        /// <summary>
        /// Read the value of a byte in a buffer
        /// A bug in the Sound Cards result in an incorrect lenght on the read buffer
        /// so we need to explicitly check for the corret length
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static byte ReadByte(IBuffer buf)
        {
            // Any length other than exactly 1, including an empty buffer, yields 0, so a returned
            // 0 cannot be told apart from a real zero byte.
            if (buf.Length == 1)
            {
                var reader = DataReader.FromBuffer(buf);
                return reader.ReadByte();
            }
            return 0;
        }

        /// <summary>
        /// Whether the accessory with the provided BluetoothAddress
        /// for which the value is the key have the Camera on the foreground
        /// Check for its existence in the register of TreasureTag app whic is
        /// created when the accessory connects
        /// </summary>
        /// <param name="address">string</param>
        public static bool IsCameraOnForeground(ulong address)
        {
            Tracer.Trace("");
            DeviceHub.ServiceWrapper.DeviceHubConfig registry = new DeviceHub.ServiceWrapper.DeviceHubConfig();

            // The value name is the address in decimal, so address 0x1A2B is looked up as "6699".
            string clvalue = address.ToString();
            string val = registry.GetRegistryString(TREASURE_TAG_REGISTRY_PATH, clvalue);
            // Only an exact empty string counts as background; any other returned value is treated
            // as foreground.
            if (val == String.Empty)
            {
                Tracer.Trace("Camera in background");
                return false;
            }
            Tracer.Trace("Camera in foreground");
            return true;
        }
    }
}
