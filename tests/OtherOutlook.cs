using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace QuataVik.Tests
{
    /// <summary>
    /// The README's host started as a process of its own, for another user, driven on its standard
    /// input; it quits on Dispose.
    /// </summary>
    public sealed class OtherOutlook : IDisposable
    {
        public OtherOutlook(HostFixture fixture, string account, string options)
        {
            DataHome = Path.Combine(fixture.Directory, "home-" + account);
            _process = fixture.Mono(Path.Combine(HostFixture.Bin, "OutlookHost.exe") + " " + account + " " + options, _log, DataHome);
            HostFixture.WaitFor(() => Log.Contains("add-in loaded"), "the other Outlook to start");
            Thread.Sleep(1000);
        }

        public string DataHome { get; private set; }

        public string Log
        {
            get { lock (_log) { return _log.ToString(); } }
        }

        /// <summary>Sends a command and returns what the host printed meanwhile.</summary>
        public string Say(string command)
        {
            int start = Log.Length;
            _process.StandardInput.WriteLine(command);
            Thread.Sleep(400);
            return Log.Substring(start);
        }

        public void WaitForDialog(string text)
        {
            HostFixture.WaitFor(() =>
            {
                Say("dialog");
                return Log.Contains(text);
            }, "a dialog showing " + text);
        }

        /// <summary>Quits as the user does; true when the host shut the add-in down and exited.</summary>
        public bool Quit()
        {
            _process.StandardInput.WriteLine("quit");
            return _process.WaitForExit(20000) && Log.Contains("add-in shut down");
        }

        public void Dispose()
        {
            if (!_process.HasExited && !Quit())
            {
                _process.Kill();
            }
        }

        private readonly Process _process;
        private readonly StringBuilder _log = new StringBuilder();
    }
}
