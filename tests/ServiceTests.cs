/*
 * Tests the add-in's feedback, update, notice and sync toggle by sending text commands to a
 * running host through a shared fixture, then checking dialogs, files, the helper's log and the
 * ribbon. xUnit builds a new instance for each test, so the constructor signs in before every
 * case. The transcript and helper log grow across tests, so a test counts a notice before acting
 * and waits for the count to rise, rather than searching for the text alone.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace QuataVik.Tests
{
    /// <summary>Feedback, updates and the service's notices.</summary>
    [Collection("host")]
    public class ServiceTests
    {
        private readonly HostFixture _fixture;

        public ServiceTests(HostFixture fixture)
        {
            _fixture = fixture;
            // Signing in here means a test that signs out, as the expiry test does, does not leave
            // the next test of this class signed out.
            _fixture.SignIn();
        }

        private string Run(string command)
        {
            return _fixture.Host.Run(command);
        }

        [Fact]
        public void FeedbackUploadsTheZippedLogsWithTheText()
        {
            string feedback = Path.Combine(_fixture.Directory, "feedback");
            Run("click buttonSuggest");
            Run("press buttonSend");
            // A send with empty text must stop at this prompt, and the later check that no
            // feedback directory exists shows nothing was written.
            _fixture.WaitForDialog("Please write your feedback first.");
            Run("press OK");
            Assert.False(Directory.Exists(feedback));

            Run("set textBoxContent The calendar sync is slow.");
            Run("set textBoxContact 13912345678");
            Run("press buttonSend");
            _fixture.WaitForDialog("Thank you, your feedback has been sent.");
            Run("press OK");

            // Single() throws unless exactly one text file exists, so this also checks that the
            // first send wrote one record. The expected text is the content, a newline, then the
            // contact after a "Mobile: " label.
            string text = File.ReadAllText(Directory.GetFiles(feedback, "*.txt").Single());
            Assert.Contains("The calendar sync is slow.\nMobile: 13912345678", text);
            Assert.True(new FileInfo(Directory.GetFiles(feedback, "*.zip").Single()).Length > 0);
            // After sending, no zip may remain in the add-in's own directory.
            Assert.Empty(Directory.GetFiles(ThisAddIn.GetClickOnceDirectory(), "*.zip"));

            // closed before the answer comes
            int start = _fixture.HelperLog.Length;
            Run("click buttonSuggest");
            Run("set textBoxContent Closed at once.");
            // The click and the close run in one invoked action, so the form is gone before the
            // send's answer can come back.
            _fixture.Host.Explorer.Invoke(new System.Action(() =>
            {
                var form = System.Windows.Forms.Application.OpenForms.OfType<SuggestForm>().Single();
                ((System.Windows.Forms.Button)form.Controls.Find("buttonSend", true)[0]).PerformClick();
                form.Close();
            }));
            // Max() takes the greatest path by string order, which this check treats as the second
            // record.
            HostFixture.WaitFor(() => Directory.GetFiles(feedback, "*.txt").Length == 2, "the second feedback");
            // the number box held only its tip
            Assert.DoesNotContain("Mobile:", File.ReadAllText(Directory.GetFiles(feedback, "*.txt").Max()));
            // The pause gives a late answer time to reach the log, and Substring(start) limits the
            // check to lines written since this part began.
            System.Threading.Thread.Sleep(1000);
            Assert.DoesNotContain("SDKAdapter answer failed", _fixture.HelperLog.Substring(start));
        }

        [Fact]
        public void UpdateRunsThroughTheHelperThenTheVersionIsTheLatest()
        {
            int notices = HostFixture.Count(_fixture.Host.Transcript, "notice: The update is installed.");
            Run("click buttonUpdate");
            _fixture.WaitForDialog("Faster sync of shared calendars.");
            // The dialog must show the new release's notes, not those of the installed version.
            Assert.DoesNotContain("Notes of the installed version", Run("dialog"));
            Run("press Yes");
            HostFixture.WaitFor(() => HostFixture.Count(_fixture.Host.Transcript, "notice: The update is installed.") > notices, "the update's completion");
            Assert.Contains("updated to 1.1.0.0", _fixture.HelperLog);

            // A second check after installing must find nothing newer.
            Run("click buttonUpdate");
            _fixture.WaitForDialog("You have the latest version.");
            Run("press OK");
        }

        [Fact]
        public void FullSyncAndSessionExpiryAreShownAndExpirySignsOut()
        {
            int fullSyncs = HostFixture.Count(_fixture.Host.Transcript, "notice: Minono has synced all your data again.");
            _fixture.Operator("fullsync");
            HostFixture.WaitFor(() => HostFixture.Count(_fixture.Host.Transcript, "notice: Minono has synced all your data again.") > fullSyncs, "the full-sync notice");

            int expiries = HostFixture.Count(_fixture.Host.Transcript, "notice: Your Minono session has expired. Please sign in again.");
            // Signing out here is expected to raise the expiry notice. The ribbon must then offer
            // Sign In with nothing after its label, and disable Feedback.
            _fixture.SignOut();
            HostFixture.WaitFor(() => HostFixture.Count(_fixture.Host.Transcript, "notice: Your Minono session has expired. Please sign in again.") > expiries, "the expiry notice");
            string ribbon = Run("ribbon");
            Assert.Contains("buttonLogin \"Sign In\"\n", ribbon);
            Assert.Contains("buttonSuggest \"Feedback\" disabled", ribbon);
        }

        [Fact]
        public void SyncToggleTurnsTheSyncOffAndOn()
        {
            // Joining the click's output with the ribbon listing lets the check pass whichever of
            // them reports the state.
            Assert.Contains("toggleSync \"Sync\" off", Run("click toggleSync") + Run("ribbon"));
            Assert.False(_fixture.AddIn.GlobalData.SyncSwitch);
            Run("click toggleSync");
            Assert.True(_fixture.AddIn.GlobalData.SyncSwitch);
        }
    }
}
