/*
 * Checks that the tile generators return a device's nickname and an image URI whose file actually
 * exists in local state. It also checks that OemTrigger reads a task's trigger file once, deletes
 * it and caches the result per instance.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;
using Common.TreasureTag;
using Common.Utils;
using Windows.ApplicationModel.Background;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>Tile content of a device, and the OEM trigger files that start the background tasks.</summary>
    public class TileAndTriggerTests : PhoneTest
    {
        /// <summary>
        /// Each task gets a subfolder here, named after its full type name.
        /// </summary>
        private const string TriggerFolder = @"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\OemTriggers\";

        private string LocalFile(Uri uri) => Path.Combine(Root, "AppData", "LocalState", Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/').Substring("local/".Length));

        [Fact]
        public async Task DeviceTileShowsNicknameAndComposedImage()
        {
            const ulong address = 0x001a7d0000e1;
            SettingsFactory.ForDevice(address).NickName = "Guru";

            // With the flag true and 15 as the last argument, the image name carries "Connected"
            // and "BatteryLow20".
            var content = await new CommonTileContentGenerator().GenerateTileContent(address, AccessoryId.Bh121, true, 15);

            Assert.Equal("Guru", content.TileText);
            Assert.EndsWith("Bh121_Connected_BatteryLow20_None.png", content.TileImageUri.ToString());
            Assert.True(File.Exists(LocalFile(content.TileImageUri)));
        }

        [Fact]
        public async Task TagTileShowsMuteAndIcon()
        {
            const ulong address = 0x001a7d0000e2;
            var settings = SettingsFactory.ForDevice(address);
            settings.NickName = "Keys";
            // Silent alert puts "Muted" in the image URI, and the Keys icon puts "Keys" there too.
            settings.AlertLevel = AlertLevel.SilentAlert;
            settings.TagIcon = TagIconType.Keys;

            var content = await new TreasureTagTileGenerator().GenerateTileContent(address, AccessoryId.TreasureTag, false, 100);

            Assert.Equal("Keys", content.TileText);
            Assert.Contains("Muted", content.TileImageUri.ToString());
            Assert.Contains("Keys", content.TileImageUri.ToString());
            Assert.True(File.Exists(LocalFile(content.TileImageUri)));
        }

        /// <summary>
        /// Empty, since only its full name is used, to pick the trigger subfolder.
        /// </summary>
        private sealed class Task1
        {
        }

        [Fact]
        public void OemTriggerFileIsReadOnceAndConsumed()
        {
            var file = Write(TriggerFolder + typeof(Task1).FullName + @"\event1", "eventname|btdeviceevent\nbtaddress|00:1a:7d:00:00:01\n");
            var instance = new BackgroundTaskInstance(null, null);

            var trigger = OemTrigger.ForTask(instance, typeof(Task1));

            Assert.Equal("btdeviceevent", trigger.TriggerDetails["eventname"]);
            // Reading consumes the file.
            Assert.False(File.Exists(file));
            // A second call with the same instance returns the cached object.
            Assert.Same(trigger, OemTrigger.ForTask(instance, typeof(Task1)));
            // A new instance finds nothing, because the file is already gone.
            Assert.Null(OemTrigger.ForTask(new BackgroundTaskInstance(null, null), typeof(Task1)));
        }
    }
}
