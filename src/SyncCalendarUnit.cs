/*
 * Keeps Outlook calendar folders in step with the server's calendars for one signed-in user. The
 * set covers the mailbox's default calendar plus one Outlook folder per server folder, each held
 * as a HolderData in the queue from SyncBaseUnit. SyncPrepare or HandleFolderRefresh fills that
 * queue and pairs folders through the [owner_id] tag in their names. DoSync subscribes to the
 * server; the callback stores incremental updates under a lock and hands a full reset list to the
 * UI thread, where a pass under the sync mark reconciles one folder by the server id stamped on
 * each item. Outlook events on the default calendar send local adds, time moves and deletions to
 * the server, and adds and deletions are ignored while the sync mark is set.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Dynamic;

/*
 日历相关
*/

namespace QuataVik
{
    public class SyncCalendarUnit : SyncBaseUnit
    {
        /// <summary>
        /// Holder for the mailbox's default calendar folder. SyncCalendarWithReset compares against
        /// it to choose the self path over the shared path, and HandleFolderRefresh attaches the
        /// server's local-default folder to it.
        /// </summary>
        protected HolderData _syncDataFromOutlookDefault;
        /// <summary>
        /// Incremental updates pushed by the subscription callback. They are merged by rid under
        /// _calendarsUpdateLock and taken whole by PopCalendarsListWithLock; the field is null when
        /// nothing is pending.
        /// </summary>
        protected List<Calendar> _calendarsUpdate;

        /// <summary>
        /// Subscription id written by SubscribeCalendar through a ref argument. It is -1 until the
        /// first subscription and is passed to UnsubscribeCalendar before each new one.
        /// </summary>
        protected int _calendarSubId = -1;
        protected bool _calendarNeedBind;
        protected bool _calendarResetEmptyBefore;
        /// <summary>
        /// Guards _calendarsUpdate, which the subscription callback writes before marshalling to
        /// the UI thread and which the UI-thread pass reads.
        /// </summary>
        protected object _calendarsUpdateLock = new object();
        /// <summary>
        /// Server ids of non-meeting items whose time was moved inside the default calendar.
        /// MarkItemNeedUpdate adds them, and the self reset pass removes each one after sending the
        /// item with UpdateCalendarToServer.
        /// </summary>
        protected HashSet<string> _calendarMoveItemId = new HashSet<string>();
        /// <summary>
        /// Filled by UpdateCalendarToServer after the server accepts a change.
        /// SyncCalendarWithUpdate removes an id the first time its update comes back instead of
        /// downloading the item again.
        /// </summary>
        protected HashSet<string> _calendarUpdateItemId = new HashSet<string>();     //点击iOS删除日程,Outlook本地日程同步更新引起的提示更新现象
        /// <summary>
        /// Server ids deleted in Outlook and sent to the server. Reset passes do not pull these
        /// back, and a failed delete takes the id out again.
        /// </summary>
        protected HashSet<string> _removeCalendarUid = new HashSet<string>();
        /// <summary>
        /// Server ids with a download in flight. An id is added only when the request is accepted
        /// and removed in its callback, so a second pull for the same id is skipped meanwhile.
        /// </summary>
        protected HashSet<string> _pullCalendarUid = new HashSet<string>();
        /// <summary>
        /// Server ids whose download produced no item or an out-of-range item. Nothing removes
        /// them, so reset passes skip these ids for the life of the unit.
        /// </summary>
        protected HashSet<string> _loadFailedCalendarUid = new HashSet<string>();

        /// <summary>
        /// Fixed once, when the unit is constructed, not per pass. IsCalendarOutOfRange compares
        /// non-recurring start times against it.
        /// </summary>
        protected DateTime _sixMonthAgo = DateTime.Now.AddMonths(-6);

        public SyncCalendarUnit(Control control)
            : base(control)
        { }

        /// <summary>
        /// Queues the add-in folders of every owner (the false argument), then drains the queue and
        /// removes from each folder only the items this user synced. The default calendar is queued
        /// first by ReadAllFolerFromOutlook, so its synced items are cleared as well. The queue is
        /// empty afterwards.
        /// </summary>
        public override void ClearSyncData()
        {

            //清除本插件创建的文件夹的所有日程
            ReadAllFolerFromOutlook(false);

            while (_syncDataFromOutlook.Count != 0)
            {
                var syncData = _syncDataFromOutlook.Dequeue();
                ClearDataInTheFolder(syncData._FolderFromOutlook);
            }

        }

        /// <summary>
        /// Enqueues the default calendar and this user's folders with no server folder attached
        /// yet; HandleFolderRefresh attaches server folders later by matching names.
        /// </summary>
        public override void SyncPrepare()
        {
            ///未初始化的文件夹是不能修改文件夹名字的，这里需要注意下，会有概率发现
            ReadAllFolerFromOutlook();
        }

        /// <summary>
        /// The work runs synchronously on the UI thread through Invoke. An answer with an error, a
        /// null list or no folders changes nothing. Otherwise the server folders are matched
        /// against the queued Outlook folders by the id parsed from each folder name: a matched
        /// holder gets its server folder, this user's folders with no server counterpart are
        /// emptied and deleted, and each server folder left unmatched gets a new Outlook folder
        /// appended to the queue.
        /// </summary>
        public override void HandleFolderRefresh(FolderRefreshAllAnswer answer)
        {
            var weakThis = new WeakReference(this);
            _mainthreadControl.Invoke(new System.Action(() =>
            {
                var self = weakThis.Target as SyncCalendarUnit;
                if (self == null)
                {
                    return;
                }

                if (answer.error == null && answer.calendarFolders != null && answer.calendarFolders.Count != 0)
                {
                    // Creates the queue when none exists yet, so a refresh before SyncPrepare
                    // still has somewhere to put new folders.
                    if (_syncDataFromOutlook == null)
                    {
                        _syncDataFromOutlook = new Queue<HolderData>();
                    }

                    // Keyed by server folderId; Add throws if the server lists one id twice.
                    // Entries are removed as Outlook folders claim them, so what remains
                    // afterwards needs a new Outlook folder.
                    Dictionary<string, Folder> folderInServer = new Dictionary<string, Folder>();
                    foreach (Folder folder in answer.calendarFolders)
                    {
                        // The server's local-default folder is not keyed. It is attached to the
                        // default Outlook calendar, and only when that holder's folder still
                        // exists.
                        if (folder.type == BLFolderType.FolderTypeLocalDefaultCalendar)
                        {
                            if (SyncFolderIsAlive(_syncDataFromOutlookDefault))
                            {
                                _syncDataFromOutlookDefault._FolderFromServer = folder;
                            }
                        }
                        else
                        {
                            folderInServer.Add(folder.folderId, folder);
                        }
                    }

                    foreach (HolderData holderData in _syncDataFromOutlook)
                    {
                        // The default holder got its server folder above and is not matched by
                        // name.
                        if (!holderData.Equals(_syncDataFromOutlookDefault))
                        {
                            // A folder removed in Outlook leaves its holder in the queue with a
                            // null folder.
                            if (OutlookUtil.FolderItemIsRemoved(ref holderData._FolderFromOutlook))
                            {
                                holderData._FolderFromOutlook = null;
                                continue;
                            }

                            string ownerEmail = "";
                            string folderId = "";
                            // Names without a parsable [owner_id] tag, and folders whose owner
                            // differs from the user, are left as they are.
                            if (GetInformationFromFolderName(holderData._FolderFromOutlook.Name, ref ownerEmail, ref folderId))
                            {
                                if (StringUtil.StringCompare(ownerEmail, Globals.ThisAddIn.GlobalData.UserName) == 0)
                                {
                                    if (folderInServer.ContainsKey(folderId))
                                    {
                                        holderData._FolderFromServer = folderInServer[folderId];
                                        folderInServer.Remove(folderId);
                                    }
                                    else
                                    {
                                        //删除文件夹及里面的内容
                                        ClearDataInTheFolder(holderData._FolderFromOutlook);
                                        holderData._FolderFromOutlook.Delete();
                                        holderData._FolderFromOutlook = null;
                                    }
                                }
                                continue;
                            }
                        }
                    }

                    // Each server folder still here had no matching Outlook folder. One is made
                    // for it from the server name, this user and the folder id; a null result is
                    // simply not queued.
                    var folderIter = folderInServer.GetEnumerator();
                    while (folderIter.MoveNext())
                    {
                        Folder folder = folderIter.Current.Value;

                        HolderData holderData = CreateFolderFromInformation(folder.name, Globals.ThisAddIn.GlobalData.UserName,folder);
                        if (holderData != null)
                        {
                            _syncDataFromOutlook.Enqueue(holderData);
                        }
                    }
                }
            }
            ));
        }

