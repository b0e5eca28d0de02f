/*
 * Tests startup: the helper connection and its log path, trace lines forwarded through the pipe,
 * the quit marker file, the single-instance lock, and a second Outlook that holds an Exchange
 * account. The marker exists while an add-in runs and must be gone after a clean quit.
 */
using System;
using System.IO;
using Xunit;

namespace QuataVik.Tests
{
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture _fixture;

        public StartTests(HostFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartupConnectsToTheHelperAndSetsTheQuitMarker()
        {
            // The helper's log must show the add-in's directory sent as its log path.
            Assert.Contains("\"logPath\":\"" + ThisAddIn.GetClickOnceDirectory(), _fixture.HelperLog);
            // the add-in's own trace lines reach the helper's log through the pipe
            Assert.Contains("[add-in] InitSDK account=", _fixture.HelperLog);
            Assert.True(File.Exists(Path.Combine(ThisAddIn.GetClickOnceDirectory(), "zero.checkFile")));
            Assert.Contains("buttonLogin \"", _fixture.Host.Run("ribbon"));
        }

        [Fact]
        public void SecondStartStartsNothing()
        {
            Assert.Contains("second start: the add-in started nothing", _fixture.Host.Run("start-again"));
        }

        [Fact]
        public void SingleLockIsFreeAgainOnceUnlocked()
        {
            // While the first lock holds this name, a second lock on it must fail. After Unlock a
            // new lock takes it again, and it is released so the name is left free.
            var first = new SingleLock();
            Assert.True(first.Lock("QuataVik.Tests.SingleLock"));
            Assert.False(new SingleLock().Lock("QuataVik.Tests.SingleLock"));
            first.Unlock();

            var again = new SingleLock();
            Assert.True(again.Lock("QuataVik.Tests.SingleLock"));
            again.Unlock();
        }

        [Fact]
        public void OutlookWithExchangeShowsTheNoticeAndQuitsCleanly()
        {
            using (var outlook = new OtherOutlook(_fixture, "carol@minono.example", "--exchange"))
            {
                // The marker lies in a folder named for the add-in version, under the second
                // Outlook's data home.
                string marker = Path.Combine(outlook.DataHome, "QuataVik", ThisAddIn.GetAddInVersion(), "zero.checkFile");
                Assert.True(File.Exists(marker));
                outlook.WaitForDialog("An Exchange account is set up in Outlook.");
                outlook.Say("press OK");
                // The second Outlook's log goes into the failure message so that a failed quit can
                // be traced.
                Assert.True(outlook.Quit(), "the other Outlook did not quit cleanly:\n" + outlook.Log);
                Assert.False(File.Exists(marker));
            }
        }
    }
}
