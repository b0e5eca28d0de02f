using System;
using System.Collections.Concurrent;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuataVik
{
    /// <summary>
    /// 与助手进程通信的适配层
    /// Each request goes out as the JSON of its request class with the next packetId, and the
    /// answer that carries the same packetId is handed to the request's callback on the pipe's
    /// dispatcher thread. A subscription's packetId is its id: its callback gets every push until
    /// it is unsubscribed. Every method returns whether the request was sent.
    /// </summary>
    public class SDKAdapter
    {
        public SDKAdapter(string pipeName)
        {
            Client = new NamedPipeClient(pipeName);
            Client.MessageHandler += HandleMessage;
        }

        public NamedPipeClient Client { get; private set; }

        public bool InitSDK(string logPath, InitSDKDelegate delegater)
        {
            return Send(new InitRequest { logPath = logPath }, (InitAnswer answer) => delegater(answer));
        }

        public bool Login(string account, string password, LoginDelegate delegater)
        {
            return Send(new LoginRequest { account = account, password = password }, (LoginAnswer answer) => delegater(answer));
        }

        public bool GetCaptcha(string sessionId, double width, double height, CaptchaDelegate delegater)
        {
            return Send(new CaptchaRequest { sessionId = sessionId, width = width, height = height }, (CaptchaAnswer answer) => delegater(answer));
        }

        public bool VerifyCaptcha(string sessionId, string code, VerifyCaptchaDelegate delegater)
        {
            return Send(new VerifyCaptchaRequest { sessionId = sessionId, code = code }, (VerifyCaptchaAnswer answer) => delegater(answer));
        }

        public bool CheckUpdate(string account, CheckUpdateDelegate delegater)
        {
            return Send(new CheckUpdateRequest { account = account }, (CheckUpdateAnswer answer) => delegater(answer));
        }

        public bool RunUpdate(string account, RunUpdateDelegate delegater)
        {
            return Send(new UpdateRequest { account = account }, (UpdateAnswer answer) => delegater(answer));
        }

        public bool RefreshAllFolder(string account, FolderRefreshAllDelegate delegater)
        {
            return Send(new FolderRefreshAllRequest { account = account }, (FolderRefreshAllAnswer answer) => delegater(answer));
        }

        public bool SubscribeFullSyncNotify(string account, FullSyncNotificationDelegate delegater, ref int subscribeId)
        {
            return Subscribe(new FullSyncNotificationSubRequest { account = account }, (FullSyncNotificationSubAnswer answer) => delegater(answer), ref subscribeId);
        }

        public bool UnsubscribeFullSyncNotify(int subscribeId)
        {
            return Unsubscribe(new FullSyncNotificationUnsubRequest(), subscribeId);
        }

        public bool SubscribeUserSessionExpiredNotify(string account, UserSessionExpiredNotificationDelegate delegater, ref int subscribeId)
        {
            return Subscribe(new UserSessionExpiredNotificationSubRequest { account = account }, (UserSessionExpiredNotificationSubAnswer answer) => delegater(answer), ref subscribeId);
        }

        public bool UnsubscribeUserSessionExpiredNotify(int subscribeId)
        {
            return Unsubscribe(new UserSessionExpiredNotificationUnsubRequest(), subscribeId);
        }

        public bool GetAlterMailList(string account, GetAlterMailListDelegate delegater)
        {
            return Send(new AlterMailListRequest { account = account }, (AlterMailListAnswer answer) => delegater(answer));
        }

        public bool SearchContactEx(string account, string searchTerm, int length, bool onlyOrganization, SearchContactExDelegate delegater)
        {
            var request = new SearchContactExRequest { account = account, searchTerm = searchTerm, length = length, onlyOrganization = onlyOrganization };
            return Send(request, (SearchContactExAnswer answer) => delegater(answer));
        }

        public bool SubscribeContact(string account, string folderName, ulong folderRid, bool contactComplete, ContactDelegate delegater, ref int subscribeId)
        {
            var request = new ContactSubscribeRequest { account = account, folderName = folderName, folderRid = folderRid, contactComplete = contactComplete };
            return Subscribe(request, (ContactSubscribeAnswer answer) => delegater(answer), ref subscribeId);
        }

        public bool UnsubscribeContact(int subscribeId)
        {
            return Unsubscribe(new ContactUnsubscribeRequest(), subscribeId);
        }

        public bool AddContact(string account, Contact contact, AddContactDelegate delegater)
        {
            return Send(new AddContactRequest { account = account, contact = contact }, (AddContactAnswer answer) => delegater(answer));
        }

        public bool UpdateContact(string account, Contact contact, UpdateContactDelegate delegater)
        {
            return Send(new UpdateContactRequest { account = account, contact = contact }, (UpdateContactAnswer answer) => delegater(answer));
        }

        public bool DeleteContact(string account, Contact contact, DeleteContactDelegate delegater)
        {
            return Send(new DeleteContactRequest { account = account, contact = contact }, (DeleteContactAnswer answer) => delegater(answer));
        }

        public bool SubscribeCalendar(string account, CalendarDelegate delegater, ref int subscribeId)
        {
            return Subscribe(new CalendarSubscribeRequest { account = account }, (CalendarSubscribeAnswer answer) => delegater(answer), ref subscribeId);
        }

        public bool UnsubscribeCalendar(int subscribeId)
        {
            return Unsubscribe(new CalendarUnsubscribeRequest(), subscribeId);
        }

        public bool UpdateCalendarICS(string account, string icsLocalPath, string itemId, UpdateCalendarICSDelegate delegater)
        {
            var request = new UpdateCalendarICSRequest { account = account, icsLocalPath = icsLocalPath, itemId = itemId };
            return Send(request, (UpdateCalendarICSAnswer answer) => delegater(answer));
        }

        public bool DownloadCalendarICS(string account, string itemId, string icsLocalPath, DownloadCalendarICSDelegate delegater)
        {
            var request = new DownloadCalendarICSRequest { account = account, itemId = itemId, icsLocalPath = icsLocalPath };
            return Send(request, (DownloadCalendarICSAnswer answer) => delegater(answer));
        }

        public bool DeleteCalendar(string account, string itemId, DeleteCalendarDelegate delegater)
        {
            return Send(new DeleteCalendarRequest { account = account, itemId = itemId }, (DeleteCalendarAnswer answer) => delegater(answer));
        }

        public bool RefreshAllCalendarInFolder(string account, CalendarRefreshInFolderDelegate delegater)
        {
            return Send(new CalendarRefreshInFolderRequest { account = account }, (CalendarRefreshInFolderAnswer answer) => delegater(answer));
        }

        public bool UploadFeedback(string account, string filePath, string content, FeedbackDelegate delegater)
        {
            var request = new FeedbackRequest { account = account, filePath = filePath, content = content };
            return Send(request, (FeedbackAnswer answer) => delegater(answer));
        }

        public bool WriteInLogger(string message, GetWriteInLogDelegate delegater)
        {
            return Send(new WriteInLogRequest { message = message }, (WriteInLogAnswer answer) => delegater(answer));
        }

        private bool Send<TAnswer>(object request, Action<TAnswer> callback)
        {
            return Send(request, Interlocked.Increment(ref _packetId), callback, false);
        }

        private bool Subscribe<TAnswer>(object request, Action<TAnswer> callback, ref int subscribeId)
        {
            subscribeId = Interlocked.Increment(ref _packetId);
            return Send(request, subscribeId, callback, true);
        }

        /// <summary>
        /// Forgets the subscription's callback and tells the helper; an id that is no live
        /// subscription, such as -1 before the first one, sends nothing.
        /// </summary>
        private bool Unsubscribe(object request, int subscribeId)
        {
            Pending pending;
            if (!_pending.TryRemove(subscribeId, out pending))
            {
                return false;
            }
            ((dynamic)request).packetIdSubscribe = subscribeId;
            ((dynamic)request).packetId = Interlocked.Increment(ref _packetId);
            return Client.SendMessage(JsonConvert.SerializeObject(request));
        }

        private bool Send<TAnswer>(object request, int packetId, Action<TAnswer> callback, bool subscription)
        {
            // 先登记回调再发送，应答可能很快到达
            ((dynamic)request).packetId = packetId;
            _pending[packetId] = new Pending
            {
                Handle = message => callback(JsonConvert.DeserializeObject<TAnswer>(message)),
                Subscription = subscription
            };
            if (Client.SendMessage(JsonConvert.SerializeObject(request)))
            {
                return true;
            }
            Pending pending;
            _pending.TryRemove(packetId, out pending);
            return false;
        }

        /// <summary>
        /// Runs on the dispatcher thread. A callback that throws is traced, so that it does not
        /// stop the dispatcher.
        /// </summary>
        private void HandleMessage(string message)
        {
            try
            {
                int packetId = JObject.Parse(message).Value<int>("packetId");
                Pending pending;
                if (_pending.TryGetValue(packetId, out pending))
                {
                    if (!pending.Subscription)
                    {
                        _pending.TryRemove(packetId, out pending);
                    }
                    pending.Handle(message);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex, "SDKAdapter answer failed");
            }
        }

        private class Pending
        {
            public Action<string> Handle;
            public bool Subscription;
        }

        private int _packetId;
        private readonly ConcurrentDictionary<int, Pending> _pending = new ConcurrentDictionary<int, Pending>();
    }
}