        /// <summary>
        /// Calls the base first. The first time the current folder is synced while it still exists,
        /// the action mark of every item is reset to None and saved, so items left in a waiting
        /// state such as Action_WaitAddCB become eligible for upload and update again.
        /// _SyncInitAlready limits this to once per holder. The method always returns true.
        /// </summary>
        public override bool SyncBefore()
        {
            //用于在前一个同步操作的日历文件夹的内容全部上传完毕后才提供文件夹拖动功能
            base.SyncBefore();

            if (_syncDataFromOutlookCurrent != null && _syncDataFromOutlookCurrent._SyncInitAlready == false && SyncFolderIsAlive(_syncDataFromOutlookCurrent))
            {
                //初步认为:在Tool关闭时所有的item都没有处理完毕，并且其actionNative的数据没有改写下来。不知道Outlook为什么不关闭前不写
                foreach (AppointmentItem calendarItem in _syncDataFromOutlookCurrent._ItemsFromOutlook)
                {
                    SyncUtil.SetOutlookNativeItemAction(calendarItem, OutlookNativeItemAction.Action_None);
                    calendarItem.Save();
                }
                _syncDataFromOutlookCurrent._SyncInitAlready = true;
            }

            if (_syncDataFromOutlookCurrent != null && _syncDataFromOutlookCurrent._FolderFromOutlook != null)
            {
                System.Diagnostics.Trace.WriteLine(
                    string.Format("日历文件夹：{0}，同步开始, init: {1}", _syncDataFromOutlookCurrent._FolderFromOutlook.Name, _syncDataFromOutlookCurrent._SyncInitAlready));
            }
            return true;
        }

        /// <summary>
        /// Each sync starts a fresh server subscription for the current folder. The reconciliation
        /// itself runs later, when the subscription answers.
        /// </summary>
        public override void DoSync()
        {
            SubscribeCalendar();
        }

        /// <summary>
        /// onlySelf true looks for folder names containing the user name. False matches the
        /// add-in's "Minono" prefix, which covers every owner. Scans only subfolders one level
        /// below each mail store root. EntryIDs are tracked so the same folder is not queued twice.
        /// </summary>
        private void ReadAllFolerFromOutlook(bool onlySelf = true)
        {
            // The default calendar is queued on every call and becomes
            // _syncDataFromOutlookDefault, so the reset pass treats it as the self calendar.
            HolderData holderDataDefault = CreateFolderFromFolder(Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar), null);
            if (holderDataDefault != null)
            {
                _syncDataFromOutlook.Enqueue(holderDataDefault);
                _syncDataFromOutlookDefault = holderDataDefault;
            }

            // This is a contains test. With onlySelf, the user name may appear anywhere in the
            // folder name, not only inside the bracketed tag.
            string identification = onlySelf ? Globals.ThisAddIn.GlobalData.UserName : "Minono";

