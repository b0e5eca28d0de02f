/*
 * Base for sync workers. It keeps a queue of folder entries handled round-robin, one per Sync
 * call, plus virtual hooks for subclasses. It also holds a last-received time shared by all
 * instances and a per-instance 2-second check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace QuataVik
{
    public class SyncBaseUnit
    {
        public SyncBaseUnit(Control control)
        {
            _mainthreadControl = control;
        }

        public virtual void ClearSyncData()
        {
        }

        // 同步前的约束
        public virtual void SyncPrepare()
        {
        }

        public virtual void HandleFolderRefresh(FolderRefreshAllAnswer answer)
        {
        }

        public void Sync()
        {
            // Runs only while the mark is false; MarkSync(true) blocks the pass. If SyncBefore
            // returns false, both DoSync and SyncAfter are skipped.
            if (GetSyncMark() == false && SyncBefore())
            {
                DoSync();
                SyncAfter();
            }
        }

        public virtual bool SyncBefore()
        {
            // 获取当前要处理的同步数据
            _syncDataFromOutlookCurrent = null;
            // Entries whose Outlook folder is reported removed are dropped for good. The first
            // remaining entry becomes current, or null if the queue empties. The base version
            // always returns true.
            while (_syncDataFromOutlook.Count != 0)
            {
                _syncDataFromOutlookCurrent = _syncDataFromOutlook.Dequeue();
                if (OutlookUtil.FolderItemIsRemoved(ref _syncDataFromOutlookCurrent._FolderFromOutlook))
                {
                    _syncDataFromOutlookCurrent = null;
                    continue;
                }

                break;
            }

            return true;
        }

        public virtual void DoSync()
        {
        }

        public virtual void SyncAfter()
        {
            // 还需要继续处理
            if (_syncDataFromOutlookCurrent != null)
            {
                // Re-queuing at the back rotates the folders: with queue [A,B] and A current, the
                // queue becomes [B,A]. A subclass that sets the current entry to null stops that
                // folder's syncing.
                _syncDataFromOutlook.Enqueue(_syncDataFromOutlookCurrent);
            }
        }

        public void MarkSync(bool runSync)
        {
            _runSync = runSync;
        }

        public bool GetSyncMark()
        {
            return _runSync;
        }

        public virtual bool MarkItemNeedUpdate(object item) { return true; }
        public virtual bool MarkItemUpdated(object item) { return true; }

        public static void UpdateLastReceivedTime(DateTime time)
        {
            // The time is static and locked because every instance and thread shares it.
            lock(RECEIVEDTIMELOCK)
            {
                RECEIVEDTIME = time;
            }
        }

        public static int SecondsFromLastReceivedTime()
        {
            int result = 0;
            lock(RECEIVEDTIMELOCK)
            {
            	TimeSpan ts = DateTime.Now - RECEIVEDTIME;
            	// Convert.ToInt32 rounds to the nearest value with ties to even, so 2.5 s gives 2.
            	// The result is negative if the stored time lies in the future.
            	result = Convert.ToInt32(ts.TotalSeconds);
            }
            return result;
        }

        public void ResetDtChecker()
        {
            dtChecker = DateTime.Now;
        }

        public bool OutOfDepartmentTime()
        {
            var now = DateTime.Now;
            // Returns true at most once per 2000 ms. With the check at 0, a call at 1500 ms gives
            // false; a call at 2100 ms gives true and restarts the window.
            if((now - dtChecker).TotalMilliseconds >  CheckWindowsDepartmentTime)
            {
                ResetDtChecker();
                return true;
            }
            return false;
        }

        protected Control _mainthreadControl;
        protected bool _runSync;
        protected Queue<HolderData> _syncDataFromOutlook = new Queue<HolderData>();
        protected HolderData _syncDataFromOutlookCurrent;
        protected DateTime dtChecker = DateTime.Now;
        protected static DateTime RECEIVEDTIME = DateTime.Now;
        protected static object RECEIVEDTIMELOCK = new object();

        protected static readonly int IterationMaxCount = 500;
        protected static readonly int CheckWindowsDepartmentTime = 2000;
    }
}
