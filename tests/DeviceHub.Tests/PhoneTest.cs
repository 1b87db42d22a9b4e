using System;
using System.IO;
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

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DEVICEHUB_PHONE_ROOT", null);
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
