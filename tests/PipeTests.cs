/*
 * Checks the named-pipe layer at two levels. The framing tests, which need no fixture, show that
 * NamedPipeMessage and NamedPipeMessageQueue rebuild frames split across reads. The live tests use
 * the "host" collection's helper. One signs in through a separate SDKAdapter and subscribes to
 * contacts. The other watches a restarted client report a second helper's death.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace QuataVik.Tests
{
    public class PipeFramingTests
    {
        /// <summary>
        /// Packs the text into a frame and returns the bytes as they go over the pipe.
        /// </summary>
        private static byte[] Frame(string text)
        {
            var message = new NamedPipeMessage();
            message.PackMessage(text);
            return message.GetBytes();
        }

        [Fact]
        public void QueueJoinsFramesSplitAcrossReads()
        {
            byte[] first = Frame("{\"packetId\":1}");
            byte[] stream = first.Concat(Frame("{\"packetId\":2}")).ToArray();
            var queue = new NamedPipeMessageQueue();
            var messages = new List<NamedPipeMessage>();

            // one whole frame and the first bytes of the next header
            queue.PushTail(stream.Take(first.Length + 3).ToArray(), first.Length + 3);
            // PopAll returns how many complete messages it put into the list.
            Assert.Equal(1, queue.PopAll(ref messages));
            Assert.Equal("{\"packetId\":1}", messages[0].UnpackMessage());

            byte[] rest = stream.Skip(first.Length + 3).ToArray();
            // The bytes held back join the rest to complete the second frame.
            queue.PushTail(rest, rest.Length);
            Assert.Equal(1, queue.PopAll(ref messages));
            Assert.Equal("{\"packetId\":2}", messages[0].UnpackMessage());
        }

        [Fact]
        public void MessageJoinsTheCachedPartsOfAFrame()
        {
            byte[] frame = Frame("{\"packetId\":3}");
            var first = new NamedPipeMessage();
            // Splitting at byte 11 leaves the first part incomplete until the rest is appended.
            first.PackMessage(frame, 0, 11);
            var rest = new NamedPipeMessage();
            rest.PackMessage(frame, 11, frame.Length - 11);
            Assert.False(first.Completed);

            first.AppendMessage(rest);
            Assert.True(first.Completed);
            Assert.Equal("{\"packetId\":3}", first.UnpackMessage());
        }
    }

    [Collection("host")]
    public class PipeTests
    {
        private readonly HostFixture _fixture;

        public PipeTests(HostFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SDKAdapterSignsInAndGetsTheContactResetUntilUnsubscribed()
        {
            // A second adapter on the fixture helper's pipe, independent of the add-in's own
            // connection.
            var adapter = new SDKAdapter(@"\\.\pipe\QuataVik");
            new Thread(adapter.Client.StartClient).Start();
            try
            {
                var answers = new List<LoginAnswer>();
                // The wrong password comes first, and its answer must carry the account-password
                // error.
                adapter.Login(HostFixture.Account, "wrong", answer => answers.Add(answer));
                HostFixture.WaitFor(() => answers.Count == 1, "the wrong password's answer");
                Assert.Equal(ErrorType.LOGIN_FAILED_ACCOUNT_PASSWORD, answers[0].error.errorId);
                adapter.Login(HostFixture.Account, "alice-pass", answer => answers.Add(answer));
                HostFixture.WaitFor(() => answers.Count == 2, "the sign-in's answer");
                Assert.Null(answers[1].error);

                var pushes = new List<ContactSubscribeAnswer>();
                int subscribeId = -1;
                // The subscription id comes back through ref and is needed to unsubscribe.
                Assert.True(adapter.SubscribeContact(HostFixture.Account, "all", 0, true, answer => pushes.Add(answer), ref subscribeId));
                HostFixture.WaitFor(() => pushes.Count == 1, "the contact reset");
                Assert.Contains(pushes[0].contactsWithReset, contact => contact.name == "Frank Ma");

                Assert.True(adapter.UnsubscribeContact(subscribeId));
                // The same id cannot be unsubscribed twice.
                Assert.False(adapter.UnsubscribeContact(subscribeId));
            }
            finally
            {
                // The client is stopped and then exited even when an assertion fails.
                adapter.Client.StopClient();
                adapter.Client.ExitClient();
            }
        }

        [Fact]
        public void ClientStartedAgainReportsTheHelperGone()
        {
            var log = new StringBuilder();
            // A second helper with its own data file and pipe name, so killing it leaves the
            // fixture's helper running.
            Process helper = _fixture.Mono(Path.Combine(HostFixture.Bin, "Helper.exe") + " other.json QuataVikOther", log);
            HostFixture.WaitFor(() => { lock (log) { return log.ToString().Contains("helper listening"); } }, "the other helper to listen");
            var client = new NamedPipeClient(@"\\.\pipe\QuataVikOther");
            int errors = 0;
            // Interlocked is used because the error handler may run on another thread.
            client.ErrorHandler += error => Interlocked.Increment(ref errors);
            try
            {
                // Start, stop and start again: the restarted client must still detect the broken
                // pipe.
                client.StartClient();
                client.StopClient();
                Thread.Sleep(1000);
                client.StartClient();

                helper.Kill();
                // The client must report the dead helper exactly once.
                HostFixture.WaitFor(() => errors == 1, "the broken pipe reported");
            }
            finally
            {
                client.StopClient();
                client.ExitClient();
            }
        }
    }
}
