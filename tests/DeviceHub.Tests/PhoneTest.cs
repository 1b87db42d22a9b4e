using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceHub.Tests
{
    /// <summary>Each test runs on a fresh, empty phone root of its own.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected PhoneTest()
        {
            Root = Path.Combine(Path.GetTempPath(), "devicehub-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("DEVICEHUB_PHONE_ROOT", Root);
            // The app keeps the phone's position, or its refusal, for 15 seconds: this phone is asked afresh, not
            // answered with what an earlier test's phone said in this one test process.
            typeof(Common.Utils.Helper).GetField("locationLastUpdate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
        }

        protected string Root { get; }

        /// <summary>Writes a file under the phone root; phonePath may be a phone path such as c:\Data\x.</summary>
        protected string Write(string phonePath, string content)
        {
            var local = DeviceHub.Stubs.PhoneRoot.Map(phonePath);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, content);
            return local;
        }

        /// <summary>The person waits a while.</summary>
        protected static Action Wait(int milliseconds) => () => System.Threading.Thread.Sleep(milliseconds);

        /// <summary>The page on the phone's screen, when it is a T.</summary>
        protected static T OnScreen<T>() where T : class => (Windows.UI.Xaml.Window.Current.Content as Windows.UI.Xaml.Controls.Frame)?.Content as T;

        /// <summary>The person waits until the phone shows what the condition asks for (at most twenty seconds).</summary>
        protected static Action Until(Func<bool> condition) => () =>
        {
            for (var waited = 0; waited < 20000 && !condition(); waited += 20) System.Threading.Thread.Sleep(20);
        };

        /// <summary>What the session under way has printed.</summary>
        protected static StringWriter SessionOutput;

        /// <summary>The person waits until the phone has printed what the check asks for.</summary>
        protected static Action Printed(Func<string, bool> check) => Until(() =>
        {
            lock (Console.Out) return check(SessionOutput.ToString());
        });

        /// <summary>Waits until the text is printed (after the last echo of the command, when one is named).</summary>
        protected static Action Printed(string text, string afterCommand = null) =>
            Printed(output => output.Substring(afterCommand == null ? 0 : Math.Max(0, output.LastIndexOf("> " + afterCommand, StringComparison.Ordinal))).Contains(text));

        /// <summary>
        /// The root stays until the test run ends: the app's singletons and the async work an app session leaves
        /// running keep using the phone root they first met.
        /// </summary>
        public void Dispose()
        {
            // The work an app session left queued on the UI thread finishes on this phone, before the next test's.
            var dispatcher = Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher;
            for (var pass = 0; pass < 3; pass++)
            {
                dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Low, () => { }).AsTask().Wait(TimeSpan.FromSeconds(10));
                System.Threading.Thread.Sleep(100);
            }
            Environment.SetEnvironmentVariable("DEVICEHUB_PHONE_ROOT", null);
            var root = Root;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch (IOException) { } };
        }
    }
}
