/*
 * Keeps an Outlook contact folder for the signed-in account in step with a server contact list
 * reached through Globals.ThisAddIn.SDKAdapter. A subscription callback queues server updates and
 * reset snapshots in concurrent dictionaries, then hops onto the main-thread control. There, a
 * batched initialization pass (SyncBeforeSelf) must finish before ScanContact walks the folder in
 * pages of _syncMaxCount items. The scan queues local-only contacts for upload, sends local edits,
 * applies server updates, deletes linked contacts missing from the snapshot and, after the last
 * page, creates the snapshot's remaining contacts. Uploads then run one at a time, each callback
 * starting the next, and the sync mark is cleared when the queue drains.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace QuataVik
{
    public class SyncContactUnit : SyncBaseUnit
    {
        /// <summary>
        /// The account's contact folder; RefreshContactFolder replaces it when OutlookUtil reports
        /// the reference as removed, and every scan and init pass reads it.
        /// </summary>
        private MAPIFolder _contactFolder;

        /// <summary>
        /// Items collection of _contactFolder that ItemAddEvent is attached to; it is kept in a
        /// field so the subscription stays on this same object.
        /// </summary>
        private Items _contactItems;

        /// <summary>
        /// Local contacts without a server id, filled by ScanContact and drained from the front by
        /// AddContactsToServer, one upload at a time.
        /// </summary>
        private List<ContactItem> _needToAddServer = new List<ContactItem>();

        /// <summary>
        /// Server ids of contacts the user removed locally, with their names; reset contacts with
        /// these ids are neither queued nor recreated in Outlook. An id leaves the set only when
        /// the server delete fails.
        /// </summary>
        private ConcurrentDictionary<string, string> _removingContactRid = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// True while no paged scan is in progress; reset snapshots are only accepted then. It is
        /// written on the main thread and read on the subscription callback, hence volatile.
        /// </summary>
        private volatile bool _scanCompleted = true;

        /// <summary>
        /// Contacts from the latest accepted reset, keyed by itemId. The scan removes each one it
        /// finds locally, and the rest are created in Outlook when the last page is done.
        /// </summary>
        private ConcurrentDictionary<string, Contact> _needToAddOutlook = new ConcurrentDictionary<string, Contact>();
        /// <summary>
        /// Server-side updates keyed by itemId; the scan takes each one out when it reaches the
        /// matching local contact that has no newer local edit.
        /// </summary>
        private ConcurrentDictionary<string, Contact> _needToUpdateOutlook = new ConcurrentDictionary<string, Contact>();
        /// <summary>
        /// Reset contacts keyed by their rid text, filled only before init finishes, so
        /// SyncBeforeSelf can rewrite an item's stored rid to the server itemId.
        /// </summary>
        private ConcurrentDictionary<string, Contact> _ridToContactForInit = new ConcurrentDictionary<string, Contact>();

        /// <summary>
        /// Folder that distribution lists are moved into, since this unit only syncs contacts.
        /// </summary>
        private MAPIFolder _dlFolder;

        /// <summary>
        /// Id of the active server subscription; -1 until SubscribeContact fills it through the ref
        /// argument.
        /// </summary>
        private int _contactSubId = -1;

        /// <summary>
        /// Page size of one ScanContact pass and cap on how many reset contacts one completed pass
        /// creates in Outlook.
        /// </summary>
        private int _syncMaxCount = 200;

        /// <summary>
        /// Folder index the next ScanContact page starts at; zero means a fresh pass.
        /// </summary>
        private int _syncAlreadyCount = 0;

        /// <summary>
        /// Set after one empty reset is held back, so only a second empty reset in a row is acted
        /// on.
        /// </summary>
        private bool _contactResetEmptyBefore = false;

        private TimeSpan _afterAddContactSpanTime = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Time of the last item added to the folder, set by ItemAddEvent.
        /// </summary>
        private DateTime _lastAddContactByUser = DateTime.MinValue;

        /// <summary>
        /// Client ids of contacts whose upload came back with an error; a reset contact whose
        /// outerId matches one is deleted on the server instead of being copied into Outlook.
        /// </summary>
        private ConcurrentDictionary<String, String> _addServerFailedClientIds = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Set once SyncBeforeSelf has walked the whole folder; until then scans do not run and
        /// reset contacts are also indexed by rid.
        /// </summary>
        private bool _finishInit = false;
        /// <summary>
        /// Index where the next init batch starts, adjusted for items moved or deleted during the
        /// batch.
        /// </summary>
        private int _initedCount = 0;

        public SyncContactUnit(System.Windows.Forms.Control control)
            : base(control)
        {}

        /// <summary>
        /// Empties every contact-type folder whose name starts with the unit's folder prefix, in
        /// stores whose default item type is mail. Folders are gathered first and emptied
        /// afterwards; the folders themselves are kept.
        /// </summary>
        public override void ClearSyncData()
        {
            List<MAPIFolder> willRemovedMapiFolders = new List<MAPIFolder>();
            foreach (Microsoft.Office.Interop.Outlook.Folder store in Globals.ThisAddIn.Application.Session.Folders)
            {
                try
                {
                    if (store.DefaultItemType == OlItemType.olMailItem) //Outlook Data File存储中需要遍历所有的二级目录
                    {
                        foreach (MAPIFolder folder in store.Folders)
                        {
                            if ((folder.Name.IndexOf("MinonoContact[") == 0) && folder.DefaultItemType == OlItemType.olContactItem)
                            {
                                willRemovedMapiFolders.Add(folder);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(string.Format("ClearFoldersInPlugin {0}", exception.Message));
                }
            }
            
            foreach (Microsoft.Office.Interop.Outlook.Folder folder in willRemovedMapiFolders)
            {
                try
                {
                    // Outlook collections are 1-based, so removing index 1 until Count reaches
                    // zero clears the folder whatever its size. An exception stops that folder and
                    // moves on to the next.
                    while (folder.Items.Count != 0)
                    {
                        folder.Items.Remove(1);
                    }
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(string.Format("Delete Folder {0}", exception.Message));
                }
            }
        }

        public override void SyncPrepare()
        {
            RefreshContactFolder();
        }

        /// <summary>
        /// Always reports ready; the real readiness check is SyncBeforeSelf, which the subscription
        /// callback calls.
        /// </summary>
        public override bool SyncBefore()
        {
            RefreshContactFolder();
            return true;
        }

        /// <summary>
        /// Runs one init batch of IterationMaxCount items and returns whether all of the folder has
        /// been initialized. Exceptions are traced, and the current state is returned.
        /// </summary>
        public bool SyncBeforeSelf()
        {
            RefreshContactFolder();

            try
            {
                if (!_finishInit)
                {
                    int index = 0;
                    List<DistListItem> disListItems = new List<DistListItem>();
                    List<object> futureDelItems = new List<object>();

                    // Every item is enumerated, but only those in the window [_initedCount,
                    // _initedCount + IterationMaxCount) are handled. With _initedCount 100 and a
                    // window of 50, items 100 to 149 are processed.
                    foreach (dynamic item in _contactFolder.Items)
                    {
                        if (index >= _initedCount && index < _initedCount + IterationMaxCount)
                        {
                            if (item is ContactItem)
                            {
                                ContactItem contactItem = item as ContactItem;
                                try
                                {
                                    Trace.WriteLine(index+":contact-" + contactItem.FullName);
                                    // Clears any pending action left from an earlier session, so a
                                    // contact stuck waiting for a callback can be uploaded or
                                    // updated again.
                                    SyncUtil.SetOutlookNativeItemAction(contactItem, OutlookNativeItemAction.Action_None);

                                    String outlookRid = SyncUtil.GetOutlookNativeItemServerRid(contactItem);
                                    if (!string.IsNullOrEmpty(outlookRid))
                                    {
                                        Contact targetContact = null;
                                        // _needToAddOutlook is keyed by itemId, so an item already
                                        // holding an itemId is left as is. Otherwise the stored
                                        // value is treated as an old rid and rewritten from the
                                        // reset data, or the item is deleted when the server has
                                        // no such contact.
                                        if (!_needToAddOutlook.TryGetValue(outlookRid, out targetContact))
                                        {
                                            if (_ridToContactForInit.TryGetValue(outlookRid, out targetContact))
                                            {
                                                resetContactKey(contactItem, targetContact);
                                            }
                                            else
                                            {
                                                futureDelItems.Add(contactItem);
                                            }
                                        }
                                    }

                                    // Stamping the record time just before Save keeps
                                    // LastModificationTime within 30 seconds of the stamp, so
                                    // ScanContact does not read this write as a user edit.
                                    SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                                    contactItem.Save();
                                }
                                catch (Exception exception)
                                {
                                    Trace.WriteLine(exception,"contact may broken");
                                    if (!OutlookUtil.ConactHasInspector(contactItem))
                                    {
                                        contactItem.Display();
                                    }
                                    Globals.ThisAddIn.GlobalData.ShowNotify("该联系人数据可能被破坏，请手动移走:" + contactItem.FullName);
                                    // Together with the + IterationMaxCount at the end, this makes
                                    // the next batch start at the failing item. With _initedCount
                                    // 0, a window of 50 and a failure at index 12, the value
                                    // becomes -38 and then 12, less any moves or deletes.
                                    _initedCount = index - IterationMaxCount;
                                    break;
                                }
                            }
                            else if (item is DistListItem)
                            {
                                DistListItem disListItem = item as DistListItem;
                                Trace.WriteLine(index + ":disList-" + disListItem.DLName);
                                disListItems.Add(disListItem);
                            }
                            else
                            {
                                Trace.WriteLine(index + ":unknown");
                                futureDelItems.Add(item);
                            }
                        }
                        index ++;
                    }

                    // Moving a distribution list out shifts later items down by one, so the start
                    // of the next window moves back by the number moved. Three moves in window 0
                    // to 49 give a next start of 47.
                    _initedCount -= disListItems.Count;
                    foreach (DistListItem disListItem in disListItems)
                    {
                        Globals.ThisAddIn.GlobalData.ShowNotify(
                            Globals.ThisAddIn.GetResourceString("Message_Not_Support_DistList") + disListItem.DLName);
                        RefreshDLContactFolder();
                        disListItem.Move(_dlFolder);
                    }

                    // The same shift applies to deleted items. Non-contact items were also put in
                    // this list, so each entry is deleted as whatever item it is.
                    _initedCount -= futureDelItems.Count;
                    foreach (object item in futureDelItems)
                    {
                        dynamic delItem = item;
                        delItem.Delete();
                    }

                    // Capped at the current item count; reaching it ends init. For example, 120
                    // items in windows of 50 finish on the third call.
                    _initedCount = Math.Min(_initedCount + IterationMaxCount, _contactFolder.Items.Count);
                    if (_initedCount == _contactFolder.Items.Count)
                    {
                        _finishInit = true;
                        Globals.ThisAddIn.GlobalData.ShowNotify(Globals.ThisAddIn.GetResourceString("Message_Contact_Is_Ready"));
                    }
                }
                Trace.WriteLine("contact inited count="+_initedCount+" finish="+_finishInit);
              
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception,"SyncContactUnit SyncBefore Exception");
            }

            return _finishInit;
        }

        /// <summary>
        /// Starts the server subscription; all later sync work is driven from its callback.
        /// </summary>
        public override void DoSync()
        {
            SubscribeContact();
        }

        private void SubscribeContact()
        {
            // A weak reference lets the callback drop the answer when this unit has been
            // collected.
            WeakReference weakThis = new WeakReference(this);
            // Any earlier subscription is dropped first, so only one callback stream feeds the
            // shared queues.
            Globals.ThisAddIn.SDKAdapter.UnsubscribeContact(_contactSubId);
            Globals.ThisAddIn.SDKAdapter.SubscribeContact(Globals.ThisAddIn.GlobalData.UserName, "all", 0, true, answer =>
            {
                SyncContactUnit syncContactUnit = weakThis.Target as SyncContactUnit;
                if (syncContactUnit == null)
                {
                    return;
                }

                UpdateLastReceivedTime(DateTime.Now);

                Trace.WriteLine(string.Format("contact data from server reset={0} insert={1} update={2} delete={3}",
                    CollectionUtil.IsEmpty(answer.contactsWithReset) ? 0 : answer.contactsWithReset.Count,
                    CollectionUtil.IsEmpty(answer.contactsWithInsert) ? 0 : answer.contactsWithInsert.Count,
                    CollectionUtil.IsEmpty(answer.contactsWithUpdate) ? 0 : answer.contactsWithUpdate.Count,
                    CollectionUtil.IsEmpty(answer.contactsWithDelete) ? 0 : answer.contactsWithDelete.Count
                    ));
                if (!CollectionUtil.IsEmpty(answer.contactsWithUpdate))
                {
                    foreach (var contact in answer.contactsWithUpdate)
                    {
                        // Updates are queued on every answer, whether or not a scan is running; a
                        // later update for the same itemId replaces the earlier one.
                        _needToUpdateOutlook.AddOrUpdate(contact.itemId, contact, (key, val) => contact);
                    }
                }
                if (_scanCompleted && answer.contactsWithReset != null)
                {//如果只收到一个空 reset，等待下一条 reset 再确认；
                    //连续两个空 reset 时执行 sync;
                    if (answer.contactsWithReset.Count == 0 && !_contactResetEmptyBefore)
                    {
                        Trace.WriteLine("reset all contact need double check");
                        _contactResetEmptyBefore = true;
                        return;
                    }
                    // A non-empty reset clears the flag, and a second empty reset keeps it set and
                    // goes on with an empty snapshot. The scan then deletes every linked local
                    // contact, since none of them is found in the snapshot.
                    _contactResetEmptyBefore = (answer.contactsWithReset.Count == 0);

                    foreach (var contact in answer.contactsWithReset)
                    {
                        // Contacts the user is deleting are not queued, so the snapshot cannot
                        // bring them back.
                        if (!_removingContactRid.Keys.Contains(contact.itemId))
                        {
                            _needToAddOutlook.AddOrUpdate(contact.itemId, contact, (key, val) => contact);
                        }
                    }
                    Trace.WriteLine("_needToAddOutlook.count=" + _needToAddOutlook.Count);
                    if (!_finishInit)
                    {
                        foreach (var contact in answer.contactsWithReset)
                        {
                            _ridToContactForInit.AddOrUpdate(contact.rid.ToString(), contact, (key, val) => contact);
                        }
                    }
                }

                // Outlook items are only touched on the main-thread control, so the scan and
                // uploads are marshalled there.
                syncContactUnit._mainthreadControl.BeginInvoke(new Action(() =>
                {
                    SyncContactUnit realSyncContactUnit = weakThis.Target as SyncContactUnit;
                    if (realSyncContactUnit == null)
                    {
                        return;
                    }

                    if (answer.error == null)
                    {
                        // If a sync is already marked as running, this answer only adds to the
                        // queues filled above.
                        if (syncContactUnit.GetSyncMark())
                        {
                            return;
                        }
                        // Answers without reset data, such as updates only, start no scan; the
                        // queued updates are applied by the next scan.
                        if (answer.contactsWithReset == null)
                        {
                            return;
                        }
                        realSyncContactUnit.MarkSync(true);
                        Trace.WriteLine("sync contact start");
                        DateTime t0 = DateTime.Now;

                        // Init runs in batches, one per answer, and scanning starts only on the
                        // answer where the last batch completes.
                        if (realSyncContactUnit.SyncBeforeSelf())
                        {
                            Trace.WriteLine("sync init finished");
                            try
                            {
                                realSyncContactUnit.ScanContact();
                            }
                            catch (Exception exception)
                            {
                                Trace.WriteLine(exception,"ScanContact Exception");
                            }
                            DateTime  t1 = DateTime.Now;
                            Trace.WriteLine(string.Format("Contact ScanContact Completed. syncAlreadyCount:{0}, completed:{1}, cost:{2}",
                                                          realSyncContactUnit._syncAlreadyCount.ToString(), realSyncContactUnit._scanCompleted, (t1-t0).ToString()));
                            // When uploads are queued, the sync mark stays set until
                            // AddContactsToServer finds the queue empty.
                            if(realSyncContactUnit._needToAddServer.Count != 0)
                            {
                                realSyncContactUnit.AddContactsToServer();
                            }
                            else
                            {
                                realSyncContactUnit.MarkSync(false);
                            }
                        }
                        else
                        {
                            realSyncContactUnit.MarkSync(false);
                        }
                        return;
                    }

                    Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                }));
            }, ref _contactSubId);
        }

        /// <summary>
        /// Hands back the current list and nulls the shared field under the lock, so the caller
        /// alone owns the returned list.
        /// </summary>
        private List<Contact> PopContactsListWithLock(ref List<Contact> contactsDestination, object contactsLock)
        {
            List<Contact> toAddOrUpdate = null;
            lock (contactsLock)
            {
                toAddOrUpdate = contactsDestination;
                contactsDestination = null;
                return toAddOrUpdate;
            }
        }

        /// <summary>
        /// Merges the source list into the destination under the lock, keyed by itemId; later
        /// entries win, so a source contact replaces a destination contact with the same itemId.
        /// The merged list order is not specified, and a null source leaves the destination
        /// untouched.
        /// </summary>
        private void PushContactListWithLock(List<Contact> contactsSource, ref List<Contact> contactsDestination, object contactsLock)
        {
            if (contactsSource != null)
            {
                var toAddOrUpdatetDictionary = new Dictionary<string, Contact>();
                lock (contactsLock)
                {
                    if (!CollectionUtil.IsEmpty(contactsDestination))
                    {
                        foreach (var contact in contactsDestination)
                        {
                            if (toAddOrUpdatetDictionary.ContainsKey(contact.itemId))
                            {
                                toAddOrUpdatetDictionary[contact.itemId] = contact;
                            }
                            else
                            {
                                toAddOrUpdatetDictionary.Add(contact.itemId, contact);
                            }
                        }
                    }
                    foreach (var contact in contactsSource)
                    {
                        if (toAddOrUpdatetDictionary.ContainsKey(contact.itemId))
                        {
                            toAddOrUpdatetDictionary[contact.itemId] = contact;
                        }
                        else
                        {
                            toAddOrUpdatetDictionary.Add(contact.itemId, contact);
                        }
                    }
                    contactsDestination = new List<Contact>(toAddOrUpdatetDictionary.Values);
                }
            }
        }

        /// <summary>
        /// Looks up or recreates the distribution-list folder for the current user when the held
        /// reference reports as removed; nothing happens without a user name.
        /// </summary>
        private void RefreshDLContactFolder()
        {
            if (!string.IsNullOrEmpty(Globals.ThisAddIn.GlobalData.UserName))
            {
                bool isRemoved = OutlookUtil.FolderItemIsRemoved(ref _dlFolder);
                if (isRemoved)
                {
                    OutlookUtil.RefreshFolder(ref _dlFolder,
                        string.Format("MinonoDistList[{0}]", Globals.ThisAddIn.GlobalData.UserName),
                        OlItemType.olContactItem,
                        OlDefaultFolders.olFolderContacts);
                }
            }

        }

        /// <summary>
        /// Finds or creates the account's contact folder; the handlers are hooked once for each
        /// folder found.
        /// </summary>
        private void RefreshContactFolder()
        {
            if (!string.IsNullOrEmpty(Globals.ThisAddIn.GlobalData.UserName))
            {
                bool isRemoved = OutlookUtil.FolderItemIsRemoved(ref _contactFolder);
                if (isRemoved)
                {
                    OutlookUtil.RefreshFolder(ref _contactFolder,
                        string.Format("MinonoContact[{0}]", Globals.ThisAddIn.GlobalData.UserName),
                        OlItemType.olContactItem,
                        OlDefaultFolders.olFolderContacts);

                    // Handlers are attached only when a folder reference is freshly looked up, so
                    // each folder object gets each handler once.
                    _contactItems = _contactFolder.Items;
                    _contactItems.ItemAdd += ItemAddEvent;
                    ((Microsoft.Office.Interop.Outlook.Folder)_contactFolder).BeforeItemMove += BeforeItemRemove;
                    _contactFolder.Folders.FolderAdd += FolderAddEvent;
                }
            }
        }

        /// <summary>
        /// Any subfolder created inside the contact folder is deleted straight away, so the folder
        /// stays a flat list of items.
        /// </summary>
        private void FolderAddEvent(MAPIFolder folder)
        {
            Trace.WriteLine(string.Format("Folder Add {0}", folder.Name));
            folder.Delete();
        }

        /// <summary>
        /// A contact added outside a sync restarts the paged scan from zero, so the next pass finds
        /// it without a server id and uploads it. During a sync, including the scan's own adds, it
        /// is only traced. Distribution lists are moved out at once.
        /// </summary>
        private void ItemAddEvent(object item)
        {
            ContactItem contactItem = item as ContactItem;
            if (contactItem != null)
            {
                Trace.WriteLine(string.Format("Contact Item Add: {0}", contactItem.FullName));
                if (!GetSyncMark())
                {
                    ResetFullSync();
                }
                else
                {
                    Trace.WriteLine(string.Format("Contact Item Add: {0} when sync", contactItem.FullName));
                }
            }
            var disListItem = item as DistListItem;
            if (disListItem != null)
            {
                Globals.ThisAddIn.GlobalData.ShowNotify(
                    Globals.ThisAddIn.GetResourceString("Message_Not_Support_DistList") + disListItem.DLName);
                RefreshDLContactFolder();
                disListItem.Move(_dlFolder);
            }
            _lastAddContactByUser = DateTime.Now;
            UpdateLastReceivedTime(DateTime.Now);
        }

        /// <summary>
        /// Runs before an item leaves the folder. Outside a sync, a linked contact is deleted on
        /// the server and the scan restarts from zero; during a sync it is only traced. Cancel is
        /// not set, so the move goes ahead.
        /// </summary>
        private void BeforeItemRemove(object Item, MAPIFolder MoveTo, ref bool Cancel)
        {
            ContactItem contactItem = Item as ContactItem;
            if (contactItem != null)
            {
                Trace.WriteLine(string.Format("Contact Item Remove: {0}", contactItem.FullName));
                if (!GetSyncMark())
                {
                    DeleteContactToServer(contactItem);
                    ResetFullSync();
                }
                else
                {
                    Trace.WriteLine(string.Format("Contact Item Remove: {0} when sync", contactItem.FullName));
                }
            }
        }

        /// <summary>
        /// Processes the upload queue front first. A started upload continues the chain from its
        /// callback, while an item that sends nothing leads straight to a recursive call for the
        /// next item. The sync mark is cleared when the queue is empty.
        /// </summary>
        private void AddContactsToServer()
        {
            if (_needToAddServer.Count == 0)
            {
                Trace.WriteLine("upload contact completed");
                MarkSync(false);
                return;
            }

            Trace.WriteLine("begin to upload contact leftCount:"+_needToAddServer.Count);
            ContactItem contactItem = _needToAddServer[0];
            _needToAddServer.RemoveAt(0);
            if (!AddContactToServer(contactItem))
            {
                AddContactsToServer();
            }
        }

        /// <summary>
        /// Starts an upload and returns true only when the SDK accepted the request, in which case
        /// the callback continues the queue. False means nothing was sent: no item, not logged in,
        /// already linked, an action other than None or Add, or the request was refused.
        /// </summary>
        private bool AddContactToServer(ContactItem item)
        {
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                String rid = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (!string.IsNullOrEmpty(rid))
                {
                    return false;
                }

                OutlookNativeItemAction action = SyncUtil.GetOutlookNativeItemAction(item);
                if (action == OutlookNativeItemAction.Action_None || action == OutlookNativeItemAction.Action_Add)
                {
                    Contact contact = new Contact();
                    // The client id is set before the Contact is built from the item, so the
                    // uploaded data can carry it and a failed upload can be matched later through
                    // outerId.
                    fillClientIdToContactItem(item);

                    contact.UpdateFromOutlook(item);

                    WeakReference weakThis = new WeakReference(this);
                    bool ret = Globals.ThisAddIn.SDKAdapter.AddContact(Globals.ThisAddIn.GlobalData.UserName, contact, answer =>
                    {
                        SyncContactUnit syncContactUnit = weakThis.Target as SyncContactUnit;
                        if (syncContactUnit == null)
                        {
                            return;
                        }

                        UpdateLastReceivedTime(DateTime.Now);

                        // Blocks the callback thread for half a second, refreshing the received
                        // time before and after.
                        Thread.Sleep(500);
                        UpdateLastReceivedTime(DateTime.Now);

                        _mainthreadControl.BeginInvoke(new Action(() =>
                        {
                            SyncContactUnit realSyncContactUnit = weakThis.Target as SyncContactUnit;
                            if (realSyncContactUnit == null)
                            {
                                return;
                            }

                            // The user may have deleted the item while the request was in flight;
                            // it is then left alone and the next upload goes on.
                            if (OutlookUtil.ContactItemIsRemoved(ref item))
                            {
                                realSyncContactUnit.AddContactsToServer();
                                return;
                            }
                            realSyncContactUnit.RefreshContactFolder();
                            if (answer.error == null)
                            {
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                // Linking the item to the returned itemId makes later scans treat
                                // it as synced instead of uploading it again.
                                SyncUtil.SetOutlookNativeItemServerRid(item, answer.itemId);
                                SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                                try
                                {
                                    item.Save();
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex, "save item error.");
                                }

                                String temp = "";
                                String clientId = SyncUtil.GetOutlookNativeItemClientId(item);
                                realSyncContactUnit._addServerFailedClientIds.TryRemove(clientId, out temp);
                            }
                            else
                            {
                                // On error, the item stays without a server id and with action
                                // None, so the next scan queues it for upload again. Its client id
                                // is recorded so a server copy that appears later under that
                                // outerId is deleted rather than duplicated locally.
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                                try
                                {
                                    item.Save();
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex, "save item error.");
                                }
                                String clientId = SyncUtil.GetOutlookNativeItemClientId(item);
                                realSyncContactUnit._addServerFailedClientIds.AddOrUpdate(clientId, clientId, (key, val) => clientId);
                                Trace.WriteLine(string.Format("contact update failed. errorMsg={0} name={1}", answer.error.errorMsg, item.FullName));    
                                Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                            }

                            realSyncContactUnit.AddContactsToServer();
                        }));
                    });

                    if (ret)
                    {
                        // WaitAddCB keeps the scan from queuing the item again while the request
                        // is in flight; the callback sets the action back to None.
                        SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_WaitAddCB);
                        SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                        item.Save();
                        return true;
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Contact Item Add Action before is: {0}", action));
                }
            }
            return false;
        }

        /// <summary>
        /// Sends local edits of a linked contact; it only acts when the action is None or Update,
        /// so an item still waiting for a callback is not sent twice. Unlike uploads, it does not
        /// continue a queue.
        /// </summary>
        private void UpdateContactToServer(ContactItem item)
        {
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                String rid = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (string.IsNullOrEmpty(rid))
                {
                    return;
                }

                OutlookNativeItemAction action = SyncUtil.GetOutlookNativeItemAction(item);
                if (action == OutlookNativeItemAction.Action_None || action == OutlookNativeItemAction.Action_Update)
                {
                    Contact contact = new Contact();

                    contact.RecoverFromOutlook(item);
                    // The stamp from before the upload is kept so a failed update can restore it.
                    DateTime recordModifyDateTime = SyncUtil.GetOutlookNativeItemRecordModifyDateTime(item);

                    WeakReference weakThis = new WeakReference(this);
                    bool ret = Globals.ThisAddIn.SDKAdapter.UpdateContact(Globals.ThisAddIn.GlobalData.UserName, contact, answer =>
                    {
                        SyncContactUnit syncContactUnit = weakThis.Target as SyncContactUnit;
                        if (syncContactUnit == null)
                        {
                            return;
                        }

                        UpdateLastReceivedTime(DateTime.Now);

                        syncContactUnit._mainthreadControl.BeginInvoke(new Action(() =>
                        {
                            SyncContactUnit realSyncContactUnit = weakThis.Target as SyncContactUnit;
                            if (realSyncContactUnit == null)
                            {
                                return;
                            }

                            if (OutlookUtil.ContactItemIsRemoved(ref item))
                            {
                                return;
                            }
                            
                            if (answer.error == null)
                            {
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                // The new stamp equals the save time, so the edit no longer counts
                                // as newer than the last sync.
                                SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                                item.Save();
                            }
                            else
                            {
                                // The stamp goes back to before the upload, so the next scan
                                // sends the edit again.
                                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);
                                SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, recordModifyDateTime);
                                item.Save();
                                Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                            }
                        }));
                    });

                    if (ret)
                    {
                        SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_WaitUpdateCB);
                        SyncUtil.SetOutlookNativeItemRecordModifyDateTime(item, DateTime.Now);
                        item.Save();
                    }
                }
                else
                {
                    Trace.WriteLine(string.Format("Contact Item Update Action before is: {0}", action));
                }
            }
        }

        /// <summary>
        /// Asks the server to delete a linked contact. The Contact is built before the item's
        /// stored server id is cleared, and the id goes into _removingContactRid so resets in the
        /// meantime do not recreate it.
        /// </summary>
        private void DeleteContactToServer(ContactItem item)
        {
            if (item != null && Globals.ThisAddIn.GlobalData.Logined)
            {
                String serverRid = SyncUtil.GetOutlookNativeItemServerRid(item);
                if (string.IsNullOrEmpty(serverRid))
                {
                    return;
                }

                Contact contact = new Contact();

                contact.RecoverFromOutlook(item);

                _removingContactRid.TryAdd(serverRid, item.FullName);
                SyncUtil.SetOutlookNativeItemServerRid(item, string.Empty);
                SyncUtil.SetOutlookNativeItemAction(item, OutlookNativeItemAction.Action_None);

                WeakReference weakThis = new WeakReference(this);
                Globals.ThisAddIn.SDKAdapter.DeleteContact(Globals.ThisAddIn.GlobalData.UserName, contact, answer =>
                {
                    SyncContactUnit syncContactUnit = weakThis.Target as SyncContactUnit;
                    if (syncContactUnit == null)
                    {
                        return;
                    }
                    UpdateLastReceivedTime(DateTime.Now);

                    syncContactUnit._mainthreadControl.BeginInvoke(new Action(() =>
                    {
                        SyncContactUnit realSyncContactUnit = weakThis.Target as SyncContactUnit;
                        if (realSyncContactUnit == null)
                        {
                            return;
                        }
                    
                        // On success the id stays in _removingContactRid; on failure it is
                        // removed, so a later reset can bring the contact back locally.
                        if (answer.error == null)
                        {
                        }
                        else
                        {
                            String temp = null;
                            _removingContactRid.TryRemove(serverRid, out temp);
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// Restarts paging from zero and drops queued uploads and pending reset contacts. Setting
        /// _scanCompleted lets the next reset snapshot be accepted.
        /// </summary>
        private void ResetFullSync()
        {
            _syncAlreadyCount = 0;
            _needToAddServer.Clear();
            _needToAddOutlook.Clear();
            _scanCompleted = true;
        }

        /// <summary>
        /// Scans one page of up to _syncMaxCount items from _syncAlreadyCount and sets the next
        /// start. _scanCompleted stays false until the page that reaches the end of the folder, so
        /// resets arriving in between are not taken.
        /// </summary>
        private void ScanContact()
        {
            Trace.WriteLine("begin to scan contact _needToAddOutlook.count="+_needToAddOutlook.Count);
            _scanCompleted = false;
            // This early return leaves _scanCompleted false, so reset snapshots are ignored until
            // a scan completes or ResetFullSync runs.
            if (OutlookUtil.isOutlookActive())
            {
                Trace.WriteLine("ScanContact return because of OutlookActive");
                return;
            }
            List<ContactItem> needToRemove = new List<ContactItem>();
            List<DistListItem> disListItems = new List<DistListItem>();
            RefreshContactFolder();
            int index = 0;
            try
            {
                foreach (dynamic item in _contactFolder.Items)
                {
                    if (index < _syncAlreadyCount)
                    {
                        index++;
                        continue;
                    }
                    if (index >= _syncAlreadyCount + _syncMaxCount)
                    {
                        break;
                    }
                    Trace.WriteLine("scan contact. index:"+index);
                    if (item is ContactItem)
                    {
                        ContactItem contactItem = item as ContactItem;
                        String rid = SyncUtil.GetOutlookNativeItemServerRid(contactItem);
                        if (string.IsNullOrEmpty(rid))
                        {
                            OutlookNativeItemAction action = SyncUtil.GetOutlookNativeItemAction(contactItem);
                            if (action == OutlookNativeItemAction.Action_None || action == OutlookNativeItemAction.Action_Add)
                            {
                                Trace.WriteLine("need to add server name:" + contactItem.FullName + " email:" + contactItem.Email1Address);
                                _needToAddServer.Add(item);
                            }
                        }
                        else
                        {
                            Contact updateContact = null;
                            // Compares Outlook's own modification time with the stamp written at
                            // the last sync. Saved 45 seconds after the stamp, the contact counts
                            // as edited locally and is sent, and any queued server update for it
                            // stays queued.
                            var timeSpan = contactItem.LastModificationTime - SyncUtil.GetOutlookNativeItemRecordModifyDateTime(contactItem);
                            if (timeSpan.TotalSeconds > 30)//不丢用户数据，优先更新
                            {
                                UpdateContactToServer(contactItem);
                                Trace.WriteLine("need to update server name:" + contactItem.FullName + " totalSeconds="+timeSpan.TotalSeconds);
                            }
                            else
                            {
                                Trace.WriteLine("name:" + contactItem.FullName + " totalSeconds=" + timeSpan.TotalSeconds);
                                if (_needToUpdateOutlook.TryRemove(rid, out updateContact) && updateContact != null)
                                {
                                    updateContact.CopyToOutlook(contactItem);
                                    SyncUtil.SetOutlookNativeItemRecordModifyDateTime(contactItem, DateTime.Now);
                                    contactItem.Save();
                                    Trace.WriteLine("need to update local name:" + updateContact.displayName);
                                }
                               
                            }
                            
                            // A linked contact found in the snapshot is removed from the pending
                            // set because it already exists locally; one missing from the snapshot
                            // is deleted locally after the loop.
                            if (_needToAddOutlook.Keys.Contains(rid))
                            {
                                _needToAddOutlook.TryRemove(rid, out updateContact);
                                Trace.WriteLine("remove from waiting name:" + updateContact.displayName);
                            }
                            else
                            {
                                Trace.WriteLine("remove from local name:" + contactItem.FullName);
                                needToRemove.Add(contactItem);
                            }

                        }
                    }
                    else if (item is DistListItem)
                    {
                        DistListItem disListItem = item as DistListItem;
                        disListItems.Add(disListItem);
                    }
                    else
                    {
                        Trace.WriteLine("item is not contact and distlist");
                        // An item that is neither a contact nor a distribution list is deleted,
                        // and the whole pass restarts from zero.
                        item.Delete();
                        ResetFullSync();
                        return;
                    }
                    index++;
                }
            }
            catch (Exception exception)
            {
               Trace.WriteLine(exception,"SyncContactUnit ScanContact Exception");
            }

            // Moving distribution lists shifts later items, so the pass restarts from zero instead
            // of keeping index.
            if (disListItems.Count != 0)
            {
                foreach (DistListItem disListItem in disListItems)
                {
                    RefreshDLContactFolder();
                    Globals.ThisAddIn.GlobalData.ShowNotify(
                        Globals.ThisAddIn.GetResourceString("Message_Not_Support_DistList") + disListItem.DLName);
                    disListItem.Move(_dlFolder);
                }
                ResetFullSync();
            }
            else
            {
                // True only on the page that reached the end of the folder. With 450 items and
                // pages of 200, passes end at 200, 400 and then 450, which completes the scan.
                if (index == _contactFolder.Items.Count)
                {
                    Trace.WriteLine("scan completed");
                    _scanCompleted = true;
                    index = 0;
                    int addToOutlookCount = 0;
                    // Whatever is still pending after a full pass exists on the server but not
                    // locally. Contacts the user is deleting are skipped, and contacts matching a
                    // failed upload's client id are deleted on the server.
                    foreach (Contact contact in _needToAddOutlook.Values)
                    {
                        if (_removingContactRid.ContainsKey(contact.itemId))
                        {
                            Trace.WriteLine("contact deleted by user name:"+contact.displayName);
                        }
                        else
                        {
                            String clientId = "";
                            if (!string.IsNullOrEmpty(contact.outerId) && _addServerFailedClientIds.TryRemove(contact.outerId, out clientId))
                            {
                                Globals.ThisAddIn.SDKAdapter.DeleteContact(Globals.ThisAddIn.GlobalData.UserName, contact, deleteAnswer =>
                                {
                                    Trace.WriteLine(String.Format("delete contact with failed clientId. clientId={0}", clientId));
                                });
                            }
                            else
                            {
                                try
                                {
                                    ContactItem itemToAdd = _contactFolder.Items.Add(OlItemType.olContactItem);
                                    contact.CopyToOutlook(itemToAdd);
                                    SyncUtil.SetOutlookNativeItemServerRid(itemToAdd, contact.itemId);
                                    SyncUtil.SetOutlookNativeItemAction(itemToAdd, OutlookNativeItemAction.Action_None);
                                    SyncUtil.SetOutlookNativeItemRecordModifyDateTime(itemToAdd, DateTime.Now);
                                    itemToAdd.Save();
                                    Trace.WriteLine("add to local name:" + itemToAdd.FullName);
                                }
                                catch (Exception exception)
                                {
                                    Trace.WriteLine(exception,"SyncContactUnit ScanContact Add Contact Exception. itemid="+contact.itemId);
                                }
                                
                                Trace.WriteLine(string.Format("add contact to outlook count: {0}", addToOutlookCount));
                                // At most _syncMaxCount contacts are created per completed pass;
                                // the set is cleared right after, so any beyond the cap come back
                                // only with a later reset.
                                if (++addToOutlookCount >= _syncMaxCount)
                                {
                                    Trace.WriteLine("add contact to outlook reach max count");
                                    break;
                                }
                            }
                        }
                    }
                    _needToAddOutlook.Clear();
                }
                // Index is zero after a completed pass, so the next scan starts over.
                _syncAlreadyCount = index;
                if (needToRemove.Count != 0)
                {
                    Trace.WriteLine("begin to remove contact" );
                    // Deleting items moves later ones down, so the next start is pulled back by
                    // the number deleted. With a start of 200 and 5 deletions, the next page
                    // begins at 195, but never below zero.
                    _syncAlreadyCount = Math.Max(_syncAlreadyCount - needToRemove.Count, 0);
                    foreach (ContactItem contactItem in needToRemove)
                    {
                       Trace.WriteLine("remove from local name:" + contactItem.FullName + " email:" + contactItem.Email1Address);
                       contactItem.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Handles an edited item coming from outside this unit. A contact in this unit's folder
        /// without a server id restarts the scan so it is uploaded, and a linked contact is sent as
        /// an update; both return true. Items elsewhere return false.
        /// </summary>
        public override bool MarkItemNeedUpdate(object item)
        {
            ContactItem contactItem = item as ContactItem;
            if (contactItem.Parent == null)
            {
                return false;
            }

            if (contactItem.Parent is MAPIFolder)
            {
                MAPIFolder parentFolder = contactItem.Parent as MAPIFolder;
                RefreshContactFolder();
                if (OutlookUtil.CompareFolders(parentFolder, _contactFolder) == 0)
                {
                    var rid = SyncUtil.GetOutlookNativeItemServerRid(contactItem);
                    if (string.IsNullOrEmpty(rid))
                    {
                        Trace.WriteLine("add contact by user name:" + contactItem.FullName + " email:" + contactItem.Email1Address);
                        ResetFullSync();
                        return true;
                    }
                            
                    Trace.WriteLine("update contact by user name:" + contactItem.FullName + " email:" + contactItem.Email1Address);
                    UpdateContactToServer(contactItem);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces a stored rid with the server itemId when it equals the contact's rid text. The
        /// item is not saved here; SyncBeforeSelf saves it right after.
        /// </summary>
        private void resetContactKey(ContactItem contactItem, Contact contact)
        {
            try
            {
                if (contactItem != null && contact != null)
                {
                    if (SyncUtil.GetOutlookNativeItemServerRid(contactItem).Equals(contact.rid.ToString()))
                    {
                        SyncUtil.SetOutlookNativeItemServerRid(contactItem, contact.itemId);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception,"resetContactKey Exception");
            }
        }

        /// <summary>
        /// Gives the item a new GUID client id only when it has none, so repeated upload attempts
        /// keep the same id. The item is not saved here.
        /// </summary>
        private void fillClientIdToContactItem(ContactItem contactItem)
        {
            try
            {
                if (contactItem != null )
                {
                    if (string.IsNullOrEmpty(SyncUtil.GetOutlookNativeItemClientId(contactItem)))
                    {
                        SyncUtil.SetOutlookNativeItemClientId(contactItem, Guid.NewGuid().ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception,"fillClientIdToContactItem");
            }
        }
    }
}
