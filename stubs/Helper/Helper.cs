// Stand-in for the product's helper process, which holds the user's session with the mail
// service: a pipe server speaking the add-in's protocol (the JSON of the *Request / *Answer
// classes, framed by NamedPipeMessage) over the Unix socket that stubs/kernel32 maps the pipe to.
// Its state is the JSON data file it ships with (helper-data.json), changed by the requests it
// serves and saved back. Operator commands on standard input stand for what the service does by
// itself; "help" lists them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Mono.Unix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik;

namespace Helper
{
    public class HelperData
    {
        public string signedIn { get; set; }
        public string installedVersion { get; set; }
        public string latestVersion { get; set; }
        public string minimumVersion { get; set; }
        public string updateInfo { get; set; }
        public ulong nextRid { get; set; }
        public List<AccountData> accounts { get; set; }
    }

    public class AccountData
    {
        public string account { get; set; }
        public string password { get; set; }
        /// <summary>Non-empty: sign-in needs this code, drawn by GetCaptcha.</summary>
        public string captcha { get; set; }
        public List<string> alterMails { get; set; }
        public List<SearchContactExUnit> directory { get; set; }
        public List<Contact> contacts { get; set; }
        public List<QuataVik.Folder> calendarFolders { get; set; }
        public List<EventData> events { get; set; }
    }

    public class EventData
    {
        public string itemId { get; set; }
        public ulong rid { get; set; }
        public string folderId { get; set; }
        public string subject { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public string location { get; set; }
        public string description { get; set; }
        public int sequence { get; set; }
    }

    internal class Subscription
    {
        public Connection Connection;
        public int PacketId;
        public FunctionId Function;
        public string Account;
    }

    internal class Connection
    {
        public Connection(Socket socket)
        {
            Socket = socket;
        }

        public readonly Socket Socket;

        public void Send(object answer)
        {
            var message = new NamedPipeMessage();
            message.PackMessage(JsonConvert.SerializeObject(answer));
            byte[] bytes = message.GetBytes();
            lock (this)
            {
                try
                {
                    Socket.Send(bytes);
                }
                catch (SocketException)
                {
                    // the add-in has gone; its subscriptions go with the connection
                }
            }
        }
    }

    public class Program
    {
        private readonly object _lock = new object();
        private readonly string _dataPath;
        private readonly string _feedbackDirectory;
        private HelperData _data;
        private string _logPath;
        private readonly Dictionary<string, string> _captchaSessions = new Dictionary<string, string>();
        private readonly HashSet<string> _captchaPassed = new HashSet<string>();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public Program(string dataPath)
        {
            _dataPath = Path.GetFullPath(dataPath);
            _feedbackDirectory = Path.Combine(Path.GetDirectoryName(_dataPath), "feedback");
            string source = File.Exists(_dataPath) ? _dataPath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "helper-data.json");
            _data = JsonConvert.DeserializeObject<HelperData>(File.ReadAllText(source));
            Save();
        }

        public static void Main(string[] args)
        {
            string dataPath = args.Length > 0 ? args[0] : "helper-data.json";
            string pipeName = args.Length > 1 ? args[1] : "QuataVik";
            var program = new Program(dataPath);
            string directory = Environment.GetEnvironmentVariable("KERNEL32_PIPE_DIR");
            string socketPath = Path.Combine(string.IsNullOrEmpty(directory) ? "/tmp" : directory, pipeName + ".pipe");
            var listenThread = new Thread(() => program.Listen(socketPath)) { IsBackground = true };
            listenThread.Start();
            program.Log("helper listening on {0}, data {1}", socketPath, program._dataPath);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                if (line.Trim().Length != 0)
                {
                    program.Operator(line.Trim());
                }
            }
            if (line == null)
            {
                // no operator: serve until stopped
                listenThread.Join();
            }
        }

        private void Log(string format, params object[] args)
        {
            lock (Console.Out)
            {
                Console.WriteLine(format, args);
            }
        }