            HashSet<string> entryIds = new HashSet<string>();
            foreach (Microsoft.Office.Interop.Outlook.Folder folder in Globals.ThisAddIn.Application.Session.Folders)
            {
                try
                {
                    // Only folders whose default item type is mail are treated as store roots.
                    if (folder.DefaultItemType == OlItemType.olMailItem)
                    {
                        //账户根文件夹
                        foreach (MAPIFolder subFolder in folder.Folders)
                        {
                            //应该进来的是只有两个日历，一个是自己的默认日历文件夹，另外一个是Minono文件夹
                            if (subFolder.DefaultItemType == OlItemType.olAppointmentItem && !entryIds.Contains(subFolder.EntryID) && subFolder.Name.Contains(identification))
                            {
                                HolderData holderData = CreateFolderFromFolder(subFolder, null);
                                if (holderData != null)
                                {
                                    _syncDataFromOutlook.Enqueue(holderData);
                                    entryIds.Add(subFolder.EntryID);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // A failing store is logged and the loop moves on to the next store; folders
                    // already queued from it stay queued.
                    System.Diagnostics.Trace.WriteLine(string.Format("SyncPrepare in SyncCalendarUnit {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Reads the text between the first '[' and the last ']' and splits it at its last
        /// underscore. For example, 'Minono_Team[owner_x_7]' gives information 'owner_x_7',
        /// ownerEmail 'owner_x' and folderId '7', so underscores in the owner survive but the
        /// folder id must contain none. For a null or empty name, a missing bracket or no
        /// underscore, it returns false and leaves both refs unchanged.
        /// </summary>
        private bool GetInformationFromFolderName(string folderName,ref string ownerEmail,ref string folderId)
        {
            if (string.IsNullOrEmpty(folderName))
            {
                return false;
            }

            int left = folderName.IndexOf('[');
            if (left == -1)
            {
                return false;
            }

            int right = folderName.LastIndexOf(']');
            if (right == -1)
            {
                return false;
            }

            string information = folderName.Substring(left+1,right-left-1);  //管理员邮箱&iOSFoderId
            int separator = information.LastIndexOf('_');
            if (separator == -1)
            {
                return false;
            }

            ownerEmail = information.Substring(0, separator);
            folderId = information.Substring(separator + 1);

            return true;
        }

        /// <summary>
        /// Builds the name that GetInformationFromFolderName reads back:
        /// "Minono_{name}[{owner}_{id}]".
        /// </summary>
        private string FormatInformation(string folderName,string ownerEmail,string folderId)
        {
            // For ('Team', 'owner_x', '7') this yields 'Minono_Team[owner_x_7]', which
            // GetInformationFromFolderName splits back into 'owner_x' and '7'.
            return string.Format("Minono_{0}[{1}_{2}]",folderName, ownerEmail, folderId);
        }

        /// <summary>
        /// Pairs an Outlook folder with its server folder and hooks the folder's handlers once.
        /// Null without a folder.
        /// </summary>
        private HolderData CreateFolderFromFolder(MAPIFolder folder, Folder serverFolder)
        {
            if (folder == null)
            {
                return null;
            }

            HolderData holderData = new HolderData();
            holderData._FolderFromOutlook = folder;
            // The Items collection is kept on the holder, and its ItemAdd handler is attached to
            // this same object.
            holderData._ItemsFromOutlook = folder.Items;
            holderData._FolderFromServer = serverFolder;

            // 先移除再添加，保证每个事件只挂一次
            holderData._ItemsFromOutlook.ItemAdd -= ItemAddEvent;
            holderData._ItemsFromOutlook.ItemAdd += ItemAddEvent;
            ((Microsoft.Office.Interop.Outlook.Folder)folder).BeforeItemMove -= BeforeItemRemove;
            ((Microsoft.Office.Interop.Outlook.Folder)folder).BeforeItemMove += BeforeItemRemove;
            // Subfolders created inside a tracked folder are routed to FolderAddEvent.
            folder.Folders.FolderAdd -= FolderAddEvent;
            folder.Folders.FolderAdd += FolderAddEvent;
            return holderData;
        }

        /// <summary>
        /// Finds or creates the shared folder named after the server folder in the account's
        /// store.
        /// </summary>
        private HolderData CreateFolderFromInformation(string folderName, string ownerEmail, Folder serverFolder)
        {
            MAPIFolder folder = null;
            // OutlookUtil.RefreshFolder fills the ref with the calendar folder for the formatted
            // name. If it stays null, CreateFolderFromFolder returns null and the caller queues
            // nothing.
            OutlookUtil.RefreshFolder(ref folder, FormatInformation(folderName, ownerEmail, serverFolder.folderId),
                OlItemType.olAppointmentItem, OlDefaultFolders.olFolderCalendar);
            return CreateFolderFromFolder(folder, serverFolder);
        }

        public void FolderAddEvent(MAPIFolder folder)
        {
            ///用户往Minono文件夹下面创建一个子文件夹，不可直接删除，需要遍历把数据删除掉
            System.Diagnostics.Trace.WriteLine(string.Format("Folder Add in SyncCalendarUnit {0}", folder.Name));
            // Any folder created inside a tracked calendar folder is deleted at once, so tracked
            // folders keep no subfolders.
            folder.Delete();
        }

        /// <summary>
        /// Only appointments added to the default calendar outside a sync pass go to the server.
        /// Items added while the sync mark is set, such as items loaded by a pull requested under
        /// the mark, and items in shared folders are only logged.
        /// </summary>
        private void ItemAddEvent(object item)
        {
            AppointmentItem calendarItem = item as AppointmentItem;
            if (calendarItem != null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Item Add in SyncCalendarUnit {0}", calendarItem.Subject));

                //自己是日程的组织者,自己或者别人参加了该日程
                if (!GetSyncMark())
                {
                    var calendarFolder = calendarItem.Parent as MAPIFolder;
                    if (OutlookUtil.CompareFolders(calendarFolder, Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)) == 0 )
                    {
                        AddCalendarToServer(calendarItem);
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("Item Add: {0} in the none default folder", calendarItem.Subject));
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Item Add: {0} when sync", calendarItem.Subject));
                }
            }
        }

        /// <summary>
        /// 同样ItemRemoveEvent在日程通知类型等相关的设置下不会被触发
        /// </summary>
        /// <param name="Item"></param>
        private void BeforeItemRemove(object Item, Microsoft.Office.Interop.Outlook.MAPIFolder MoveTo, ref bool Cancel)
        {
            AppointmentItem calendarItem = Item as AppointmentItem;
            if (calendarItem != null)
            {
                // 考虑会议例外
                MAPIFolder cellParent = null;
                // An occurrence or exception has the series master as its Parent, so its folder is
                // one level further up.
                if (calendarItem.RecurrenceState == OlRecurrenceState.olApptOccurrence
                    || calendarItem.RecurrenceState == OlRecurrenceState.olApptException)
                {
                    AppointmentItem masterItem = calendarItem.Parent as AppointmentItem;
                    if (masterItem != null)
                    {
                        cellParent = masterItem.Parent as MAPIFolder;
                    }
                }
                else
                {
                    cellParent = calendarItem.Parent as MAPIFolder;
                }

                if (OutlookUtil.CompareFolders(cellParent, MoveTo) == 0)
                {
                    Trace.WriteLine(string.Format("Calendar Change Time {0}", calendarItem.Subject));
                    if (OutlookUtil.CompareFolders(Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar), cellParent) == 0)
                    {
                        //在默认日历的文件夹里遵循Outlook的用户调整日历时间为更新
                        MarkItemNeedUpdate(calendarItem);
                    }
                    else
                    {
                        //不在默认日历的文件夹里面不让调整时间
                        Cancel = true;
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Item Remove: {0}", calendarItem.Subject));
                    if (!GetSyncMark())
                    {
                        if (OutlookUtil.CompareFolders(Globals.ThisAddIn.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar), cellParent) == 0)
                        {
                            DeleteCalendarToServer(calendarItem);
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("Item Remove: {0} when sync", calendarItem.Subject));
                    }
                }
            }
        }

        /// <summary>
        /// 清除日程
        /// 只是清除掉我们同步下来的日程，不要清除掉其他分享的文件夹中其他人绑定的日程，可能因为时序的原因，这里不是只前台绑定的日程了
        /// </summary>
        /// <param name="folder"></param>
        private void ClearDataInTheFolder(Microsoft.Office.Interop.Outlook.MAPIFolder folder)
        {
            // Only items that carry a server id and that OutlookUtil.IsMeetingBelongUser ties to
            // this user are collected; everything else stays in the folder.
            if (folder != null)
            {
                List<Microsoft.Office.Interop.Outlook.AppointmentItem> calendarItemList = new List<AppointmentItem>();

                int index = 0;
                foreach (Microsoft.Office.Interop.Outlook.AppointmentItem calendarItem in folder.Items)
                {
                    if (!string.IsNullOrEmpty(SyncUtil.GetOutlookNativeItemServerRid(calendarItem))
                        && OutlookUtil.IsMeetingBelongUser(calendarItem, Globals.ThisAddIn.GlobalData.UserName))
                    {
                        calendarItemList.Add(calendarItem);
                    }

                    // Every IterationMaxCount items the message loop is pumped, so pending window
                    // messages are processed during a long folder. If the main control was
                    // disposed meanwhile, the method returns before deleting anything.
                    index = (index + 1) % IterationMaxCount;
                    if (index == 0)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        if (_mainthreadControl.IsDisposed)
                        {
                            return;
                        }
                    }
                }

                // Deleting after the scan keeps the enumerated Items collection unchanged while it
                // is being walked.
                foreach (var calendarItem in calendarItemList)
                {
                    calendarItem.Delete();
                }
                calendarItemList.Clear();
            }
        }

        #region sdk api

        private void SubscribeCalendar()
        {
            // Without a live current folder no subscription is made, and an earlier one stays in
            // place.
            if (!SyncFolderIsAlive(_syncDataFromOutlookCurrent))
            {
                return;
            }

            var weakThis = new WeakReference(this);
            // The previous subscription is dropped first. The new id is written back into
            // _calendarSubId through the ref argument.
            Globals.ThisAddIn.SDKAdapter.UnsubscribeCalendar(_calendarSubId);
            Globals.ThisAddIn.SDKAdapter.SubscribeCalendar(Globals.ThisAddIn.GlobalData.UserName, (answer) =>
            {
                var self = weakThis.Target as SyncCalendarUnit;
                if (self == null)
                {
                    return;
                }
                UpdateLastReceivedTime(DateTime.Now);
                // This part runs before marshalling to the UI thread. Updates are merged into
                // _calendarsUpdate under the lock, so updates that arrive while a pass is running
                // are kept for a later pass.
                PushCalendarListWithLock(answer.calendarsWithUpdate, ref _calendarsUpdate, _calendarsUpdateLock);

                // BeginInvoke queues the reconciliation on the UI thread without waiting for it.
                self._mainthreadControl.BeginInvoke(new System.Action(() =>
                    {
                        var self2 = weakThis.Target as SyncCalendarUnit;
                        if (self2 == null)
                        {
                            return;
                        }

                        if (answer.error == null)
                        {
                            if (!SyncFolderIsAlive(_syncDataFromOutlookCurrent))
                            {
                                return;
                            }

                            // An answer that arrives while another pass holds the sync mark is
                            // dropped. Its updates were already stored in _calendarsUpdate, but
                            // its reset list is lost.
                            if (GetSyncMark())
                            {
                                return;
                            }

                            // The mark is set for the whole pass and cleared in finally, so
                            // Outlook add and removal events raised by the pass's own changes are
                            // not sent back to the server.
                            MarkSync(true);
                            try
                            {
                                // A null reset list skips the full reconciliation; pending updates
                                // are still applied.
                                List<Calendar> calendarsFromMessage = answer.calendarsWithReset;
                                if (calendarsFromMessage != null)
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("SyncCalendarWithRest Begin Folder:{0}", _syncDataFromOutlookCurrent._FolderFromOutlook.Name));
                                    var startTime = DateTime.Now;
                                    SyncCalendarWithReset(calendarsFromMessage, _syncDataFromOutlookCurrent);
                                    var endTime = DateTime.Now;
                                    System.Diagnostics.Trace.WriteLine(string.Format("SyncCalendarWithReset Completed. Folder:{0}. Count:{1} Cost:{2}", _syncDataFromOutlookCurrent._FolderFromOutlook.Name,_syncDataFromOutlookCurrent._FolderFromOutlook.Items.Count,(endTime - startTime).ToString()));
                                }

                                // Pending updates are taken after the reset pass, which leaves the
                                // shared list empty for the next callback.
                                calendarsFromMessage = PopCalendarsListWithLock(ref _calendarsUpdate, _calendarsUpdateLock);
                                if (!CollectionUtil.IsEmpty(calendarsFromMessage))
                                {
                                    System.Diagnostics.Trace.WriteLine("SyncCalendarWithUpdate Start");
                                    SyncCalendarWithUpdate(calendarsFromMessage);
                                }
                            }
                            catch (System.Exception exception)
                            {
                                // An exception ends the pass with a log entry, and the finally
                                // still clears the mark.
                                Trace.WriteLine(exception, "SyncCalendar Exception");
                            }
                            finally
                            {
                                MarkSync(false);
                            }
                        }
                        else
                        {
                            Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                        }
                    }));
            }, ref _calendarSubId);
        }

        /// <summary>
        /// Merges by rid under the lock. Existing entries are loaded first, then each incoming
        /// calendar replaces one with the same rid. For example, pending {1:A, 2:B} plus incoming
        /// {2:C, 3:D} leaves A, C and D pending. A null source leaves the destination untouched.
        /// Otherwise the destination is replaced by a new list rather than edited in place.
        /// </summary>
        private void PushCalendarListWithLock(List<Calendar> calendarsSource, ref List<Calendar> calendarsDestination, object calendarsLock)
        {
            if (calendarsSource != null)
            {
                Dictionary<ulong, Calendar> messageMap = new Dictionary<ulong, Calendar>();
                bool lockTaken = false;

                try
                {
                    // Monitor.Enter with lockTaken makes the finally call Exit only if the lock
                    // was actually acquired.
                    System.Threading.Monitor.Enter(calendarsLock, ref lockTaken);
                    if (!CollectionUtil.IsEmpty(calendarsDestination))
                    {
                        foreach (Calendar calendar in calendarsDestination)
                        {
                            if (messageMap.ContainsKey(calendar.rid))
                            {
                                messageMap[calendar.rid] = calendar;
                            }
                            else
                            {
                                messageMap.Add(calendar.rid, calendar);
                            }
                        }
                    }

                    foreach (Calendar calendar in calendarsSource)
                    {
                        if (messageMap.ContainsKey(calendar.rid))
                        {
                            // 更新
                            messageMap[calendar.rid] = calendar;
                        }
                        else
                        {
                            messageMap.Add(calendar.rid, calendar);
                        }
                    }

                    calendarsDestination = new List<Calendar>(messageMap.Values);
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(calendarsLock);
                    }
                }
            }
        }

        /// <summary>
        /// Hands over the whole pending list and leaves null behind, so each batch is applied by
        /// only one caller. Returns null when nothing is pending.
        /// </summary>
        private List<Calendar> PopCalendarsListWithLock(ref List<Calendar> calendarsDestination, object calendarsLock)
        {
            List<Calendar> calendarsPoped = null;
            bool lockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(calendarsLock, ref lockTaken);
                calendarsPoped = calendarsDestination;
                calendarsDestination = null;
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(calendarsLock);
                }
            }
            return calendarsPoped;
        }

