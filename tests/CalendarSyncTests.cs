/*
 * Checks that calendar events travel both ways between Outlook's calendar folders and the helper's
 * account, including a shared calendar that later disappears. Each test signs in through the
 * shared fixture and then drives the "_calendarSync" unit with SyncPass or SyncUntil. It reads
 * Outlook through the host's "list" command and the helper's state through HelperAccount. Changes
 * that arrive without a pass (Outlook adds and deletes, pushed edits) are polled with WaitFor
 * instead.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuataVik.Tests
{
    /// <summary>Each pass syncs the next calendar folder in turn, so a few passes reach every folder.</summary>
    [Collection("host")]
    public class CalendarSyncTests
    {
        /// <summary>
        /// One HostFixture serves the whole "host" collection, so the signed-in session and the
        /// Outlook items carry over from earlier tests.
        /// </summary>
        private readonly HostFixture _fixture;

        public CalendarSyncTests(HostFixture fixture)
        {
            _fixture = fixture;
            // When the add-in is already signed in, SignIn only takes back the helper's session
            // instead of signing in again.
            _fixture.SignIn();
        }

        /// <summary>
        /// The host's text listing of the folder, one item per line with fields joined by " | ",
        /// which the assertions match against.
        /// </summary>
        private string Outlook(string folder)
        {
            return _fixture.Host.Run("list " + folder);
        }

        private JObject AtHelper(string subject)
        {
            // The helper's data.json is read again on every call, so this reflects its last save;
            // it returns null when no event has that subject.
            return _fixture.HelperAccount["events"].Cast<JObject>().FirstOrDefault(e => (string)e["subject"] == subject);
        }


        [Fact]
        public void SyncPassesBringTheDefaultAndSharedEventsAndDropTheSharedFolder()
        {
            _fixture.SyncUntil("_calendarSync", 6, () => Outlook("Calendar").Contains("appointment Planning | 2027-01-11 10:00 | 2027-01-11 11:00 | Room 1 | rid=EVENT-PLANNING")
                && _fixture.Folder("Minono_Team[alice@minono.example_team]") != null
                && Outlook("Minono_Team").Contains("appointment Team lunch | 2027-01-12 12:00 | 2027-01-12 13:00 | Canteen | rid=EVENT-TEAM-LUNCH"), "both events in Outlook");
            // The shared event must appear only in its own folder and not in the default calendar.
            Assert.DoesNotContain("Team lunch", Outlook("Calendar"));
            // each event loaded at its first download
            Assert.DoesNotContain("errorMessage", _fixture.HelperLog);

            // This command goes to the helper's standard input and removes the shared calendar on
            // the service side.
            _fixture.Operator("folder-delete team");
            // Folder matches by prefix, so null means no folder whose name starts with
            // "Minono_Team" is left.
            _fixture.SyncUntil("_calendarSync", 6, () => _fixture.Folder("Minono_Team") == null, "the shared folder removed");
        }

        [Fact]
        public void AppointmentAddedMovedAndDeletedInOutlookReachesTheHelper()
        {
            // with the calendar subscribed, as the synchronizer leaves it
            _fixture.SyncPass("_calendarSync");
            // An appointment added in Outlook is uploaded without a sync pass, so the next line
            // only polls for it.
            _fixture.Host.Run("add-appointment Calendar Review;2027-02-01 09:00;2027-02-01 10:00");
            HostFixture.WaitFor(() => AtHelper("Review") != null, "the upload of Review");
            // The id the helper assigned to the upload, which is checked below as Outlook's rid.
            string itemId = (string)AtHelper("Review")["itemId"];
            // the service's echo of the upload is downloaded again under the same id
            HostFixture.WaitFor(() => _fixture.HelperLog.Contains("\"itemId\":\"" + itemId + "\",\"icsLocalPath\""), "the echo's download");
            // The double space is the empty location field, followed by the helper's id written
            // back onto the item.
            HostFixture.WaitFor(() => Outlook("Calendar").Contains("appointment Review | 2027-02-01 09:00 | 2027-02-01 10:00 |  | rid=" + itemId + " | action=0"), "Review's id in Outlook");

            // The host's reply echoes the moved appointment, which proves the move took before any
            // sync.
            Assert.Contains("moved appointment Review | 2027-02-02 09:00", _fixture.Host.Run("move-appointment Calendar Review 2027-02-02 09:00"));
            // Unlike the add and the delete, the move reaches the helper only through sync passes.
            _fixture.SyncUntil("_calendarSync", 6, () => (DateTime)AtHelper("Review")["start"] == new DateTime(2027, 2, 2, 9, 0, 0), "the new time at the helper");

            _fixture.Host.Run("delete Calendar Review");
            HostFixture.WaitFor(() => AtHelper("Review") == null, "Review deleted at the helper");
        }

        [Fact]
        public void EventsAddedAndChangedAtTheHelperReachOutlook()
        {
            // an Outlook that has not written its calendar options yet
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(string.Format(@"Software\Microsoft\Office\{0}\Outlook\Options\Calendar", ThisAddIn.GetAppicationVersion().Substring(0, 4)), false);
            // Fields after the target calendar are separated by semicolons: subject, start, end.
            _fixture.Operator("event-add default;Standup;2027-01-20 09:00;2027-01-20 09:15");
            _fixture.SyncUntil("_calendarSync", 6, () => Outlook("Calendar").Contains("appointment Standup | 2027-01-20 09:00 | 2027-01-20 09:15"), "Standup in Outlook");

            // a change is pushed to the subscription and downloaded at once
            _fixture.Operator("event-edit Standup location=Room 7");
            // WaitFor and not SyncUntil: no pass runs, so only the subscription's push can bring
            // the change.
            HostFixture.WaitFor(() => Outlook("Calendar").Contains("appointment Standup | 2027-01-20 09:00 | 2027-01-20 09:15 | Room 7"), "the change in Outlook");
        }
    }
}
