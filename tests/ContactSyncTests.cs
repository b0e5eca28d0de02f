/*
 * Checks contact sync between Outlook's MinonoContact folder and the helper's contact list in both
 * directions. It covers uploads and downloads, an edit made after the sync stamp, deletes at
 * either end, a delete racing an upload, and distribution lists being moved aside. Sync-driven
 * steps run up to three passes of the "_contactSync" unit. Steps the add-in handles by itself
 * (Outlook deletes, list moves) are only polled.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuataVik.Tests
{
    [Collection("host")]
    public class ContactSyncTests
    {
        private readonly HostFixture _fixture;

        public ContactSyncTests(HostFixture fixture)
        {
            _fixture = fixture;
            _fixture.SignIn();
        }

        private string Outlook()
        {
            return _fixture.Host.Run("list MinonoContact");
        }

        /// <summary>The Outlook item's line of the listing, empty when it is not there.</summary>
        private string Line(string start)
        {
            // Lines are trimmed before the prefix test because the listing indents them. Returning
            // "" instead of null lets callers chain Contains.
            return Outlook().Split('\n').FirstOrDefault(l => l.Trim().StartsWith(start)) ?? "";
        }

        private JObject AtHelper(string name)
        {
            // Returns null when the helper has no contact with that name.
            return _fixture.HelperAccount["contacts"].Cast<JObject>().FirstOrDefault(c => (string)c["name"] == name);
        }


        [Fact]
        public void SyncPassBringsTheHelpersContactsAndUploadsOutlooks()
        {
            // The first fields of a listing line are name, email and mobile.
            _fixture.SyncUntil("_contactSync", 3, () => Outlook().Contains("contact Erin Sun | erin@example.org | 13800000001"), "the helper's contacts in Outlook");
            string listing = Outlook();
            // Optional fields appear only when set, as Name=Value pairs, ahead of the helper's id.
            Assert.Contains("Email2Address=erin.sun@work.example.org | Business2TelephoneNumber=13800000002 | Birthday=1990-03-07 | CompanyName=Example Trading | JobTitle=Buyer | rid=contact-1", listing);
            Assert.Contains("contact Frank Ma | frank@example.org | 13800000003 | rid=contact-2", listing);

            // The fields are name, email and mobile, separated by semicolons.
            _fixture.Host.Run("add-contact MinonoContact Hana Qi;hana@example.org;13900000001");
            _fixture.SyncUntil("_contactSync", 3, () => AtHelper("Hana Qi") != null, "Hana at the helper");
            Assert.Equal("13900000001", (string)AtHelper("Hana Qi")["mobile"]);
            // the helper's id is written back on the Outlook item
            HostFixture.WaitFor(() => Line("contact Hana Qi | hana@example.org | 13900000001 |").Contains("rid=" + (string)AtHelper("Hana Qi")["itemId"]), "Hana's id in Outlook");
        }

        [Fact]
        public void EditMadeAfterTheSyncStampReachesTheHelper()
        {
            _fixture.Host.Run("add-contact MinonoContact Ivy Ke;ivy@example.org;13900000002");
            _fixture.SyncUntil("_contactSync", 3, () => AtHelper("Ivy Ke") != null, "Ivy at the helper");
            // Waiting for the id makes sure the edit below changes an item that has already been
            // synced.
            HostFixture.WaitFor(() => Line("contact Ivy Ke").Contains("rid=contact-"), "Ivy's id in Outlook");

            // a save within 30 seconds of the sync's stamp is the sync's own; this one is a minute later
            _fixture.Host.Explorer.Invoke(new System.Action(() =>
            {
                // Invoke runs this on the UI thread that created the host, the thread that owns
                // its Outlook objects.
                ContactItem ivy = _fixture.Folder("MinonoContact").Items.OfType<ContactItem>().First(c => c.FullName == "Ivy Ke");
                // Find depends on the earlier sync having written the "modify" property onto the
                // item.
                ivy.UserProperties.Find("modify").Value = DateTime.Now.AddMinutes(-1);
                ivy.MobileTelephoneNumber = "13700000002";
                ivy.Save();
            }));
            // The new number travels only during a sync pass.
            _fixture.SyncUntil("_contactSync", 3, () => (string)AtHelper("Ivy Ke")["mobile"] == "13700000002", "Ivy's new number at the helper");
        }

        [Fact]
        public void ContactDeletedWhileItsUploadIsAnsweredLeavesTheNextUploadToRun()
        {
            // The trailing semicolon leaves the mobile number empty.
            _fixture.Host.Run("add-contact MinonoContact Lea Wu;lea@example.org;");
            _fixture.Host.Run("add-contact MinonoContact Max Bo;max@example.org;");
            // The thread waits until Lea's upload shows up in the helper log, then deletes her
            // while that upload's answer is still under way.
            var deleter = new System.Threading.Thread(() =>
            {
                HostFixture.WaitFor(() => _fixture.HelperLog.Contains("\"name\":\"Lea Wu\""), "Lea's upload");
                _fixture.Host.Run("delete MinonoContact Lea Wu");
            });
            deleter.Start();
            // The test passes once Max, queued behind Lea, still reaches the helper.
            _fixture.SyncUntil("_contactSync", 3, () => AtHelper("Max Bo") != null, "Max at the helper");
            // Join keeps the deleter from outliving the test.
            deleter.Join();
        }

        [Fact]
        public void ContactDeletedInOutlookIsDeletedAtTheHelper()
        {
            _fixture.Host.Run("add-contact MinonoContact Jin Yu;jin@example.org;");
            _fixture.SyncUntil("_contactSync", 3, () => AtHelper("Jin Yu") != null, "Jin at the helper");
            // The rid has to be in place first, so the delete refers to an item the helper knows.
            HostFixture.WaitFor(() => Line("contact Jin Yu").Contains("rid=contact-"), "Jin's id in Outlook");

            _fixture.Host.Run("delete MinonoContact Jin Yu");
            // The deletion reaches the helper without a sync pass.
            HostFixture.WaitFor(() => AtHelper("Jin Yu") == null, "Jin's deletion at the helper");
        }

        [Fact]
        public void ContactsAddedAndDeletedAtTheHelperFollowInOutlook()
        {
            // The contact is created on the helper's side, as the service would do by itself.
            _fixture.Operator("contact-add Kai Ren;kai@example.org;13600000001");
            _fixture.SyncUntil("_contactSync", 3, () => Line("contact Kai Ren | kai@example.org | 13600000001 |").Contains("rid=contact-"), "Kai in Outlook");

            _fixture.Operator("contact-delete Kai Ren");
            // A deletion made at the helper reaches Outlook only through sync passes.
            _fixture.SyncUntil("_contactSync", 3, () => !Outlook().Contains("Kai Ren"), "Kai gone from Outlook");
        }

        [Fact]
        public void DistributionListIsMovedOutOfTheContactFolder()
        {
            _fixture.Host.Run("add-distlist MinonoContact Lunch Club");
            // The add-in moves the list to MinonoDistList by itself, with no sync pass.
            HostFixture.WaitFor(() => _fixture.Host.Run("list MinonoDistList").Contains("distlist Lunch Club"), "the list moved aside");
            Assert.DoesNotContain("Lunch Club", Outlook());
        }
    }
}