        private void Save()
        {
            File.WriteAllText(_dataPath, JsonConvert.SerializeObject(_data, Formatting.Indented));
        }

        private void Listen(string socketPath)
        {
            // a socket left by an earlier run; File.Exists does not see sockets
            File.Delete(socketPath);
            var listener = new UnixListener(socketPath);
            listener.Start();
            while (true)
            {
                Socket socket = listener.AcceptSocket();
                var connection = new Connection(socket);
                new Thread(() => Serve(connection)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Connection connection)
        {
            var queue = new NamedPipeMessageQueue();
            var messages = new List<NamedPipeMessage>();
            byte[] buffer = new byte[1024 * 1024];
            try
            {
                int read;
                while ((read = connection.Socket.Receive(buffer)) > 0)
                {
                    queue.PushTail(buffer, read);
                    queue.PopAll(ref messages);
                    foreach (NamedPipeMessage message in messages)
                    {
                        Handle(connection, message.UnpackMessage());
                    }
                }
            }
            catch (SocketException)
            {
            }
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Connection == connection);
            }
            connection.Socket.Close();
        }

        private void Handle(Connection connection, string text)
        {
            JObject json = JObject.Parse(text);
            var function = (FunctionId)json.Value<int>("function");
            int packetId = json.Value<int>("packetId");
            if (function == FunctionId.FunctionId_WriteInLog)
            {
                string message = json.Value<string>("message");
                Log("[add-in] {0}", message.TrimEnd());
                lock (_lock)
                {
                    if (_logPath != null)
                    {
                        File.AppendAllText(Path.Combine(_logPath, "addin.log"), message);
                    }
                }
                connection.Send(new WriteInLogAnswer { packetId = packetId });
                return;
            }
            Log("> {0} {1}", function.ToString().Replace("FunctionId_", ""), text);

            object answer;
            lock (_lock)
            {
                try
                {
                    answer = Serve(connection, function, packetId, json);
                }
                catch (Exception ex)
                {
                    answer = new { function, packetId, error = Error(ErrorType.LOCAL_UNHANDLED, ex.Message) };
                }
                Save();
            }
            if (answer != null)
            {
                connection.Send(answer);
            }
            Push(function, packetId);
        }

        private static ErrorAnswer Error(ErrorType errorId, string errorMsg)
        {
            return new ErrorAnswer { errorId = errorId, errorMsg = errorMsg };
        }

        private AccountData Account(string account)
        {
            return _data.accounts.FirstOrDefault(a => StringUtil.StringCompare(a.account, account) == 0);
        }

        /// <summary>The account of a request, or null when it is not the signed-in one.</summary>
        private AccountData Session(string account)
        {
            return StringUtil.StringCompare(account, _data.signedIn) == 0 ? Account(account) : null;
        }

        private static readonly ErrorAnswer NoSession = Error(ErrorType.INVALID_SESSION, "The session is not valid. Please sign in again.");

