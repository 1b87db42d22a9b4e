/*
 * Register TestTask from the app side, wait for its registration to be written, then run it as the
 * task host would, with a trigger file waiting in its OEM trigger folder. The test then checks
 * that the run deletes that trigger file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Utils;
using General.Background;
using Newtonsoft.Json.Linq;
using Windows.ApplicationModel.Background;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>003's test task: registered from the app, run by the task host on its OEM trigger.</summary>
    public class GeneralBackgroundTests : PhoneTest
    {
        [Fact]
        public async Task TestTaskRegistersAndConsumesItsTriggerFile()
        {
            // Registration is done as the app, not as a background task; the flag is set back in
            // finally even if Register throws.
            Helper.IsBackgroundTask = false;
            try
            {
                TestTask.Register();
            }
            finally
            {
                Helper.IsBackgroundTask = true;
            }

            var registrationFile = Path.Combine(Root, "AppData", "BackgroundTasks", "DH4-TestTask.json");
            // The registration file appears asynchronously, so it is polled every 50 ms up to 400
            // times, about 20 seconds, before the assertion reads it.
            for (var i = 0; i < 400 && !File.Exists(registrationFile); i++) await Task.Delay(50);
            Assert.Equal(typeof(TestTask).FullName, (string)JObject.Parse(File.ReadAllText(registrationFile))["TaskEntryPoint"]);

            // The trigger folder is named after the task's full type name, and the file holds
            // key|value lines naming an OEM event.
            var trigger = Write(@"c:\Data\SharedData\OEM\Public\Nokia\DeviceHub\OemTriggers\General.Background.TestTask\trigger1", "eventname|oemevent\n");
            var registration = (BackgroundTaskRegistration)BackgroundTaskRegistration.AllTasks.Values.Single(t => t.Name == "DH4-TestTask");

            await new BackgroundTaskInstance(registration, null).RunAsync(new TestTask());

            // Running the task consumed its trigger: the file is gone.
            Assert.False(File.Exists(trigger));
        }
    }
}
