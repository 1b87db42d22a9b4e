using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace DeviceHub.Tests
{
    /// <summary>
    /// The built app started as a person starts it (its own process, through the Main that the XAML compiler
    /// stand-in writes and Application.Start), on a phone root of its own, taking typed commands on standard input.
    /// Each start is a fresh process, so the app's static state does not carry over from one start to the next.
    /// </summary>
    internal sealed class AppSession : IDisposable
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

        private const string Fence = "fence";

        private readonly Process _process;
        private readonly List<string> _output = new List<string>();
        private readonly List<string> _errors = new List<string>();

        public AppSession(string root, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = root,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DeviceHub.App.dll"));
            foreach (var arg in args) start.ArgumentList.Add(arg);
            start.Environment["DEVICEHUB_PHONE_ROOT"] = root;
            _process = new Process { StartInfo = start };
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.Add(e.Data); };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_errors) _errors.Add(e.Data); };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>Everything the app printed so far.</summary>
        public string Output
        {
            get { lock (_output) return string.Join("\n", _output); }
        }

        public string Errors
        {
            get { lock (_errors) return string.Join("\n", _errors); }
        }

        private int Count
        {
            get { lock (_output) return _output.Count; }
        }

        private string Since(int line)
        {
            lock (_output) return string.Join("\n", _output.Skip(line));
        }

        /// <summary>Types a command; returns once the app has taken it and run everything it set off at once.</summary>
        public string Type(string command)
        {
            var mark = Count;
            _process.StandardInput.WriteLine(command);
            // A word the phone does not know changes nothing: its echo says the command before it is done.
            _process.StandardInput.WriteLine(Fence);
            _process.StandardInput.Flush();
            WaitUntil(() => Since(mark).Contains("> " + Fence), "the app to take `" + command + "`");
            var text = Since(mark);
            return text.Substring(0, text.LastIndexOf("> " + Fence, StringComparison.Ordinal));
        }

        /// <summary>What `screen` prints now.</summary>
        public string Screen() => Type("screen");

        /// <summary>`screen` again and again until what it prints passes the check (what the app does in the
        /// background, such as a rescan after the phone's service reports a change, takes a moment).</summary>
        public string ScreenUntil(Func<string, bool> check, string what)
        {
            string screen = null;
            WaitUntil(() => check(screen = Screen()), what);
            return screen;
        }

        /// <summary>Waits until the app has printed the text (since the start).</summary>
        public void WaitFor(string text)
        {
            WaitUntil(() => Output.Contains(text), "\"" + text + "\"");
        }

        private void WaitUntil(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow + Patience;
            while (!condition())
            {
                if (_process.HasExited || DateTime.UtcNow > deadline)
                {
                    Assert.Fail("Waited for " + what + ". The app printed:\n" + Output + "\nand on standard error:\n" + Errors);
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>Types quit and returns the program's exit code.</summary>
        public int Quit()
        {
            _process.StandardInput.WriteLine("quit");
            _process.StandardInput.Close();
            if (!_process.WaitForExit((int)Patience.TotalMilliseconds))
            {
                _process.Kill();
                Assert.Fail("The app did not end after quit. It printed:\n" + Output);
            }
            _process.WaitForExit();
            return _process.ExitCode;
        }

        /// <summary>Quits and checks the app ended with 0 and reported no unhandled exception.</summary>
        public void QuitCleanly()
        {
            var code = Quit();
            Assert.True(!Errors.Contains("unhandled exception"), "The app reported:\n" + Errors);
            Assert.Equal(0, code);
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                try { _process.Kill(); } catch (InvalidOperationException) { }
            }
            _process.Dispose();
        }
    }
}
