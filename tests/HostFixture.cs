/*
 * Runs the helper and the add-in for the "host" test collection. The fixture starts Helper.exe
 * under mono in a fresh temporary folder on a copy of helper-data.json. Once the helper listens,
 * it builds the Host and loads the add-in on a dedicated STA thread that runs the explorer's
 * message loop. Tests drive the add-in through Host.Run and the helper through its standard input.
 * They read results from the helper's log and from the data.json the helper rewrites. SyncPass
 * reaches a sync unit by reflection and runs one refresh-then-sync cycle; WaitFor absorbs the
 * asynchrony throughout. Dispose closes dialogs, quits the host, kills the helper and deletes the
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using OutlookFolder = Microsoft.Office.Interop.Outlook.Folder;
using Newtonsoft.Json.Linq;
using OutlookHost;
using QuataVik;
using Xunit;

namespace QuataVik.Tests
{
    /// <summary>
    /// The helper stand-in running on its own data, and the add-in loaded into the host stand-in by
    /// the host's own steps, on a UI thread of its own, as the README starts them.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public const string Account = "alice@minono.example";

        /// <summary>Where the tests, the add-in and the stand-ins were built to.</summary>
        public static readonly string Bin = Path.GetDirectoryName(typeof(HostFixture).Assembly.Location);

        public HostFixture()
        {
            // The "N" format gives 32 hex digits without hyphens, so each fixture gets a folder of
            // its own.
            Directory = Path.Combine(Path.GetTempPath(), "quatavik-tests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            // The variable is set in this process before anything starts, so the in-process host
            // sees it and the helper inherits it.
            Environment.SetEnvironmentVariable("KERNEL32_PIPE_DIR", Directory);
            string baseDirectory = Bin;
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(baseDirectory, "helper-data.json")));
            // Only the copy in the fixture folder is changed; the built helper-data.json stays as
            // it is.
            data["latestVersion"] = "1.1.0.0";
            File.WriteAllText(Path.Combine(Directory, "data.json"), data.ToString());

            // The helper's working directory is the fixture folder, so the relative "data.json"
            // resolves to the copy.
            Helper = Mono(Path.Combine(baseDirectory, "Helper.exe") + " data.json", _helperLog);
            // The host is not created until the helper's log says it is listening.
            WaitFor(() => HelperLog.Contains("helper listening"), "the helper to listen");

            var ready = new ManualResetEvent(false);
            // The host is built on the thread that runs its message loop, so its forms belong to
            // that thread. That is why the fixture uses Invoke elsewhere.
            _uiThread = new Thread(() =>
            {
                Host = new Host(Account, false);
                Host.Load();
                // WaitOne's result is ignored, so after a 30-second timeout the next WaitFor
                // decides whether startup failed.
                Host.Explorer.Shown += (sender, e) => ready.Set();
                System.Windows.Forms.Application.Run(Host.Explorer);
            });
            _uiThread.SetApartmentState(ApartmentState.STA);
            // As a background thread, a hung message loop cannot keep the test process alive.
            _uiThread.IsBackground = true;
            _uiThread.Start();
            ready.WaitOne(30000);
            // The expected notice is looked up through the add-in's resource string, so it matches
            // whatever text the add-in shows.
            WaitFor(() => Host.Transcript.Contains("notice: " + AddIn.GetResourceString("Message_Logout")), "the add-in to start signed out");
        }

        public string Directory { get; private set; }
        public Process Helper { get; private set; }
        public Host Host { get; private set; }

        public ThisAddIn AddIn
        {
            get { return (ThisAddIn)Host.AddIn; }
        }

        public string HelperLog
        {
            // This locks the same builder that the output handlers in Mono append under.
            get { lock (_helperLog) { return _helperLog.ToString(); } }
        }

        /// <summary>The helper's state as it saved it after its last request.</summary>
        public JObject HelperData
        {
            get
            {
                // The helper may be partway through rewriting the file. Attempts 0 to 9 catch the
                // failure and sleep 50 ms; the filter is false at attempt 10, so an eleventh
                // failure propagates.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        return JObject.Parse(File.ReadAllText(Path.Combine(Directory, "data.json")));
                    }
                    catch (System.Exception) when (attempt < 10)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
        }

        public JObject HelperAccount
        {
            get { return (JObject)HelperData["accounts"][0]; }
        }

        /// <summary>What the service does by itself, said on the helper's standard input.</summary>
        public void Operator(string command)
        {
            // One command per line on the helper's standard input.
            Helper.StandardInput.WriteLine(command);
        }

        public OutlookFolder Folder(string name)
        {
            var pending = new System.Collections.Generic.Queue<OutlookFolder>(Host.Outlook.Session.Folders.Cast<OutlookFolder>());
            while (pending.Count != 0)
            {
                OutlookFolder folder = pending.Dequeue();
                if (folder.Name.StartsWith(name))
                {
                    return folder;
                }
                foreach (OutlookFolder child in folder.Folders)
                {
                    pending.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Signs in from the ribbon as the user does, unless signed in already; where another
        /// Outlook has taken the helper's session since, signs in again.
        /// </summary>
        public void SignIn()
        {
            // Already signed in from an earlier test in the collection.
            if (AddIn.GlobalData.Logined)
            {
                ReclaimSession();
                return;
            }
            // Subscriptions from earlier sign-ins are counted first, so the wait below needs a new
            // one.
            int subscriptions = Count(HelperLog, "> SubUserSessionExpired");
            Host.Run("click buttonLogin");
            Host.Run("set comboBoxAccount " + Account);
            Host.Run("set textBoxPassword alice-pass");
            Host.Run("press buttonOK");
            WaitFor(() => AddIn.GlobalData.Logined, "the sign-in");
            // the synchronizer subscribes to the service's notices once it has started
            WaitFor(() => Count(HelperLog, "> SubUserSessionExpired") > subscriptions, "the synchronizer to start");
        }

        private void ReclaimSession()
        {
            // The helper records who holds its session. When that is not this account, the sign-in
            // dialog runs modally on the UI thread to take the session back.
            if ((string)HelperData["signedIn"] != Account)
            {
                Host.Explorer.Invoke(new Action(() => new LoginProcessForm(Account, "alice-pass", "", "").ShowDialog()));
            }
        }

        public void SignOut()
        {
            ReclaimSession();
            // The helper expires the session, and the add-in has to notice that by itself.
            Operator("expire");
            WaitFor(() => !AddIn.GlobalData.Logined, "the session to expire");
        }

        /// <summary>
        /// One cycle of the synchronizer for the unit in that field of DataModel: the folder
        /// refresh, then the unit's sync pass in the answer's callback, as the synchronizer runs it.
        /// </summary>
        public SyncBaseUnit SyncPass(string unitField)
        {
            // Reads a private instance field of DataModel by its exact name; a wrong name makes
            // GetField return null and GetValue throw.
            var unit = (SyncBaseUnit)typeof(DataModel).GetField(unitField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AddIn.GlobalData);
            // A pass the synchronizer is still running would otherwise overlap this one.
            WaitFor(() => !unit.GetSyncMark(), "the last sync pass to end");
            // "> Sub" matches every subscription request in the log, not only this unit's.
            int subscriptions = Count(HelperLog, "> Sub");
            var done = new ManualResetEvent(false);
            // The unit handles the refresh answer and syncs inside the callback, on whatever
            // thread the adapter answers on.
            AddIn.SDKAdapter.RefreshAllFolder(Account, answer =>
            {
                unit.HandleFolderRefresh(answer);
                unit.Sync();
                done.Set();
            });
            Assert.True(done.WaitOne(15000), "the folder refresh was not answered");
            WaitFor(() => Count(HelperLog, "> Sub") > subscriptions, "the unit to subscribe");
            Thread.Sleep(500);
            WaitFor(() => !unit.GetSyncMark(), "the sync pass to end");
            return unit;
        }

        /// <summary>Sync passes, at most that many, until the condition holds.</summary>
        public void SyncUntil(string unitField, int passes, Func<bool> condition, string what)
        {
            // The condition is checked before each pass, so no pass runs when it already holds.
            for (int pass = 0; pass < passes && !condition(); pass++)
            {
                SyncPass(unitField);
            }
            // This final wait of up to 20 seconds lets work started by the last pass finish.
            WaitFor(condition, what);
        }

        public void WaitForDialog(string text)
        {
            WaitFor(() => Host.Run("dialog").Contains(text), "a dialog showing " + text);
        }

        /// <summary>
        /// The condition is checked first and then every 100 ms; a TimeoutException naming what was
        /// awaited ends the wait after the given seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException("waited in vain for " + what);
                }
                Thread.Sleep(100);
            }
        }

        public static int Count(string text, string part)
        {
            int count = 0;
            // Searching again from index + 1 counts overlapping matches: "aa" occurs twice in
            // "aaa".
            for (int index = text.IndexOf(part); index != -1; index = text.IndexOf(part, index + 1))
            {
                count++;
            }
            return count;
        }

        /// <summary>Starts a Mono program in the fixture's folder, its output kept in log.</summary>
        public Process Mono(string arguments, StringBuilder log, string dataHome = null)
        {
            var start = new ProcessStartInfo("mono", arguments)
            {
                WorkingDirectory = Directory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (dataHome != null)
            {
                // OtherOutlook passes its own data home here, so each extra host keeps separate
                // data.
                start.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
            }
            var process = new Process { StartInfo = start };
            // One handler serves both output and error, and it locks because the two streams can
            // report at once. Null data marks the end of a stream and is skipped.
            DataReceivedEventHandler keep = (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (log)
                    {
                        log.AppendLine(e.Data);
                    }
                }
            };
            process.OutputDataReceived += keep;
            process.ErrorDataReceived += keep;
            process.Start();
            // Asynchronous reading can only begin after Start.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public void Dispose()
        {
            try
            {
                // a dialog left open by a failed step would keep Outlook from quitting
                Host.Explorer.Invoke(new Action(() =>
                {
                    // Modal forms are closed from the most recently opened, and the list is copied
                    // first because closing a form changes OpenForms.
                    foreach (System.Windows.Forms.Form dialog in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).Reverse().ToList())
                    {
                        dialog.Close();
                    }
                }));
                // Quitting ends the message loop; the join gives up after 15 seconds.
                Host.Run("quit");
                _uiThread.Join(15000);
            }
            finally
            {
                // In finally, so the helper is killed and the folder deleted even when quitting
                // threw.
                Helper.Kill();
                System.IO.Directory.Delete(Directory, true);
            }
        }

        private readonly StringBuilder _helperLog = new StringBuilder();
        private readonly Thread _uiThread;
    }

    /// <summary>
    /// xUnit gives every class marked [Collection("host")] the same HostFixture and runs their
    /// tests one at a time.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