        private object Serve(Connection connection, FunctionId function, int packetId, JObject json)
        {
            switch (function)
            {
                case FunctionId.FunctionId_InitSDK:
                    {
                        var request = json.ToObject<InitRequest>();
                        _logPath = request.logPath.Replace('\\', '/');
                        Directory.CreateDirectory(_logPath);
                        return new InitAnswer { packetId = packetId, account = Account(_data.signedIn) != null ? _data.signedIn : "" };
                    }
                case FunctionId.FunctionId_Login:
                    return Login(json.ToObject<LoginRequest>());
                case FunctionId.FunctionId_GetCaptcha:
                    {
                        var request = json.ToObject<CaptchaRequest>();
                        string account;
                        if (request.sessionId == null || !_captchaSessions.TryGetValue(request.sessionId, out account))
                        {
                            return new CaptchaAnswer { packetId = packetId, error = Error(ErrorType.INVALID_SESSION, "The captcha session is not valid.") };
                        }
                        return new CaptchaAnswer { packetId = packetId, imgBase64 = DrawCaptcha(Account(account).captcha, (int)request.width, (int)request.height) };
                    }
                case FunctionId.FunctionId_VerifyCaptcha:
                    {
                        var request = json.ToObject<VerifyCaptchaRequest>();
                        string account;
                        if (request.sessionId == null || !_captchaSessions.TryGetValue(request.sessionId, out account))
                        {
                            return new VerifyCaptchaAnswer { packetId = packetId, error = Error(ErrorType.INVALID_SESSION, "The captcha session is not valid.") };
                        }
                        _captchaSessions.Remove(request.sessionId);
                        if (!string.Equals(request.code, Account(account).captcha, StringComparison.OrdinalIgnoreCase))
                        {
                            return new VerifyCaptchaAnswer { packetId = packetId, nextSessionId = NewCaptchaSession(account), error = Error(ErrorType.VERIFY_CAPTCHA_FAILED, "The code is wrong.") };
                        }
                        _captchaPassed.Add(account);
                        return new VerifyCaptchaAnswer { packetId = packetId };
                    }
                case FunctionId.FunctionId_CheckUpdate:
                    {
                        Version installed = new Version(_data.installedVersion);
                        AppUpdateStatus status = installed < new Version(_data.minimumVersion) ? AppUpdateStatus.FORCEUPDATE
                            : installed < new Version(_data.latestVersion) ? AppUpdateStatus.UPDATE : AppUpdateStatus.NOUPDATE;
                        return new CheckUpdateAnswer { packetId = packetId, appName = "QuataVik", appVersion = _data.latestVersion, updateStatus = status, updateInfo = _data.updateInfo };
                    }
                case FunctionId.FunctionId_Update:
                    _data.installedVersion = _data.latestVersion;
                    Log("updated to {0}", _data.installedVersion);
                    return new UpdateAnswer { packetId = packetId };
                case FunctionId.FunctionId_Feedback:
                    {
                        var request = json.ToObject<FeedbackRequest>();
                        string zip = request.filePath.Replace('\\', '/');
                        if (!File.Exists(zip))
                        {
                            return new FeedbackAnswer { packetId = packetId, error = Error(ErrorType.FILE_NOT_FOUND_X, "The file to upload is not there.") };
                        }
                        Directory.CreateDirectory(_feedbackDirectory);
                        string name = Path.Combine(_feedbackDirectory, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
                        File.Copy(zip, name + ".zip");
                        File.WriteAllText(name + ".txt", request.account + "\n" + request.content);
                        return new FeedbackAnswer { packetId = packetId, upload = true };
                    }
                case FunctionId.FunctionId_SubFullSyncNotify:
                case FunctionId.FunctionId_SubUserSessionExpired:
                case FunctionId.FunctionId_SubContact:
                case FunctionId.FunctionId_SubCalendar:
                    _subscriptions.Add(new Subscription { Connection = connection, PacketId = packetId, Function = function, Account = json.Value<string>("account") });
                    return null;
                case FunctionId.FunctionId_UnsubFullSyncNotify:
                case FunctionId.FunctionId_UnsubUserSessionExpired:
                case FunctionId.FunctionId_UnsubContact:
                case FunctionId.FunctionId_UnsubCalendar:
                    {
                        int subscribeId = json.Value<int>("packetIdSubscribe");
                        _subscriptions.RemoveAll(s => s.Connection == connection && s.PacketId == subscribeId);
                        return new { function, packetId };
                    }
            }

            AccountData data = Session(json.Value<string>("account"));
            if (data == null)
            {
                return new { function, packetId, error = NoSession };
            }
            switch (function)
            {
                case FunctionId.FunctionId_RefreshAllFolder:
                    return new FolderRefreshAllAnswer { packetId = packetId, calendarFolders = data.calendarFolders };
                case FunctionId.FunctionId_GetAlterMailList:
                    return new AlterMailListAnswer { packetId = packetId, mailList = data.alterMails.Select(m => new MailListUnit { alterMail = m }).ToList() };
                case FunctionId.FunctionId_SearchContactEx:
                    {
                        var request = json.ToObject<SearchContactExRequest>();
                        string term = request.searchTerm ?? "";
                        var found = data.directory.Where(u => new[] { u.name, u.displayName, u.email }.Any(s => s != null && s.IndexOf(term, StringComparison.OrdinalIgnoreCase) != -1));
                        return new SearchContactExAnswer { packetId = packetId, searchItems = found.Take(request.length).ToList() };
                    }
                case FunctionId.FunctionId_AddContact:
                    {
                        Contact contact = json.ToObject<AddContactRequest>().contact;
                        AddContact(data, contact, "contact added by the add-in");
                        return new AddContactAnswer { packetId = packetId, rid = contact.rid, itemId = contact.itemId };
                    }
                case FunctionId.FunctionId_UpdateContact:
                    {
                        Contact contact = json.ToObject<UpdateContactRequest>().contact;
                        int index = data.contacts.FindIndex(c => c.itemId == contact.itemId);
                        if (index == -1)
                        {
                            return new UpdateContactAnswer { packetId = packetId, error = Error(ErrorType.ACCESS_TARGET, "The contact does not exist.") };
                        }
                        contact.rid = data.contacts[index].rid;
                        data.contacts[index] = contact;
                        Log("contact changed by the add-in: {0} {1}", contact.itemId, contact.name);
                        Changed(data, contacts: new ContactSubscribeAnswer { contactsWithUpdate = new List<Contact> { contact } });
                        return new UpdateContactAnswer { packetId = packetId };
                    }
                case FunctionId.FunctionId_DeleteContact:
                    {
                        Contact contact = data.contacts.FirstOrDefault(c => c.itemId == json.ToObject<DeleteContactRequest>().contact.itemId);
                        if (contact == null)
                        {
                            return new DeleteContactAnswer { packetId = packetId, error = Error(ErrorType.ACCESS_TARGET, "The contact does not exist.") };
                        }
                        data.contacts.Remove(contact);
                        Log("contact deleted by the add-in: {0} {1}", contact.itemId, contact.name);
                        Changed(data, contacts: new ContactSubscribeAnswer { contactsWithDelete = new List<Contact> { contact } });
                        return new DeleteContactAnswer { packetId = packetId };
                    }
                case FunctionId.FunctionId_UpdateCalendarICS:
                    {
                        var request = json.ToObject<UpdateCalendarICSRequest>();
                        EventData read = ReadIcs(File.ReadAllLines(request.icsLocalPath.Replace('\\', '/')));
                        string itemId = string.IsNullOrEmpty(request.itemId) ? read.itemId : request.itemId;
                        EventData calendar = data.events.FirstOrDefault(e => e.itemId == itemId);
                        if (calendar == null)
                        {
                            calendar = new EventData { itemId = itemId, rid = _data.nextRid++, folderId = DefaultFolder(data).folderId };
                            data.events.Add(calendar);
                        }
                        calendar.subject = read.subject;
                        calendar.start = read.start;
                        calendar.end = read.end;
                        calendar.location = read.location;
                        calendar.description = read.description;
                        calendar.sequence++;
                        Log("event uploaded by the add-in: {0} {1} {2:yyyy-MM-dd HH:mm}", itemId, calendar.subject, calendar.start);
                        Changed(data, calendars: new CalendarSubscribeAnswer { calendarsWithUpdate = new List<Calendar> { ToCalendar(data, calendar) } });
                        return new UpdateCalendarICSAnswer { packetId = packetId, itemId = itemId };
                    }
                case FunctionId.FunctionId_DownloadCalendarICS:
                    {
                        var request = json.ToObject<DownloadCalendarICSRequest>();
                        EventData calendar = data.events.FirstOrDefault(e => e.itemId == request.itemId);
                        if (calendar == null)
                        {
                            return new DownloadCalendarICSAnswer { packetId = packetId, error = Error(ErrorType.ACCESS_TARGET, "The event does not exist.") };
                        }
                        File.WriteAllText(request.icsLocalPath.Replace('\\', '/'), WriteIcs(calendar));
                        return new DownloadCalendarICSAnswer { packetId = packetId };
                    }
                case FunctionId.FunctionId_DeleteCalendar:
                    {
                        EventData calendar = data.events.FirstOrDefault(e => e.itemId == json.Value<string>("itemId"));
                        if (calendar == null)
                        {
                            return new DeleteCalendarAnswer { packetId = packetId, error = Error(ErrorType.ACCESS_TARGET, "The event does not exist.") };
                        }
                        data.events.Remove(calendar);
                        Log("event deleted by the add-in: {0} {1}", calendar.itemId, calendar.subject);
                        Changed(data, calendars: new CalendarSubscribeAnswer { calendarsWithDelete = new List<Calendar> { ToCalendar(data, calendar) } });
                        return new DeleteCalendarAnswer { packetId = packetId };
                    }
                case FunctionId.FunctionId_RefreshAllCalendarInFolder:
                    _pendingResets.Add(data.account);
                    return new CalendarRefreshInFolderAnswer { packetId = packetId };
            }
            return new { function, packetId, error = Error(ErrorType.SERVICE_NOTFOUND, "This function is not served here.") };
        }