        private Dictionary<string, Calendar> PickCalendarMessage(List<Calendar> calendars,HolderData holderData)
        {
            if (calendars == null || calendars.Count == 0 || holderData == null
                || holderData._FolderFromServer == null)
            {
                return null;
            }

            Dictionary<string, Calendar> results = new Dictionary<string, Calendar>();
            foreach (var calendar in calendars)
            {
                if (!results.ContainsKey(calendar.itemId)
                    && holderData._FolderFromServer.rid == calendar.folderRid
                    && StringUtil.StringCompare(holderData._FolderFromServer.folderId, calendar.folderId) == 0)
                {
                    results.Add(calendar.itemId, calendar);
                }
            }

            return results;
        }

        /// <summary>
        /// Skips the whole pass while OutlookUtil.isOutlookActive reports true. The default holder
        /// takes the self path, which can also upload local items. Any other holder takes the
        /// shared path, which only downloads and deletes.
        /// </summary>
        private void SyncCalendarWithReset(List<Calendar> calendarsWithReset,HolderData holderData)
        {
            if (OutlookUtil.isOutlookActive())
            {
                Trace.WriteLine("SyncCalendarWithReset return because of OutlookActive");
                return;
            }

            _calendarResetEmptyBefore = calendarsWithReset.Count == 0;
            //处理自己账户对应的默认日历
            if (holderData.Equals(_syncDataFromOutlookDefault))
            {
                Trace.WriteLine("sync calendar with default");
                SyncCalendarWithResetForSelfCalendar(calendarsWithReset, holderData);
            }
            else
            {
                Trace.WriteLine("sync calendar with shared");
                SyncCalendarWithResetForShareCalendar(calendarsWithReset, holderData);
            }
        }

