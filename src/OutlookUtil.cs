/*
 * Outlook add-in helpers, all static and all working through Globals.ThisAddIn.Application, for
 * finding the item being edited, inspecting accounts, listing and classifying mail folders,
 * probing whether COM items still exist, importing ICS files into a calendar, converting a mail to
 * an EML stream, and finding or creating a named folder. AllCurrentMailFolders must run once
 * before the folder tables are filled; until then GetFolderType answers "UserDefine" for every
 * folder, and EnumerateAllMailFolders skips no folder by name. Those two static tables and a
 * one-time flag are the only state shared between calls. LoadICS relies on CompareFolders and
 * IsMeeting, and RefreshFolder and AllCurrentMailFolders both resolve the user's account through
 * GetUserAccount.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using QuataVik;
using Exception = System.Exception;

namespace QuataVik
{
    /// <summary>
    /// 系统常用工具类
    /// </summary>
    internal class OutlookUtil
    {
        #region 相关的对象

        /// <summary>
        /// Looks in the active inspector window first and, only when none is open, in the active
        /// explorer's inline response. The attribute lets the AccessViolationException that reading
        /// ActiveInlineResponse can raise be caught here; the catch turns it into a null result.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static MailItem GetEditingMailItem()
        {
            MailItem mailItem = null;
            // When an inspector is open its CurrentItem decides alone, so an open contact window
            // gives null even if a mail is being answered inline.
            Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
            if (inspector != null)
            {
                mailItem = inspector.CurrentItem as MailItem;
            }
            else
            {
                // 获取当前编辑的邮件
                Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                try
                {
                    // Only an access violation is caught; any other exception from the explorer
                    // goes to the caller.
                    if (explorer.ActiveInlineResponse != null)
                    {
                        if (explorer.ActiveInlineResponse is MailItem)
                        {
                            mailItem = explorer.ActiveInlineResponse as MailItem;
                        }
                    }
                }
                catch (System.AccessViolationException)
                {
                    mailItem = null;
                }
            }
            return mailItem;
        }

        /// <summary>
        /// Same lookup as GetEditingMailItem, but it yields an AppointmentItem. It returns null
        /// when the current inspector or inline item is of another type.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static AppointmentItem GetEditingAppointmentItem()
        {
            AppointmentItem item = null;
            Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
            if (inspector != null)
            {
                item = inspector.CurrentItem as AppointmentItem;
            }
            else
            {
                // 获取当前编辑的日程
                Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                try
                {
                    if (explorer.ActiveInlineResponse != null)
                    {
                        if (explorer.ActiveInlineResponse is AppointmentItem)
                        {
                            item = explorer.ActiveInlineResponse as AppointmentItem;
                        }
                    }
                }
                catch (System.AccessViolationException)
                {
                    item = null;
                }
            }

            return item;
        }


        /// <summary>
        /// Same lookup as GetEditingMailItem, but it yields a ContactItem. It returns null when the
        /// current inspector or inline item is of another type.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static ContactItem GetEditingContactItem()
        {
            ContactItem item = null;
            Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
            if (inspector != null)
            {
                item = inspector.CurrentItem as ContactItem;
            }
            else
            {
                // 获取当前编辑的联系人
                Explorer explorer = Globals.ThisAddIn.Application.ActiveExplorer();
                try
                {
                    if (explorer.ActiveInlineResponse != null)
                    {
                        // Returns a contact only when the inline item is a ContactItem.
                        if (explorer.ActiveInlineResponse is ContactItem)
                        {
                            item = explorer.ActiveInlineResponse as ContactItem;
                        }
                    }
                }
                catch (System.AccessViolationException)
                {
                    item = null;
                }
            }

            return item;
        }
        #endregion


        #region EMAIL相关的操作
        /// <summary>
        /// 查看Outlook中的账户列表
        /// </summary>
        /// <returns>账户列表集合</returns>
        public static List<string> GetOutlookCurrentEmails()
        {
            // Gives the SmtpAddress of every configured account in the order Outlook lists them,
            // duplicates included; a null Accounts collection gives an empty list.
            Microsoft.Office.Interop.Outlook.NameSpace nameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
            Microsoft.Office.Interop.Outlook.Accounts accounts = nameSpace.Accounts;
            if (accounts != null)
            {
                List<string> emailCollection = new List<string>();
                foreach (Microsoft.Office.Interop.Outlook.Account account in accounts)
                {
                    emailCollection.Add(account.SmtpAddress);
                }

                return emailCollection;
            }

            return new List<string>(0);
        }

        /// <summary>
        /// 判断是否是Exchange账户
        /// </summary>
        /// <param name="email">账户</param>
        /// <returns>是或否</returns>
        public static bool HasExchangeEmail(string email)
        {
            // True when some Exchange or Exchange ActiveSync account matches. A null or empty
            // email matches the first such account found, so with one POP and one Exchange
            // account, HasExchangeEmail("") is true. Otherwise the address must compare equal
            // through StringUtil.StringCompare.
            Microsoft.Office.Interop.Outlook.NameSpace nameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
            Microsoft.Office.Interop.Outlook.Accounts accounts = nameSpace.Accounts;
            if (accounts != null)
            {
                foreach (Microsoft.Office.Interop.Outlook.Account account in accounts)
                {
                    if (account.AccountType == OlAccountType.olEas || account.AccountType == OlAccountType.olExchange)
                    {
                        if (string.IsNullOrEmpty(email))
                        {
                            return true;
                        }

                        if (StringUtil.StringCompare(email, account.SmtpAddress) == 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region Folders相关的操作
        /// <summary>
        /// Reads one boolean MAPI property by its proptag through the folder's PropertyAccessor.
        /// Any exception, including a COMException from the property read, is traced and gives
        /// false, so a folder whose property cannot be read counts as visible.
        /// </summary>
        public static bool CheckFolderIsHidden(Outlook.Folder folder)
        {
            try
            {
                PropertyAccessor accessor = folder.PropertyAccessor;
                if (accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x10F4000B"))
                {
                    return true;
                }
                return false;
            }
            catch (COMException ce)
            {
                Trace.WriteLine(ce, "checkFolderHidden COMException");
                return false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "checkFolderHidden Exception");
                return false;
            }
        }

        /// <summary>
        /// Display names of default folders that hold mail but are not among the six classified
        /// kinds. Matching is by name only, so a user folder that shares such a name is skipped as
        /// well, anywhere in the tree. Filled by CheckNonUserDefineFolder.
        /// </summary>
        static List<string> NON_SERVER_MAILFOLDERS = new List<string>();
        /// <summary>
        /// Maps the FolderPath of each classified default mail folder to its type tag. Filled once
        /// by CheckNonUserDefineFolder and read by GetFolderType.
        /// </summary>
        static Dictionary<string, string> SPECIAL_FOLDER_LIST = new Dictionary<string, string>();
        /* Folder类型
         INBOX:收件箱
         DRAFTS:草稿
         SENT:发件箱
         DELETED:已删除
         JUNK:垃圾邮件
         UserDefine:用户自定义的邮箱
         */
        public static string GetFolderType(Outlook.Folder folder)
        {
            // Exact FolderPath lookup; a folder that was moved or renamed after the table was
            // filled falls back to "UserDefine".
            if (SPECIAL_FOLDER_LIST.ContainsKey(folder.FolderPath))
            {
                return SPECIAL_FOLDER_LIST[folder.FolderPath];
            }

            return "UserDefine";
        }

        /// <summary>
        /// Walks the tree depth first. It adds each visible folder except the root, which it
        /// recognises because its FolderPath equals path. It then descends into children whose
        /// default item type is mail and whose name is not excluded. For root → Inbox → Projects
        /// the list grows to [Inbox, Projects]. The same list object collects results across all
        /// recursion levels.
        /// </summary>
        public static void EnumerateAllMailFolders(Outlook.Folder folder, string path, ref List<Outlook.Folder> mailFolderList)
        {
            
                if (!NON_SERVER_MAILFOLDERS.Contains(folder.Name))
                {
                    // A hidden folder is dropped together with its whole subtree, because
                    // recursion stops here.
                    bool isHiddenFolder = OutlookUtil.CheckFolderIsHidden(folder);
                    if (isHiddenFolder == false)
                    {
                        if (!folder.FolderPath.Equals(path))
                        {
                            mailFolderList.Add(folder);
                        }
                        Outlook.Folders childFolders = folder.Folders;
                        if (childFolders.Count > 0)
                        {
                            foreach (Outlook.Folder childFolder in childFolders)
                            {
                                // Only the child's DefaultItemType is checked, so a mail folder
                                // nested under a calendar folder is never reached.
                                if (childFolder.DefaultItemType == OlItemType.olMailItem)
                                {
                                    if (!NON_SERVER_MAILFOLDERS.Contains(childFolder.Name))
                                    {
                                        EnumerateAllMailFolders(childFolder, path, ref mailFolderList);
                                    }
                                }
                            }
                        }
                    }

                }
            
        }

        /// <summary>
        /// Set only after every default folder kind has been classified, so the classification pass
        /// runs once per process.
        /// </summary>
        static bool NON_USER_DEFINE_FOLDER_CHECKED = false;
        /// <summary>
        /// Classifies one default folder kind. Deleted, inbox, drafts, sent, junk and outbox
        /// folders get a type tag keyed by FolderPath. Any other kind whose folder holds mail adds
        /// its name to the exclusion list. Exceptions, for example from GetDefaultFolder, are
        /// traced and ignored, so one failing kind does not stop the caller's loop.
        /// </summary>
        public static void CheckNonUserDefineFolder(OlDefaultFolders defaultFolder)
        {
            try
            {
                MAPIFolder folder = Globals.ThisAddIn.Application.Session.GetDefaultFolder(defaultFolder);

                if (!(defaultFolder == OlDefaultFolders.olFolderDeletedItems
                    || defaultFolder == OlDefaultFolders.olFolderInbox
                    || defaultFolder == OlDefaultFolders.olFolderDrafts
                    || defaultFolder == OlDefaultFolders.olFolderSentMail
                    || defaultFolder == OlDefaultFolders.olFolderJunk
                    || defaultFolder == OlDefaultFolders.olFolderOutbox))
                {
                    if (folder != null && folder.DefaultItemType == OlItemType.olMailItem
                        && NON_SERVER_MAILFOLDERS.Contains(folder.Name) == false)
                    {
                        NON_SERVER_MAILFOLDERS.Add(folder.Name);
                    }
                    // Unclassified kinds end here, so only the six listed kinds reach the switch
                    // below.
                    return;
                }

                if (folder != null && folder.DefaultItemType == OlItemType.olMailItem
                    && !SPECIAL_FOLDER_LIST.ContainsKey(folder.FolderPath))
                {
                    String type = "UserDefine";
                    // Only the six kinds that pass the check above get here, and both outbox and
                    // sent map to "SENT".
                    switch (defaultFolder)
                    {   
                        case OlDefaultFolders.olFolderDeletedItems:
                            type = "DELETED";
                            break;
                        case OlDefaultFolders.olFolderInbox:
                            type = "INBOX";
                            break;
                        case OlDefaultFolders.olFolderDrafts:
                            type = "DRAFTS";
                            break;
                        case OlDefaultFolders.olFolderOutbox:
                        case OlDefaultFolders.olFolderSentMail:
                            type = "SENT";
                            break;
                        case OlDefaultFolders.olFolderJunk:
                            type = "JUNK";
                            break;
                    }
                    SPECIAL_FOLDER_LIST[folder.FolderPath] = type;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "CheckNonUserDefineFolder Exception");
            }
        }

        /// <summary>
        /// Returns every visible mail folder under the root of the user's delivery store, with the
        /// root itself left out. The first call fills the two static tables that
        /// EnumerateAllMailFolders and GetFolderType read.
        /// </summary>
        public static List<Outlook.Folder> AllCurrentMailFolders()
        {
            Outlook.Application application = Globals.ThisAddIn.Application;

            if (NON_USER_DEFINE_FOLDER_CHECKED == false)
            {
                // Every member of OlDefaultFolders is tried, and a kind that fails only costs its
                // own entry.
                var allFolderTypes = Enum.GetValues(typeof(OlDefaultFolders));
                foreach (var defaultFolder in allFolderTypes)
                {
                    CheckNonUserDefineFolder((OlDefaultFolders)defaultFolder);
                }

                NON_USER_DEFINE_FOLDER_CHECKED = true;
            }
            

            // Without a non-EAS account of the logged-in user there are no folders to list.
            Outlook.Account currentAccount = GetUserAccount(Globals.ThisAddIn.GlobalData.UserName);
            if (currentAccount == null)
            {
                return new List<Outlook.Folder>();
            }
            Outlook.Folder folder = currentAccount.DeliveryStore.GetRootFolder() as Outlook.Folder; //获取根目录

            // The root's path is passed down so the recursion can recognise the root and leave it
            // out.
            string path = folder.FolderPath;
            List<Outlook.Folder> mailFolderList = new List<Outlook.Folder>();
            EnumerateAllMailFolders(folder, path, ref mailFolderList);

            return mailFolderList;
        }
        #endregion

        #region 状态检查

        /// <summary>
        /// True only for a live form whose handle belongs to another thread. The short-circuit on
        /// FormDisposed means a null form never reaches InvokeRequired.
        /// </summary>
        public static bool FormInvokeRequired(Form form)
        {
            if (FormDisposed(form) || (!form.InvokeRequired))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null form counts as disposed, so callers can check both cases in one call.
        /// </summary>
        public static bool FormDisposed(Form form)
        {
            if (form == null || form.IsDisposed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查Folder是否被删除了
        /// </summary>
        /// <param name="folder"></param>
        /// <returns>True or False</returns>
        public static bool FolderItemIsRemoved(ref Microsoft.Office.Interop.Outlook.MAPIFolder folder)
        {
            // A null folder counts as removed. Otherwise it reads Items as a probe, and any
            // exception both returns true and clears the caller's variable through ref, so later
            // calls see null.
            try
            {
                if (folder == null)
                {
                    return true;
                }
                // The value is discarded; the read exists only to raise an exception when the
                // folder no longer exists.
                var items = folder.Items;
                return false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "FolderItemIsRemoved Failed");
                folder = null;
                return true;
            }
        }

        /// <summary>
        /// 检查ContactItem是否被删除了
        /// </summary>
        /// <param name="ContactItem"></param>
        /// <returns>True or False</returns>
        public static bool ContactItemIsRemoved(ref Microsoft.Office.Interop.Outlook.ContactItem item)
        {
            // Same probe as FolderItemIsRemoved, using FullName. A failure nulls the caller's
            // reference.
            try
            {
                if (item == null)
                {
                    return true;
                }
                var fullName = item.FullName;
                return false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "ContactItemIsRemoved Failed");
                item = null;
                return true;
            }
        }

        /// <summary>
        /// True when some open inspector shows a contact with the same entry ID. A null contact, or
        /// one with an empty EntryID, gives false without looking at any inspector. Any exception
        /// is traced and the method answers false.
        /// </summary>
        public static bool ConactHasInspector(ContactItem contactItem)
        {
            bool hasInspector = false;
            try
            {
                if (contactItem == null || String.IsNullOrEmpty(contactItem.EntryID))
                {
                    return hasInspector;
                }

                foreach (Inspector inspector in Globals.ThisAddIn.Application.Inspectors)
                {
                    ContactItem currentItem = inspector.CurrentItem as ContactItem;
                    if (currentItem != null && !String.IsNullOrEmpty(currentItem.EntryID))
                    {
                        // Session.CompareEntryIDs decides whether the two IDs name the same item,
                        // rather than comparing the strings. The loop stops at the first match.
                        hasInspector = Globals.ThisAddIn.Application.Session.CompareEntryIDs(currentItem.EntryID, contactItem.EntryID);
                        if (hasInspector)
                        {
                            break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "ConactHasInspector Exception");
            }

            return hasInspector;
        }

        /// <summary>
        /// 检查AppointmentItem是否被删除了
        /// </summary>
        /// <param name="appointmentItem"></param>
        /// <returns>True or False</returns>
        public static bool AppointmentItemIsRemoved(ref Microsoft.Office.Interop.Outlook.AppointmentItem item)
        {
            // Same probe as FolderItemIsRemoved, using Body. A failure nulls the caller's
            // reference.
            try
            {
                if (item == null)
                {
                    return true;
                }
                var body = item.Body;
                return false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "AppointmentItemIsRemoved Failed");
                item = null;
                return true;
            }
        }


        #endregion

        #region ICS and Meeting Item

        /// <summary>
        /// Imports an ICS file. SyncUtil.FormatICSFromServer expands the local file into a list of
        /// ICS paths. Each path is opened with OpenSharedItem: a meeting request yields its
        /// associated appointment, and a plain appointment is used directly. The last successful
        /// item is then moved to folder when that differs from the default calendar, adjusted and
        /// saved. The method returns null when nothing imports or an exception occurs.
        /// </summary>
        public static AppointmentItem LoadICS(string icsLocalPath, MAPIFolder folder,bool removeWhenSuccess = true)
        {
            // For a version string beginning "16.0", the key becomes
            // Software\Microsoft\Office\16.0\Outlook\Options\Calendar. The version string must
            // have at least four characters.
            string version = ThisAddIn.GetAppicationVersion().Substring(0, 4);
            string key = string.Format(@"Software\Microsoft\Office\{0}\Outlook\Options\Calendar", version);
            // The key is opened writable, and created when Outlook has not written it yet, because
            // ExtractOrganizedMeetings is changed for the import and restored in the finally
            // block, so the user's own setting is only overridden for the duration of the call.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key);
            // A missing value reads as 0, and the finally block writes that 0 back, so an absent
            // value is left stored as 0 rather than removed.
            int extractOrganizedMeetings = (int)rk.GetValue("ExtractOrganizedMeetings", 0);
            rk.SetValue("ExtractOrganizedMeetings", 1, Microsoft.Win32.RegistryValueKind.DWord);

            List<string> icsList = new List<string>();
            SyncUtil.FormatICSFromServer(icsLocalPath, icsList);

            AppointmentItem result = null;

            try
            {
                Outlook.NameSpace nameSpace = Globals.ThisAddIn.Application.GetNamespace("MAPI");
                foreach (string icsPath in icsList)
                {
                    object item = nameSpace.OpenSharedItem(icsPath);
                    MeetingItem meetingItem = item as MeetingItem;
                    if (meetingItem != null)
                    {
                        // Passing true adds the associated appointment to the calendar.
                        AppointmentItem appointmentItem = meetingItem.GetAssociatedAppointment(true);

                        if (appointmentItem != null)
                        {
                            // Runs before the optional deletion below, while the file at icsPath
                            // still exists.
                            SyncUtil.InsertMissingMessageFromICS(appointmentItem, icsPath);
                            appointmentItem.ResponseRequested = true;

                            if (removeWhenSuccess)
                            {
                                // Files are deleted only after their item was produced, so paths
                                // that fail to import stay on disk.
                                File.Delete(icsPath);
                            }

                            result = appointmentItem;
                        }
                    }


                    // An item is at most one of the two types, so at most one branch applies. Each
                    // success overwrites result, so with several ICS paths only the last imported
                    // item is moved, adjusted and saved.
                    AppointmentItem plainAppointmentItem = item as AppointmentItem;
                    if (plainAppointmentItem != null)
                    {
                        if (removeWhenSuccess)
                        {
                            File.Delete(icsPath);
                        }

                        result = plainAppointmentItem;
                    }
                }


                // CompareFolders gives 0 only for equal entry IDs, so the move happens only when
                // the target is a different folder.
                if (result != null && CompareFolders(folder, Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)) != 0)
                {
                    AppointmentItem appointmentItem = result.Move(folder) as AppointmentItem;
                    if (appointmentItem != null)
                    {
                        // Move returns the relocated item and leaves the original reference
                        // stale, so it is replaced and later edits apply to the item in the
                        // target folder.
                        result = appointmentItem;
                        if (IsMeeting(result))
                        {
                            string subject = result.Subject;
                            // For "Team: Review", IndexOf gives 4 and the new subject is "
                            // Review", keeping the leading space. Without a colon IndexOf is -1,
                            // Substring(0) returns the whole string, and the subject is unchanged.
                            int index = subject.IndexOf(":");
                            string formatedSubject = subject.Substring(index + 1);
                            result.Subject = formatedSubject;
                        }
                    }

                }

                if (result != null)
                {
                    if (result.IsRecurring == false)
                    {
                        //一次性日程 且已经结束 则关闭提醒
                        TimeSpan time = DateTime.Now - result.End;
                        // Days is truncated toward zero. An end 1 day 3 hours ago gives 1 and
                        // turns the reminder off, while 23 hours ago, or any future end, gives 0
                        // or less and keeps it.
                        if (time.Days >= 1)
                        {
                            result.ReminderSet = false;
                        }
                    }

                    Trace.WriteLine(string.Format("LoadICS isRecurring={0} end={1} subject={2}", result.IsRecurring, result.End, result.Subject));
                    // A single Save persists the move, the trimmed subject and the reminder change
                    // together.
                    result.Save();
                }


                return result;
            }
            catch (Exception e)
            {
                // Only the message is logged. Control then passes through the finally block and
                // the method returns null.
                Trace.WriteLine(string.Format("LoadICS {0} errorMessage {1}", icsLocalPath, e.Message));
            }
            finally
            {
                rk.SetValue("ExtractOrganizedMeetings", extractOrganizedMeetings, Microsoft.Win32.RegistryValueKind.DWord);
                rk.Close();
            }

            return null;
        }

        /// <summary>
        /// 检查是否是会议日程
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool IsMeeting(AppointmentItem item)
        {
            // Any status other than olNonMeeting counts as a meeting. An exception from the
            // property is traced and reported as not a meeting.
            try
            {
                if (item.MeetingStatus == OlMeetingStatus.olNonMeeting)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "IsMeeting Failed");
            }

            return false;
        }

        /// <summary>
        /// True for a meeting when email equals the organizer's address, a recipient's Address, or
        /// a recipient's AddressEntry address. Object.Equals on strings is an exact, case-sensitive
        /// match. An empty email, a non-meeting or any exception gives false.
        /// </summary>
        public static bool IsMeetingBelongUser(AppointmentItem item, string email)
        {
            try
            {
                if (IsMeeting(item) == true && !String.IsNullOrEmpty(email))
                {
                    if (item.GetOrganizer() != null && Object.Equals(item.GetOrganizer().Address, email))
                    {
                        return true;
                    }

                    foreach (Recipient recipient in item.Recipients)
                    {
                        if (recipient != null)
                        {
                            if (Object.Equals(recipient.Address, email))
                            {
                                return true;
                            }

                            if (recipient.AddressEntry != null && Object.Equals(recipient.AddressEntry.Address, email))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "IsMeetingBelongUser Failed");
            }

            return false;
        }

        #endregion

        #region EML和ICS生成相关操作

        public static Stream GetEmlStream(Outlook.MailItem item)
        {
            // Creates MAPI's IConverterSession from its CLSID and sets quoted-printable encoding
            // and RFC 822 output. The MAPI message behind the mail is then written into an
            // in-memory COM stream, with addresses in SMTP form.
            var type = Type.GetTypeFromCLSID(MAPIMessageConverter.CLSID_IConverterSession);
            var converterSession = Activator.CreateInstance(type);
            var session = (MAPIMessageConverter.IConverterSession)converterSession;
            if (session != null)
            {
                uint result = session.SetEncoding(MAPIMessageConverter.ENCODINGTYPE.IET_QP);
                result = session.SetSaveFormat(MAPIMessageConverter.MIMESAVETYPE.SAVE_RFC822);
                ComMemoryStream comMemoryStream = new ComMemoryStream();

                result = session.MAPIToMIMEStm((MAPIMessageConverter.IMessage)item.MAPIOBJECT, comMemoryStream, MAPIMessageConverter.MAPITOMIMEFLAGS.CCSF_SMTP);

                // A non-zero HRESULT from the conversion becomes an ArgumentException. On success
                // the stream is rewound so readers start at the first byte.
                if (result != 0)
                {
                    throw new ArgumentException("There are some invalid COM arguments");
                }
                else
                {
                    comMemoryStream.Position = 0;
                    return comMemoryStream;
                }
            }

            return null;
        }
        #endregion
       
        public static string PS_INTERNET_HEADERS = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/x-aliyun-realfrom";

        /// <summary>
        /// Returns the first account, skipping Exchange ActiveSync ones, whose CurrentUser address
        /// equals userName with ordinal, case-sensitive equality. It returns null when none
        /// matches.
        /// </summary>
        public static Outlook.Account GetUserAccount(string userName)
        {
            Outlook.Account result = null;
            foreach (Outlook.Account account in Globals.ThisAddIn.Application.Session.Accounts)
            {
                if(account == null)
                {
                    continue;
                }

                if (account.AccountType == OlAccountType.olEas)
                {
                    continue;
                }

                Recipient recipient = account.CurrentUser;
                if (recipient.Address == userName)
                {
                    result = account;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds or creates folderName in up to three stages. The first searches the top-level mail
        /// store whose StoreID matches the user's delivery store. The second falls back to the
        /// first top-level mail store of any account. The third uses the default folder of
        /// foldersType. The first two stages match by Contains, so "Sync" also matches "Sync
        /// Backup", and create the folder in that store when no child matches. The third matches
        /// the exact name.
        /// </summary>
        public static void RefreshFolder(ref Microsoft.Office.Interop.Outlook.MAPIFolder folder, String folderName, Microsoft.Office.Interop.Outlook.OlItemType itemType, Microsoft.Office.Interop.Outlook.OlDefaultFolders foldersType)
        {

            Account account = GetUserAccount(Globals.ThisAddIn.GlobalData.UserName);

            if (account != null)
            {
                foreach (Microsoft.Office.Interop.Outlook.Folder item in Globals.ThisAddIn.Application.Session.Folders)
                {
                    try
                    {
                        // Comparing StoreID ties this stage to the user's own store. The loop
                        // breaks after that store whether a folder was found or created.
                        if (item.Store.StoreID == account.DeliveryStore.StoreID && item.DefaultItemType == OlItemType.olMailItem)
                        {
                            foreach(MAPIFolder folderItem in item.Folders) {
                                if (folderItem.Name.Contains(folderName) && folderItem.DefaultItemType == itemType)
                                {
                                    folder = folderItem;
                                }
                                if (folder != null) {
                                    break;
                                }
                            }

                            if (folder == null)
                            {
                                folder = item.Folders.Add(folderName, foldersType);
                            }
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure in one store is traced and the loop goes on with the next
                        // store.
                        Trace.WriteLine(e, "SearchFolder Failed");
                    }
                }
            }

            if (folder == null)
            {
                foreach (Microsoft.Office.Interop.Outlook.Folder item in Globals.ThisAddIn.Application.Session.Folders)
                {
                    try
                    {
                        // This stage does not check which account owns the store; the first
                        // top-level store whose default item type is mail is used.
                        if (item.DefaultItemType == OlItemType.olMailItem)
                        {
                            foreach (MAPIFolder folderItem in item.Folders)
                            {
                                if (folderItem.Name.Contains(folderName) && folderItem.DefaultItemType == itemType)
                                {
                                    folder = folderItem;
                                }
                                if (folder != null)
                                {
                                    break;
                                }
                            }

                            if (folder == null)
                            {
                                folder = item.Folders.Add(folderName, foldersType);
                            }
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e, "SearchFolderFailed {0}");
                    }
                }
            }

            if (folder == null)
            {
                // Last stage: an exact-name child of the default folder returns at once, otherwise
                // a new child is added there.
                Outlook.Folder defaultFolder = Globals.ThisAddIn.Application.Session.GetDefaultFolder(foldersType) as Outlook.Folder;
                foreach (Outlook.Folder f in defaultFolder.Folders)
                {
                    if (f.Name.Equals(folderName))
                    {
                        folder = f;
                        return;
                    }
                }

                folder = defaultFolder.Folders.Add(folderName, foldersType);
            }
        }

     

        /// <summary>
        /// Returns StringUtil.StringCompare of the two entry IDs, where 0 means the same folder.
        /// When either folder is null it returns -1, so a null never compares equal.
        /// </summary>
        public static int CompareFolders(MAPIFolder folderLeft, MAPIFolder folderRight)
        {
            if (folderLeft != null && folderRight != null)
            {
                return StringUtil.StringCompare(folderLeft.EntryID, folderRight.EntryID);
            }
            return -1;
        }

        /// <summary>
        /// Asks WinApiProvider for the foreground window and the process that owns it. It compares
        /// that process ID with the current process, so the result is true only when one of this
        /// process's windows has focus. Any exception is traced and gives false.
        /// </summary>
        public static bool isOutlookActive()
        {
            try
            {
                IntPtr hWnd = WinApiProvider.GetForegroundWindow();
                StringBuilder sb = new StringBuilder(260);
                int length = WinApiProvider.GetWindowText(hWnd, sb, sb.Capacity);

                int outlookProcessId = 0;
                WinApiProvider.GetWindowThreadProcessId(hWnd, out outlookProcessId);

                Trace.WriteLine(string.Format("outlook active={0}", outlookProcessId.Equals(System.Diagnostics.Process.GetCurrentProcess().Id)));
                return outlookProcessId.Equals(System.Diagnostics.Process.GetCurrentProcess().Id);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e, "isOutlookActive Exception");
            }
            return false;
        }
    }
}
