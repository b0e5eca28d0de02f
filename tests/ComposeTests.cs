/*
 * Checks the compose window's address-book dialog and the ribbon's sender drop-down. Every step is
 * a text command to the in-process host (new-mail, click, set, press, pick, select, close).
 * Results are read back from the host's "recipients", "ribbon" and "dialog" output. Search results
 * arrive asynchronously, so Search waits for the dialog's list before anything is picked from it.
 */
using Xunit;

namespace QuataVik.Tests
{
    [Collection("host")]
    public class ComposeTests
    {
        private readonly HostFixture _fixture;

        public ComposeTests(HostFixture fixture)
        {
            _fixture = fixture;
            _fixture.SignIn();
        }

        /// <summary>
        /// Returns what the host printed in answer to the command.
        /// </summary>
        private string Run(string command)
        {
            return _fixture.Host.Run(command);
        }

        /// <summary>
        /// Types the term, presses Search and waits until the result list shows firstRow as row 0.
        /// firstRow may run on into later rows, which the dialog text joins with " / ".
        /// </summary>
        private void Search(string term, string firstRow)
        {
            Run("set textBoxSearch " + term);
            Run("press buttonSearch");
            _fixture.WaitForDialog("ListView listViewResult: 0: " + firstRow);
        }

        [Fact]
        public void AddressBookPutsPeopleIntoTheMailAndTheMeeting()
        {
            Run("new-mail");
            Run("click buttonContact");
            // "car" matches two people, so the expected text covers rows 0 and 1.
            Search("car", "Carol Zhang, carol@minono.example, Engineering, Developer / 1: Carl Zhou");
            // Picks rows 0 and 1 together, so both go into the To field at once.
            Run("pick listViewResult 0,1");
            Run("press buttonTo");
            Search("Dan", "Dan Wu");
            Run("pick listViewResult 0");
            Run("press buttonCc");
            Run("press buttonOK");
            string recipients = Run("recipients");
            Run("close");
            // Several recipients are joined with "; ", and each header line ends with a newline.
            Assert.Contains("To: Carol Zhang <carol@minono.example>; Carl Zhou <carl@minono.example>\n", recipients);
            Assert.Contains("Cc: Dan Wu <dan@minono.example>\n", recipients);
            // Bcc is still listed, just empty.
            Assert.Contains("Bcc: \n", recipients);

            Run("new-appointment");
            Run("click buttonContact");
            Search("bob@", "Bob Li");
            Run("pick listViewResult 0");
            // In an appointment the Cc button fills the optional attendees, as the assertion below
            // shows.
            Run("press buttonCc");
            Run("press buttonOK");
            recipients = Run("recipients");
            Run("close");
            Assert.Contains("Optional: Bob Li <bob@minono.example>", recipients);
        }

        [Fact]
        public void AddressBookRefusesAnEmptySearch()
        {
            // Counts the search requests already in the helper log, so the check at the end shows
            // that the empty search sent none.
            int searches = HostFixture.Count(_fixture.HelperLog, "> SearchContactEx");
            Run("new-mail");
            Run("click buttonContact");
            Run("press buttonSearch");
            // An empty search gets a message box instead of a request to the helper.
            _fixture.WaitForDialog("Please enter a name or email address to search for.");
            Run("press OK");
            Run("press buttonOK");
            Run("close");
            Assert.Equal(searches, HostFixture.Count(_fixture.HelperLog, "> SearchContactEx"));
        }

        [Fact]
        public void SenderDropDownSetsAndClearsTheAlternateSender()
        {
            Run("new-mail");
            // The drop-down's items load asynchronously, so this polls until the ribbon shows all
            // three addresses, with the account's own address at index 0.
            HostFixture.WaitFor(() => Run("ribbon").Contains("alterMailListDropDown \" \" [alice@minono.example, sales@minono.example, alice.wang@minono.example]"), "the alternate addresses");

            Run("select alterMailListDropDown 1");
            string alternate = Run("recipients");
            Run("select alterMailListDropDown 0");
            string own = Run("recipients");
            Run("close");

            // Choosing index 1 sets Sender, SentOnBehalfOfName and the header to the alternate
            // address.
            Assert.Contains("Sender: sales@minono.example\nSentOnBehalfOfName: sales@minono.example\nHeader: sales@minono.example", alternate);
            // Going back to index 0 restores the account's own address and removes the header.
            Assert.Contains("Sender: alice@minono.example\nSentOnBehalfOfName: alice@minono.example\nHeader: (none)", own);
        }
    }
}