        //itemId去重
        private void SyncCalendarWithResetForSelfCalendar(List<Calendar> calendarsWithReset, HolderData holderData)
        {
            var startTime = DateTime.Now;

            // Server calendars for this folder, keyed by itemId; the first calendar with a given
            // itemId wins. Whenever the list is not empty this reads _FolderFromServer.folderId,
            // so the default holder needs its server folder from HandleFolderRefresh first.
            Dictionary<string, Calendar> results = new Dictionary<string, Calendar>();
            foreach (var calendar in calendarsWithReset)
            {
                // The pass can stop midway when OutOfDepartmentTime and isOutlookActive both hold.
                // Whatever was already deleted or bound stays that way until the next pass.
                if (OutOfDepartmentTime() && OutlookUtil.isOutlookActive()) 
                {
                    Trace.WriteLine("self calendar sync is interrupted");
                    return;
                }

                if (!results.ContainsKey(calendar.itemId)
                    && StringUtil.StringCompare(holderData._FolderFromServer.folderId,calendar.folderId) == 0)
                {
                    results.Add(calendar.itemId, calendar);
                }
            }
            Trace.WriteLine(string.Format("self calendar in answer count={0}", results.Count));

            // Local items keyed by server id. Entries still here after matching against the server
            // list are local items the server no longer has.
            Dictionary<string, AppointmentItem> map = new Dictionary<string, AppointmentItem>();
            {
                bool isAddedOne = false;    //添加Event到Server的次数为1次
                foreach (AppointmentItem calendarItem in holderData._ItemsFromOutlook)
                {
                    if (OutOfDepartmentTime() && OutlookUtil.isOutlookActive())
                    {
                        Trace.WriteLine("self calendar sync is interrupted");
                        return;
                    }

                    // Only synced items that are out of range are deleted. An unsynced old item is
                    // kept and may still be uploaded below.
                    if (IsCalendarOutOfRange(calendarItem) && !string.IsNullOrEmpty(SyncUtil.GetOutlookNativeItemServerRid(calendarItem)))
                    {
                        Trace.WriteLine(string.Format("calendar is overtime. subject={0}",calendarItem.Subject));
                        calendarItem.Delete();
                        continue;
                    }

                    OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(calendarItem);
                    string serverUId = SyncUtil.GetOutlookNativeItemServerRid(calendarItem);

                    if (!string.IsNullOrEmpty(serverUId))
                    {
                        if (!map.Keys.Contains(serverUId))
                        {
                            // A second local item with the same server id is deleted, and the
                            // first one the enumeration met is kept.
                            map[serverUId] = calendarItem;
                        }
                        else
                        {
                            Trace.WriteLine(string.Format("the calendar is repeat. id={0}, subject={1}",serverUId,calendarItem.Subject));
                            calendarItem.Delete();
                        }
                    }
                    else if (actionNative == OutlookNativeItemAction.Action_None || actionNative == OutlookNativeItemAction.Action_Add)
                    {
                        // An unsynced item whose Outlook UID matches a server itemId is bound to
                        // it by stamping that UID as its server id; it is not uploaded again.
                        string outlookUId = SyncUtil.GetCalendarUID(calendarItem);
                        if (results.ContainsKey(outlookUId))
                        {
                            SyncUtil.SetOutlookNativeItemServerRid(calendarItem, outlookUId);
                            calendarItem.Save();
                            map[outlookUId] = calendarItem;
                        }
                        else
                        {
                            // Other unsynced items are uploaded. isAddedOne becomes true as soon
                            // as one upload request is accepted.
                            if (AddCalendarToServer(calendarItem))
                            {
                                isAddedOne = true;
                            }
                        }
                    }
                }

                // Example: server items {a, b} and locally bound items {a, c}. Item a is matched
                // and removed from map, b is pulled, and c is left in map and deleted below. When
                // an upload happened in this pass, the pull of b and the deletion of c both wait
                // for a later pass.
                foreach (var pair in results.Values)
                {
                    AppointmentItem calendarItem = null;
                    string itemId = pair.itemId;
                    if (map.ContainsKey(itemId))
                    {
                        calendarItem = map[itemId];
                        map.Remove(itemId);

                        OutlookNativeItemAction calendarItemActionNative = SyncUtil.GetOutlookNativeItemAction(calendarItem);
                        // A matched item is sent as an update only if its action is None and its
                        // id is in _calendarMoveItemId; the id is removed after sending.
                        if (calendarItemActionNative == OutlookNativeItemAction.Action_None)
                        {
                            // 更新日程时间
                            if (_calendarMoveItemId.Contains(itemId))
                            {
                                UpdateCalendarToServer(calendarItem);
                                _calendarMoveItemId.Remove(itemId);
                            }
                        }
                    }
                    else
                    {
                        if (!isAddedOne)
                        {
                            // Ids deleted locally, or whose load failed before, are not pulled
                            // again.
                            if (!_removeCalendarUid.Contains(pair.itemId)
                                && !_loadFailedCalendarUid.Contains(pair.itemId))
                            {
                                PullCalendarICSFromServer(pair.itemId, holderData._FolderFromOutlook);
                            }
                        }
                    }
                }

                // Leftover items are deleted whether or not they are meetings; the meeting branch
                // only adds a log line.
                if (!isAddedOne && map.Values.Count != 0)
                {
                    foreach (AppointmentItem calendarItem in map.Values)
                    {
                        if (OutlookUtil.IsMeeting(calendarItem))
                        {
                            //非组织者的会议日历，从收件箱拖拽日程到日历文件夹，移动之前的位置实际不可用，直接删除。
                            Trace.WriteLine("delete meeting is belong to " + Globals.ThisAddIn.GlobalData.UserName);
                            calendarItem.Delete();
                        }
                        else
                        {
                            calendarItem.Delete();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the self pass but in one direction only. Unsynced local items are bound when
        /// their UID matches a server item and are otherwise left alone. Missing server items are
        /// always pulled, except removed or failed ids, and every bound item the server no longer
        /// lists is deleted.
        /// </summary>
        private void SyncCalendarWithResetForShareCalendar(List<Calendar> calendarsWithReset, HolderData holderData)
        {
            Dictionary<string, Calendar> results = new Dictionary<string, Calendar>();
            foreach (var calendar in calendarsWithReset)
            {
                if (OutOfDepartmentTime() && OutlookUtil.isOutlookActive())
                {
                    Trace.WriteLine("shared calendar sync is interrupted");
                    return;
                }

                if (!results.ContainsKey(calendar.itemId)
                    && StringUtil.StringCompare(holderData._FolderFromServer.folderId, calendar.folderId) == 0)
                {
                    results.Add(calendar.itemId, calendar);
                }
            }
            Trace.WriteLine(string.Format("share calendar in answer count={0}", results.Count));

            Dictionary<string, AppointmentItem> map = new Dictionary<string, AppointmentItem>();
            foreach (AppointmentItem calendarItem in holderData._ItemsFromOutlook)
            {
                if (OutOfDepartmentTime() && OutlookUtil.isOutlookActive())
                {
                    Trace.WriteLine("shared calendar sync is interrupted");
                    return;
                }

                // Synced items out of range are deleted here too, and unsynced ones are kept.
                if (IsCalendarOutOfRange(calendarItem) && !string.IsNullOrEmpty(SyncUtil.GetOutlookNativeItemServerRid(calendarItem)))
                {
                    Trace.WriteLine(string.Format("the calendar is overtime. subject={0}", calendarItem.Subject));
                    calendarItem.Delete();
                    continue;
                }

                OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(calendarItem);
                string serverUId = SyncUtil.GetOutlookNativeItemServerRid(calendarItem);
                if (!string.IsNullOrEmpty(serverUId))
                {
                    if (!map.Keys.Contains(serverUId))
                    {
                        map[serverUId] = calendarItem;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("the calendar is repeat. id={0}, subject={1}", serverUId, calendarItem.Subject));
                        calendarItem.Delete();
                    }
                }
                else if (actionNative == OutlookNativeItemAction.Action_None || actionNative == OutlookNativeItemAction.Action_Add)
                {
                    string outlookUId = SyncUtil.GetCalendarUID(calendarItem);
                    // A matching UID binds the local item to the server item. An unmatched
                    // unsynced item is neither uploaded nor deleted in a shared folder.
                    if (results.ContainsKey(outlookUId))
                    {
                        SyncUtil.SetOutlookNativeItemServerRid(calendarItem, outlookUId);
                        calendarItem.Save();
                        map[outlookUId] = calendarItem;
                    }
                }
            }

            foreach (var pair in results.Values)
            {
                string itemId = pair.itemId;
                if (!map.ContainsKey(itemId))
                {
                    if (!_removeCalendarUid.Contains(pair.itemId)
                        && !_loadFailedCalendarUid.Contains(pair.itemId))
                    {
                        PullCalendarICSFromServer(pair.itemId, holderData._FolderFromOutlook);
                    }
                }
                else
                {
                    map.Remove(itemId);
                }
            }

            // Unlike the self pass, leftovers are deleted with no upload condition.
            if (map.Values.Count != 0)
            {
                foreach (var calendarItem in map.Values)
                {
                    //会有出现先被删除引起的问题
                   calendarItem.Delete();
                }
            }
        }

        /// <summary>
        /// Applies pushed changes to items already in Outlook. A server item with no bound local
        /// item is not created here; that is left to the reset pass.
        /// </summary>
        private void SyncCalendarWithUpdate(List<Calendar> calendarsWithUpdate)
        {
            //理论上保障不会进入:如果是因为自己操作触发设置日程提醒时间,自己有其他账户创建日程时间引起日程通知
            if (CollectionUtil.IsEmpty(calendarsWithUpdate))
            {
                return;
            }

            // 将绑定时的数据先放入
            Dictionary<string, Dictionary<string, AppointmentItem>> folderMap = new Dictionary<string, Dictionary<string, AppointmentItem>>();

            // Updates pushed since the caller popped the list are taken too. When a rid appears in
            // both, the entry from this second pop is kept.
            List<Calendar> calendarsBind = PopCalendarsListWithLock(ref _calendarsUpdate, _calendarsUpdateLock);
            if (!CollectionUtil.IsEmpty(calendarsBind))
            {
                if (CollectionUtil.IsEmpty(calendarsWithUpdate))
                {
                    calendarsWithUpdate = calendarsBind;
                }
                else
                {
                    Dictionary<ulong, Calendar> messageMap = new Dictionary<ulong, Calendar>();

                    foreach (Calendar calendar in calendarsBind)
                    {
                        if (!messageMap.ContainsKey(calendar.rid))
                        {
                            messageMap.Add(calendar.rid, calendar);
                        }
                    }

                    foreach (Calendar calendar in calendarsWithUpdate)
                    {
                        if (!messageMap.ContainsKey(calendar.rid))
                        {
                            messageMap.Add(calendar.rid, calendar);
                        }
                    }
                    calendarsWithUpdate = new List<Calendar>(messageMap.Values);
                }
            }

            // Deduplicated by itemId; the first calendar with a given itemId is kept.
            Dictionary<string, Calendar> calendarArr = new Dictionary<string, Calendar>();
            foreach (Calendar calendar in calendarsWithUpdate)
            {
                if (!calendarArr.ContainsKey(calendar.itemId))
                {
                    calendarArr.Add(calendar.itemId, calendar);
                }
            }

            foreach (Calendar calendar in calendarArr.Values)
            {
                if (!folderMap.ContainsKey(calendar.folderId))
                {
                    HolderData syncDataFromOutlook = GetSyncFolderByFolderId(calendar.folderId);

                    // An update for a folder with no live holder is skipped. Nothing is cached for
                    // that folderId, so the lookup runs again for the next such update.
                    if (syncDataFromOutlook == null)
                    {
                        continue;
                    }

                    Dictionary<string, AppointmentItem> calendarItemArr = new Dictionary<string, AppointmentItem>();

                    foreach (AppointmentItem item in syncDataFromOutlook._ItemsFromOutlook)
                    {
                        string serverUID = SyncUtil.GetOutlookNativeItemServerRid(item);
                        if (!string.IsNullOrEmpty(serverUID))
                        {
                            // Because this is an indexer assignment, the last item enumerated wins
                            // when several items share a server id.
                            calendarItemArr[serverUID] = item;
                        }
                    }

                    folderMap[calendar.folderId] = calendarItemArr;
                }

                Dictionary<string, AppointmentItem> map = folderMap[calendar.folderId];
                string itemId = calendar.itemId;
                if (map.ContainsKey(itemId))
                {
                    AppointmentItem calendarItem = map[itemId];
                    OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(calendarItem);
                    // Items waiting for an upload or update callback are not replaced.
                    if (actionNative == OutlookNativeItemAction.Action_None)
                    {
                        // An id in _calendarUpdateItemId is this unit's own update coming back.
                        // The id is removed and the item kept as it is, so only the first echo is
                        // ignored.
                        if (!_calendarUpdateItemId.Contains(itemId))
                        {
                            HolderData syncDataFromOutlook = GetSyncFolderByFolderId(calendar.folderId);
                            if (syncDataFromOutlook != null)
                            {
                                PullCalendarICSFromServer(calendarItem, syncDataFromOutlook._FolderFromOutlook);
                            }
                        }
                        else
                        {
                            _calendarUpdateItemId.Remove(itemId);
                        }
                    }
                }
            }
        }

        private bool SyncFolderIsAlive(HolderData holderData)
        {
            // False for a null holder or when OutlookUtil.FolderItemIsRemoved reports the folder
            // gone. The folder field is passed by ref, so that call may change it.
            if (holderData != null && !OutlookUtil.FolderItemIsRemoved(ref holderData._FolderFromOutlook))
            {       
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first live holder, in queue order, whose server folderId matches, or null if
        /// none does.
        /// </summary>
        private HolderData GetSyncFolderByFolderId(string folderId)
        {
            foreach (HolderData holderData in _syncDataFromOutlook)
            {
                if (SyncFolderIsAlive(holderData) && holderData._FolderFromServer != null
                    && StringUtil.StringCompare(folderId,holderData._FolderFromServer.folderId) == 0)
                {
                    return holderData;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when an upload request was accepted for an unsynced, non-meeting item
        /// with action None or Add; every other case returns false with nothing sent. While the
        /// request is outstanding the item is marked Action_WaitAddCB. The callback resets the
        /// action to None and, on success, stamps the server's itemId as the item's server id.
        /// </summary>
        private bool AddCalendarToServer(AppointmentItem item)
        {
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                string itemUId = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (!string.IsNullOrEmpty(itemUId))
                {
                    return false;
                }
                else
                {
                    //会议的同步以iOS为准
                    if (MarkItemUpdated(item) || OutlookUtil.IsMeeting(item))
                    {
                        return false;
                    }

                    OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(item);
                    if (actionNative == OutlookNativeItemAction.Action_None || actionNative == OutlookNativeItemAction.Action_Add)
                    {
                        // The item is written to a temporary ICS file, which the callback deletes
                        // before returning to the UI thread.
                        string icsLocal = SyncUtil.SaveCalendarToICS(item);
                        var weakThis = new WeakReference(this);
                        // The empty id argument distinguishes this upload from
                        // UpdateCalendarToServer, which passes the item's server id.
                        bool result = Globals.ThisAddIn.SDKAdapter.UpdateCalendarICS(Globals.ThisAddIn.GlobalData.UserName, icsLocal, "", (answer) =>
                        {
                            var self = weakThis.Target as SyncCalendarUnit;
                            if (self == null)
                            {
                                return;
                            }
                            UpdateLastReceivedTime(DateTime.Now);

                            File.Delete(icsLocal);
                            // Invoke waits for the UI thread, where the item is first checked to
                            // still exist before it is changed.
                            _mainthreadControl.Invoke(new System.Action(() =>
                            {
                                var self2 = weakThis.Target as SyncCalendarUnit;
                                if (self2 == null)
                                {
                                    return;
                                }

                                if (OutlookUtil.AppointmentItemIsRemoved(ref item))
                                {
                                    return;
                                }

                                if (answer.error == null)
                                {
                                    SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                    SyncUtil.SetOutlookNativeItemServerRid(item, answer.itemId);
                                    item.Save();
                                }
                                else
                                {
                                    // On error the item is left unsynced with action None, so a
                                    // later reset pass or add event can try again.
                                    SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                    item.Save();
                                    Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);

                                }
                            }));

                        });

                        if (result)
                        {
                            SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_WaitAddCB);
                            item.Save();
                            return true;
                        }
                    }
                    else
                    {
                        Trace.WriteLine(string.Format("Calendar Item Add Action before is: {0}", actionNative));
                    }
                }
            }

            return false;
        }

        // 日程时间调整
        private void UpdateCalendarToServer(AppointmentItem item)
        {
            // Only bound, non-meeting items with action None or Update are sent, and the server id
            // goes with them so the server changes its existing copy.
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                string uid = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (string.IsNullOrEmpty(uid))
                {
                    return;
                }

                // 会议由服务端创建，不允许客户端修改
                if (OutlookUtil.IsMeeting(item))
                {
                    return;
                }

                OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(item);
                if (actionNative == OutlookNativeItemAction.Action_None || actionNative == OutlookNativeItemAction.Action_Update)
                {
                    string icsLocal = SyncUtil.SaveCalendarToICS(item);
                    var weakThis = new WeakReference(this);
                    bool result = Globals.ThisAddIn.SDKAdapter.UpdateCalendarICS(Globals.ThisAddIn.GlobalData.UserName, icsLocal, uid, (answer =>
                    {
                        var self = weakThis.Target as SyncCalendarUnit;
                        if (self == null)
                        {
                            return;
                        }

                        UpdateLastReceivedTime(DateTime.Now);
                        File.Delete(icsLocal);

                        ///同日程更新及添加操作一致，客户端不做任何变更
                        _mainthreadControl.Invoke(new System.Action(() =>
                        {
                            var self2 = weakThis.Target as SyncCalendarUnit;
                            if (self2 == null)
                            {
                                return;
                            }

                            if (OutlookUtil.AppointmentItemIsRemoved(ref item))
                            {
                                return;
                            }

                            if (answer.error == null)
                            {
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                item.Save();
                                _calendarUpdateItemId.Add(SyncUtil.GetOutlookNativeItemServerRid(item));      //Server已经更改时间,不需要再接受服务端推送处理更新
                                RefreshAllCalendar();       //刷新所有日历,浪费流量
                            }
                            else
                            {
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                item.Save();
                                Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                            }
                        }));
                    }));

                    if (result)
                    {
                        // The item stays marked Action_WaitUpdateCB until the callback resets it.
                        // While it is so marked, SyncCalendarWithUpdate and the item pull skip it.
                        SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_WaitUpdateCB);
                        item.Save();
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Calendar Item Update Action before is: {0}", actionNative));
                }
            }
        }

        public void PullCalendarICSFromServer(string itemId, MAPIFolder folder)
        {
            // Downloads one server item into folder as a new appointment. It needs a login, no
            // pull already running for the id, and a folder that still exists.
            if (Globals.ThisAddIn.GlobalData.Logined && !_pullCalendarUid.Contains(itemId) && !OutlookUtil.FolderItemIsRemoved(ref folder))
            {
                string strTempPath = ThisAddIn.GetApplicationTempDataDirectory() + @"ics\";
                Directory.CreateDirectory(strTempPath);
                // Each download gets a unique temp file name in an ics subfolder, so concurrent
                // pulls do not share a file.
                string icsLocal = strTempPath + Guid.NewGuid().ToString() + ".ics";
                // The sync mark at request time is restored around LoadICS. ItemAddEvent therefore
                // treats a load requested during a sync pass as part of that pass and does not
                // upload it.
                bool syncMark = GetSyncMark();

                var weakThis = new WeakReference(this);
                bool result = Globals.ThisAddIn.SDKAdapter.DownloadCalendarICS(Globals.ThisAddIn.GlobalData.UserName, itemId, icsLocal, (answer =>
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("Pull Calendar CallBack {0}", itemId));
                    var self = weakThis.Target as SyncCalendarUnit;
                    if (self == null)
                    {
                        return;
                    }
                    UpdateLastReceivedTime(DateTime.Now);
                    _mainthreadControl.Invoke(new System.Action(() =>
                    {
                        var self2 = weakThis.Target as SyncCalendarUnit;
                        if (self2 == null)
                        {
                            return;
                        }
                        if (answer.error == null && !OutlookUtil.FolderItemIsRemoved(ref folder))
                        {
                            var syncBefore = GetSyncMark();
                            MarkSync(syncMark);
                            AppointmentItem calendarItem = OutlookUtil.LoadICS(icsLocal, folder, true);
                            if (calendarItem != null)
                            {
                                // An out-of-range item is deleted again and its id recorded as
                                // failed, so reset passes stop pulling it.
                                if (IsCalendarOutOfRange(calendarItem))
                                {
                                    _loadFailedCalendarUid.Add(itemId);
                                    calendarItem.Delete();
                                }
                                else
                                {
                                    SyncUtil.SetOutlookNativeItemServerRid(calendarItem, itemId);
                                    SyncUtil.SetOutlookNativeItemAction(calendarItem, OutlookNativeItemAction.Action_None);
                                    calendarItem.Save();
                                }
                            }
                            else
                            {
                                _loadFailedCalendarUid.Add(itemId);
                            }
                            MarkSync(syncBefore);
                        }
                        else
                        {
                            Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                        }
                        // The temp file and the in-flight mark are cleared whatever the outcome,
                        // which lets the id be pulled again later.
                        File.Delete(icsLocal);
                        _pullCalendarUid.Remove(itemId);
                    }));
                }));
                if (result)
                {
                    _pullCalendarUid.Add(itemId);    // 标记
                }
            }
        }

        public void PullCalendarICSFromServer(AppointmentItem item, MAPIFolder folder)
        {
            // Replaces a bound item with a fresh download of its server copy and keeps its server
            // id. Unbound items, ids already being pulled, and items in a waiting state are
            // skipped.
            if (item != null && Globals.ThisAddIn.GlobalData.Logined && !OutlookUtil.FolderItemIsRemoved(ref folder))
            {
                string uid = SyncUtil.GetOutlookNativeItemServerRid(item);

                if (string.IsNullOrEmpty(uid) || _pullCalendarUid.Contains(uid))
                {
                    return;
                }

                OutlookNativeItemAction actionNative = SyncUtil.GetOutlookNativeItemAction(item);
                if (actionNative == OutlookNativeItemAction.Action_None || actionNative == OutlookNativeItemAction.Action_Update)
                {
                    string strTempPath = ThisAddIn.GetApplicationTempDataDirectory() + @"ics\";
                    Directory.CreateDirectory(strTempPath);
                    string icsLocal = strTempPath + Guid.NewGuid().ToString() + ".ics";
                    bool syncMark = GetSyncMark();

                    var weakThis = new WeakReference(this);
                    bool result = Globals.ThisAddIn.SDKAdapter.DownloadCalendarICS(Globals.ThisAddIn.GlobalData.UserName, SyncUtil.GetOutlookNativeItemServerRid(item), icsLocal, (answer =>
                    {
                        var self = weakThis.Target as SyncCalendarUnit;
                        if (self == null)
                        {
                            return;
                        }

                        UpdateLastReceivedTime(DateTime.Now);
                        _mainthreadControl.Invoke(new System.Action(()=>
                        {
                            var self2 = weakThis.Target as SyncCalendarUnit;
                            if (self2 == null)
                            {
                                return;
                            }

                            if (OutlookUtil.AppointmentItemIsRemoved(ref item))
                            {
                                // When the item is gone, only the temp file is removed. The uid
                                // stays in _pullCalendarUid, so later pulls of that id are
                                // skipped.
                                File.Delete(icsLocal);
                                return;
                            }

                            if (answer.error == null && !OutlookUtil.FolderItemIsRemoved(ref folder))
                            {
                                var syncBefore = GetSyncMark();
                                MarkSync(syncMark);
                                string serverUId = SyncUtil.GetOutlookNativeItemServerRid(item);
                                // The server id is cleared before Delete. If the removal reaches
                                // BeforeItemRemove, DeleteCalendarToServer then finds no id and
                                // the server copy is not deleted.
                                SyncUtil.SetOutlookNativeItemServerRid(item, "");
                                item.Delete();

                                AppointmentItem calendarItem = OutlookUtil.LoadICS(icsLocal, folder, true);
                                if (calendarItem != null)
                                {
                                    //波及到内核属性IsReminderSet不同步启动周提示
                                    calendarItem.ReminderSet = false;
                                    // The saved server id moves onto the new item, so later passes
                                    // still match it.
                                    SyncUtil.SetOutlookNativeItemServerRid(calendarItem, serverUId);
                                    SyncUtil.SetOutlookNativeItemAction(calendarItem, OutlookNativeItemAction.Action_None);
                                    calendarItem.Save();
                                }
                                MarkSync(syncBefore);
                            }
                            else
                            {
                                // On failure the old item stays in place, reset to action None.
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                item.Save();
                                Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                            }
                            File.Delete(icsLocal);
                            _pullCalendarUid.Remove(uid);
                        }));
                    }));
                    if (result)
                    {
                        _pullCalendarUid.Add(uid);    // 标记
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Calendar Item Pull Action before is: {0}", actionNative));
                }
            }
        }

        private void DeleteCalendarToServer(AppointmentItem item)
        {
            // The id goes into _removeCalendarUid before sending, so a reset pass that runs before
            // the server confirms does not pull the item back. The item's server id and action are
            // cleared here without a Save.
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                string uid = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (string.IsNullOrEmpty(uid))
                {
                    return;
                }
                _removeCalendarUid.Add(uid);

                SyncUtil.SetOutlookNativeItemServerRid(item, "");
                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);

                var weakThis = new WeakReference(this);
                Globals.ThisAddIn.SDKAdapter.DeleteCalendar(Globals.ThisAddIn.GlobalData.UserName, uid, (answer =>
                {
                    var self = weakThis.Target as SyncCalendarUnit;
                    if (self == null)
                    {
                        return;
                    }
                    UpdateLastReceivedTime(DateTime.Now);

                    _mainthreadControl.BeginInvoke(new System.Action(() =>
                    {
                        var self2 = weakThis.Target as SyncCalendarUnit;
                        if (self2 == null)
                        {
                            return;
                        }
                        if (answer.error != null)
                        {
                            // A failed delete removes the id from the set again, so the next reset
                            // pass can pull the item back.
                            _removeCalendarUid.Remove(uid);
                            Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                        }

                    }));
                }));
            }
        }

        private void RefreshAllCalendar()
        {
            // Asks the server to refresh every calendar for the user. The callback only records
            // the receive time.
            if (Globals.ThisAddIn.GlobalData.Logined)
            {
                var weakThis = new WeakReference(this);
                Globals.ThisAddIn.SDKAdapter.RefreshAllCalendarInFolder(Globals.ThisAddIn.GlobalData.UserName, (answer) =>
                {
                    var self = weakThis.Target as SyncCalendarUnit;
                    if (self == null)
                    {
                        return;
                    }
                    UpdateLastReceivedTime(DateTime.Now);
                });
            }
        }

        #endregion

        // 非会议的日程打标记
        public override bool MarkItemNeedUpdate(object item)
        {
            // Returns HashSet.Add's result: false when the item is a meeting or its server id is
            // already marked. The self reset pass later consumes the mark.
            AppointmentItem calendarItem = item as AppointmentItem;
            if (calendarItem != null)
            {
                string uId = SyncUtil.GetOutlookNativeItemServerRid(calendarItem);
                if (!OutlookUtil.IsMeeting(calendarItem))
                {
                    return _calendarMoveItemId.Add(uId);
                }
            }
            return false;
        }

        //自己创建的会议只绑定Email同步时,涉及的会议总会出现updatecallback情况。
        public override bool MarkItemUpdated(object item)
        {
            // True only for an unbound meeting that IsMeetingBelongUser ties to this user. Its
            // Outlook UID is stamped and saved as its server id, which keeps AddCalendarToServer
            // from uploading it and lets reset passes match it by id.
            AppointmentItem calendarItem = item as AppointmentItem;
            if (calendarItem != null && OutlookUtil.IsMeeting(calendarItem))
            {
                string uId = SyncUtil.GetOutlookNativeItemServerRid(calendarItem);
                if (string.IsNullOrEmpty(uId))
                {
                    if(OutlookUtil.IsMeetingBelongUser(calendarItem, Globals.ThisAddIn.GlobalData.UserName))
                    {
                        uId = SyncUtil.GetCalendarUID(calendarItem);
                        SyncUtil.SetOutlookNativeItemServerRid(calendarItem, uId);
                        calendarItem.Save();        //否则会导致无法分辨是否属于iOS绑定的日程,iOS―outlook-android原则上如果可以保证标记，不需要此句描述
                        Trace.WriteLine("Calendar meeting is belong to " + Globals.ThisAddIn.GlobalData.UserName);
                        return true;
                    }
                    Trace.WriteLine("Calendar meeting is not belong to " + Globals.ThisAddIn.GlobalData.UserName);
                }
            }
            return false;
        }

        private bool IsCalendarBindMail(AppointmentItem item)
        {
            try
            {
                IsCalendarOutOfRange(item);
                return true;
            }
            catch (System.Exception exception)
            {
                Trace.WriteLine(exception,"IsCalendarBindMail Exception");
                return false;
            }
        }

        private bool IsCalendarOutOfRange(AppointmentItem item)
        {
            try
            {
                // Example: a single appointment that starts seven months before the unit was
                // constructed is out of range. A recurring master or occurrence never is, whatever
                // its start. A failure reading the item also counts as out of range, so reset
                // passes delete synced items that cannot be read.
                if (item != null && item.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptNotRecurring && item.Start < _sixMonthAgo)
                {
                    return true;
                }
            }
            catch (System.Exception exception)
            {
                Trace.WriteLine(exception, "IsCalendarOutOfRange Exception");
                return true;
            }
            return false;
        }
    }
}