        private object Login(LoginRequest request)
        {
            AccountData data = Account(request.account);
            if (data == null)
            {
                return new LoginAnswer { packetId = request.packetId, error = Error(ErrorType.LOGIN_FAILED_ACCOUNT_NAME, "The account does not exist.") };
            }
            if (request.password != data.password)
            {
                return new LoginAnswer { packetId = request.packetId, error = Error(ErrorType.LOGIN_FAILED_ACCOUNT_PASSWORD, "The account or password is wrong.") };
            }
            if (!string.IsNullOrEmpty(data.captcha) && !_captchaPassed.Remove(data.account))
            {
                return new LoginAnswer { packetId = request.packetId, sessionId = NewCaptchaSession(data.account), error = Error(ErrorType.CAPTCHA_REQUIRED, "Please enter the code shown in the picture.") };
            }
            _data.signedIn = data.account;
            Log("signed in: {0}", data.account);
            return new LoginAnswer { packetId = request.packetId, account = data.account };
        }

        private string NewCaptchaSession(string account)
        {
            string sessionId = Guid.NewGuid().ToString("N");
            _captchaSessions[sessionId] = account;
            return sessionId;
        }

        private static string DrawCaptcha(string code, int width, int height)
        {
            using (var bitmap = new Bitmap(Math.Max(width, 60), Math.Max(height, 20)))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, bitmap.Height * 0.5f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                var random = new Random();
                for (int i = 0; i < 6; i++)
                {
                    graphics.DrawLine(Pens.LightGray, random.Next(bitmap.Width), random.Next(bitmap.Height), random.Next(bitmap.Width), random.Next(bitmap.Height));
                }
                graphics.DrawString(code, font, Brushes.DarkBlue, 4, bitmap.Height * 0.2f);
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>A new contact of the service: its ids, then the insert for the subscribers.</summary>
        private void AddContact(AccountData data, Contact contact, string what)
        {
            contact.rid = _data.nextRid++;
            contact.itemId = "contact-" + contact.rid;
            data.contacts.Add(contact);
            Log("{0}: {1} {2}", what, contact.itemId, contact.name);
            Changed(data, contacts: new ContactSubscribeAnswer { contactsWithInsert = new List<Contact> { contact } });
        }

        private static QuataVik.Folder DefaultFolder(AccountData data)
        {
            return data.calendarFolders.First(f => f.type == BLFolderType.FolderTypeLocalDefaultCalendar);
        }

        private static Calendar ToCalendar(AccountData data, EventData calendar)
        {
            QuataVik.Folder folder = data.calendarFolders.FirstOrDefault(f => f.folderId == calendar.folderId);
            return new Calendar { rid = calendar.rid, itemId = calendar.itemId, folderId = calendar.folderId, folderRid = folder == null ? 0 : folder.rid };
        }

        // What each subscription is to be sent once the current answer has gone.
        private readonly List<KeyValuePair<Subscription, object>> _pendingPushes = new List<KeyValuePair<Subscription, object>>();
        private readonly HashSet<string> _pendingResets = new HashSet<string>();

        /// <summary>Queues a push of the change to every subscription of the account.</summary>
        private void Changed(AccountData data, ContactSubscribeAnswer contacts = null, CalendarSubscribeAnswer calendars = null)
        {
            foreach (Subscription subscription in _subscriptions.Where(s => StringUtil.StringCompare(s.Account, data.account) == 0))
            {
                if (contacts != null && subscription.Function == FunctionId.FunctionId_SubContact)
                {
                    _pendingPushes.Add(new KeyValuePair<Subscription, object>(subscription, contacts));
                }
                if (calendars != null && subscription.Function == FunctionId.FunctionId_SubCalendar)
                {
                    _pendingPushes.Add(new KeyValuePair<Subscription, object>(subscription, calendars));
                }
            }
        }

        /// <summary>
        /// After an answer: a new contact or calendar subscription gets its reset at once, and the
        /// changes made meanwhile go to their subscribers.
        /// </summary>
        private void Push(FunctionId function, int packetId)
        {
            var pushes = new List<KeyValuePair<Subscription, object>>();
            lock (_lock)
            {
                Subscription subscribed = _subscriptions.FirstOrDefault(s => s.PacketId == packetId && s.Function == function);
                if (subscribed != null && (function == FunctionId.FunctionId_SubContact || function == FunctionId.FunctionId_SubCalendar))
                {
                    pushes.Add(new KeyValuePair<Subscription, object>(subscribed, Reset(subscribed)));
                }
                foreach (string account in _pendingResets)
                {
                    pushes.AddRange(_subscriptions.Where(s => s.Function == FunctionId.FunctionId_SubCalendar && StringUtil.StringCompare(s.Account, account) == 0)
                        .Select(s => new KeyValuePair<Subscription, object>(s, Reset(s))));
                }
                _pendingResets.Clear();
                pushes.AddRange(_pendingPushes);
                _pendingPushes.Clear();
            }
            foreach (var push in pushes)
            {
                ((dynamic)push.Value).packetId = push.Key.PacketId;
                push.Key.Connection.Send(push.Value);
            }
        }

        /// <summary>The whole of the account's contacts or events, or an error without a session.</summary>
        private object Reset(Subscription subscription)
        {
            AccountData data = Session(subscription.Account);
            if (subscription.Function == FunctionId.FunctionId_SubContact)
            {
                return data == null ? new ContactSubscribeAnswer { error = NoSession }
                    : new ContactSubscribeAnswer { contactsWithReset = data.contacts.ToList() };
            }
            return data == null ? new CalendarSubscribeAnswer { error = NoSession }
                : new CalendarSubscribeAnswer { calendarsWithReset = data.events.Select(e => ToCalendar(data, e)).ToList() };
        }

        private static string WriteIcs(EventData calendar)
        {
            return string.Join("\r\n", new[]
            {
                "BEGIN:VCALENDAR", "PRODID:-//QuataVik helper stand-in//EN", "VERSION:2.0", "METHOD:PUBLISH", "BEGIN:VEVENT",
                "UID:" + calendar.itemId,
                "SUMMARY:" + IcsText(calendar.subject),
                "DTSTART:" + calendar.start.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'"),
                "DTEND:" + calendar.end.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'"),
                "LOCATION:" + IcsText(calendar.location),
                "DESCRIPTION:" + IcsText(calendar.description),
                "SEQUENCE:" + calendar.sequence,
                "END:VEVENT", "END:VCALENDAR", ""
            });
        }

        private static string IcsText(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\n", "\\n");
        }

        /// <summary>The fields of the first VEVENT; the ICS text escapes are undone.</summary>
        private static EventData ReadIcs(string[] lines)
        {
            var calendar = new EventData();
            foreach (string line in lines.SkipWhile(l => l != "BEGIN:VEVENT").TakeWhile(l => l != "END:VEVENT"))
            {
                int colon = line.IndexOf(':');
                if (colon == -1)
                {
                    continue;
                }
                string name = line.Substring(0, colon).Split(';')[0];
                string value = line.Substring(colon + 1);
                string text = System.Text.RegularExpressions.Regex.Replace(value, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
                switch (name)
                {
                    case "UID": calendar.itemId = value; break;
                    case "SUMMARY": calendar.subject = text; break;
                    case "LOCATION": calendar.location = text; break;
                    case "DESCRIPTION": calendar.description = text; break;
                    case "DTSTART": calendar.start = IcsTime(value); break;
                    case "DTEND": calendar.end = IcsTime(value); break;
                }
            }
            return calendar;
        }

        private static DateTime IcsTime(string value)
        {
            DateTime time = DateTime.ParseExact(value.TrimEnd('Z'), new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd" }, null, System.Globalization.DateTimeStyles.None);
            return value.EndsWith("Z") ? DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime() : time;
        }

        private const string OperatorHelp =
            "operator commands (on the signed-in account):\n" +
            "  contact-add name;email;mobile      contact-edit name field=value      contact-delete name\n" +
            "  event-add folderId;subject;start;end (start, end: yyyy-MM-dd HH:mm)\n" +
            "  event-edit subject field=value (subject, start, end, location)      event-delete subject\n" +
            "  folder-delete folderId      expire      fullsync      print      quit";

        /// <summary>What the service does by itself: changes made elsewhere, expiry, full sync.</summary>
        private void Operator(string line)
        {
            string command = line.Split(' ')[0];
            string argument = line.Substring(command.Length).Trim();
            lock (_lock)
            {
                AccountData data = Account(_data.signedIn);
                if (command == "help" || data == null)
                {
                    Log(data == null ? "no account is signed in" : OperatorHelp);
                    return;
                }
                try
                {
                    Operator(data, command, argument);
                }
                catch (Exception ex)
                {
                    Log("{0}: {1}\n{2}", command, ex.Message, OperatorHelp);
                }
                Save();
            }
            Push(0, -1);
        }

        private void Operator(AccountData data, string command, string argument)
        {
            string[] parts = argument.Split(';');
            string name = argument.Split(' ')[0];
            string[] field = argument.Substring(name.Length).Trim().Split(new[] { '=' }, 2);
            switch (command)
            {
                case "contact-add":
                    {
                        var contact = new Contact { name = parts[0], email = parts[1], mobile = parts.Length > 2 ? parts[2] : "" };
                        AddContact(data, contact, "contact added");
                        break;
                    }
                case "contact-edit":
                    {
                        Contact contact = data.contacts.First(c => c.name == name);
                        SetField(contact, field[0], field[1]);
                        Changed(data, contacts: new ContactSubscribeAnswer { contactsWithUpdate = new List<Contact> { contact } });
                        Log("contact changed: {0} {1}={2}", contact.itemId, field[0], field[1]);
                        break;
                    }
                case "contact-delete":
                    {
                        Contact contact = data.contacts.First(c => c.name == argument);
                        data.contacts.Remove(contact);
                        Changed(data, contacts: new ContactSubscribeAnswer { contactsWithDelete = new List<Contact> { contact } });
                        Log("contact deleted: {0} {1}", contact.itemId, contact.name);
                        break;
                    }
                case "event-add":
                    {
                        var calendar = new EventData
                        {
                            itemId = Guid.NewGuid().ToString("N").ToUpperInvariant(), rid = _data.nextRid++, folderId = data.calendarFolders.First(f => f.folderId == parts[0]).folderId,
                            subject = parts[1], start = DateTime.Parse(parts[2]), end = DateTime.Parse(parts[3])
                        };
                        data.events.Add(calendar);
                        Changed(data, calendars: new CalendarSubscribeAnswer { calendarsWithInsert = new List<Calendar> { ToCalendar(data, calendar) } });
                        Log("event added: {0} {1}", calendar.itemId, calendar.subject);
                        break;
                    }
                case "event-edit":
                    {
                        EventData calendar = data.events.First(e => e.subject == name);
                        SetField(calendar, field[0], field[1]);
                        calendar.sequence++;
                        Changed(data, calendars: new CalendarSubscribeAnswer { calendarsWithUpdate = new List<Calendar> { ToCalendar(data, calendar) } });
                        Log("event changed: {0} {1}={2}", calendar.itemId, field[0], field[1]);
                        break;
                    }
                case "event-delete":
                    {
                        EventData calendar = data.events.First(e => e.subject == argument);
                        data.events.Remove(calendar);
                        Changed(data, calendars: new CalendarSubscribeAnswer { calendarsWithDelete = new List<Calendar> { ToCalendar(data, calendar) } });
                        Log("event deleted: {0} {1}", calendar.itemId, calendar.subject);
                        break;
                    }
                case "folder-delete":
                    data.calendarFolders.Remove(data.calendarFolders.First(f => f.folderId == argument && f.type != BLFolderType.FolderTypeLocalDefaultCalendar));
                    data.events.RemoveAll(e => e.folderId == argument);
                    Log("folder deleted: {0}", argument);
                    break;
                case "expire":
                    _data.signedIn = "";
                    QueueNotice(FunctionId.FunctionId_SubUserSessionExpired, data.account, new UserSessionExpiredNotificationSubAnswer { logoutAccount = data.account });
                    Log("session expired: {0}", data.account);
                    break;
                case "fullsync":
                    QueueNotice(FunctionId.FunctionId_SubFullSyncNotify, data.account, new FullSyncNotificationSubAnswer { syncAccount = data.account });
                    _pendingResets.Add(data.account);
                    _pendingPushes.AddRange(_subscriptions.Where(s => s.Function == FunctionId.FunctionId_SubContact && StringUtil.StringCompare(s.Account, data.account) == 0)
                        .Select(s => new KeyValuePair<Subscription, object>(s, Reset(s))));
                    Log("full sync: {0}", data.account);
                    break;
                case "print":
                    foreach (Contact contact in data.contacts)
                    {
                        Log("contact {0} | {1} | {2} | {3}", contact.itemId, contact.name, contact.email, contact.mobile);
                    }
                    foreach (EventData calendar in data.events)
                    {
                        Log("event {0} | {1} | {2:yyyy-MM-dd HH:mm} | {3:yyyy-MM-dd HH:mm} | folder {4}", calendar.itemId, calendar.subject, calendar.start, calendar.end, calendar.folderId);
                    }
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        private static void SetField(object target, string field, string value)
        {
            var property = target.GetType().GetProperty(field);
            property.SetValue(target, property.PropertyType == typeof(DateTime) ? (object)DateTime.Parse(value) : value);
        }

        private void QueueNotice(FunctionId function, string account, object notice)
        {
            foreach (Subscription subscription in _subscriptions.Where(s => s.Function == function && StringUtil.StringCompare(s.Account, account) == 0))
            {
                _pendingPushes.Add(new KeyValuePair<Subscription, object>(subscription, notice));
            }
        }
    }
}
