/*
 * Coordinates an Outlook add-in's background work around login state. A hidden control, created on
 * the thread that builds the model, is used to run work back on that thread. A checker thread
 * looks for updates every thirty minutes, and a synchronizer thread starts when login changes to
 * true. The synchronizer prepares the contact and calendar units on that thread and subscribes to
 * full-sync and session-expired pushes. It then loops on a one-minute heartbeat that refreshes
 * folders and syncs contacts and calendar in turn. Each thread ends when its AutoResetEvent is
 * set, and Uninitialize stops both before disposing the control and the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using System.Diagnostics;
using System.Threading;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
using Application = System.Windows.Forms.Application;

namespace QuataVik
{
    /// <summary>
    /// Holds the account name, the two sync units and an email-to-display-name map; work on the
    /// units and the map is mostly sent through _mainthreadControl so it runs on the thread that
    /// built the model.
    /// </summary>
    public class DataModel
    {
        /// <summary>
        /// Volatile because the synchronizer thread reads it on every heartbeat while other threads
        /// write it through Logined.
        /// </summary>
        private volatile bool _logined;

        // 登陆事件
        public event EventHandler LoginStatusChanged;
        
        /// <summary>
        /// Hidden control whose handle belongs to the constructing thread; Invoke and BeginInvoke
        /// on it run delegates on that thread, where the sync units and Outlook objects are used.
        /// </summary>
        private Control _mainthreadControl;

        // 通知UI的控件
        private NotifyIcon _notifyIcon;

        // 同步线程
        private Thread _synchronizer;

        // 检查线程
        private Thread _checker;

        // 服务器联系人同步
        private SyncBaseUnit _contactSync;

        // 日程同步
        private SyncBaseUnit _calendarSync;

        // 控制线程的开闭
        private AutoResetEvent _autoEventSync = new AutoResetEvent(false);
        /// <summary>
        /// Both events start unsignalled; setting one makes the matching thread's WaitOne return
        /// true and end its loop, and each Open method resets its event before starting a new
        /// thread.
        /// </summary>
        private AutoResetEvent _autoEventChecker = new AutoResetEvent(false);

        /// <summary>
        /// Account passed to every SDK call here and compared against the account named in push
        /// notifications.
        /// </summary>
        public string UserName { set; get; }

        public string Password { set; get; }

        // 全局控制同步开闭
        public bool SyncSwitch { set; get; }

        // 服务器推送邮件地址与昵称的相关信息
        private Dictionary<string, string> _emailToDisplayName = new Dictionary<string, string>();

        // 服务器推送完整同步的通知
        private int _fullSyncSubId = -1;

        // 服务器推送会话过期的通知
        private int _userSessionExpiredSubId = -1;

        // 是否开启日程自动分类同步
        private volatile bool _openCalendarSync = true;

        /// <summary>
        /// Set when an update prompt is shown and never cleared, so the checker's periodic callback
        /// skips HandleUpdateAnswer from then on; forced updates do not set it.
        /// </summary>
        private bool _showUpdater;

        /// <summary>
        /// Its completion callback is wired in the constructor so a finished update shows a tray
        /// balloon.
        /// </summary>
        private Updater updater = new Updater();

        public DataModel()
        {
            _mainthreadControl = new Control();
            // CreateControl makes the handle exist now, on this thread; Invoke, BeginInvoke and
            // InvokeRequired all depend on a created handle.
            _mainthreadControl.CreateControl();
            _mainthreadControl.Hide();

            // Both units receive the same control so they can marshal to the same thread.
            _contactSync = new SyncContactUnit(_mainthreadControl);
            _calendarSync = new SyncCalendarUnit(_mainthreadControl);

            SyncSwitch = true;

            updater.updateCompletedHandler += UpdateCompletedHandler;
        }

        /// <summary>
        /// Only a false-to-true change starts the synchronizer, so setting true again does not
        /// restart it. Every false assignment shows the logout balloon, even when already logged
        /// out. LoginStatusChanged is raised on each set, on the caller's thread.
        /// </summary>
        public bool Logined
        {
            set
            {
                bool wasLogined = _logined;
                _logined = value;

                if (_logined && !wasLogined)
                {
                    OpenSynchronizer();
                }
                if (!_logined)
                {
                    ShowNotify(Globals.ThisAddIn.GetResourceString("Message_Logout"));
                }
                if (LoginStatusChanged != null)
                {
                    LoginStatusChanged(this, EventArgs.Empty);
                }
            }
            get
            {
                return _logined;
            }
        }

        /// <summary>
        /// A saved account is accepted only if it is among Outlook's current addresses; if it is
        /// not, login stays off and no notice is shown. An empty account clears the credentials and
        /// shows the logout balloon. The checker thread is started in every case.
        /// </summary>
        public void Initialize(string loginedAccount)
        {
            // 登陆有账户
            if (!string.IsNullOrEmpty(loginedAccount))
            {
                // 验证账户
                List<string> accountList = OutlookUtil.GetOutlookCurrentEmails();
                if (accountList.Contains(loginedAccount))
                {
                    UserName = loginedAccount;

                    Logined = true;
                }
            }
            // 未登陆账户
            else
            {
                UserName = "";
                Password = "";

                ShowNotify(Globals.ThisAddIn.GetResourceString("Message_Logout"));
            }

            OpenChecker();
        }

        /// <summary>
        /// Both threads are stopped before the control is disposed, since both loops post work
        /// through it.
        /// </summary>
        public void Uninitialize()
        {
            CloseChecker();
            CloseSynchronizer();
            _mainthreadControl.Dispose();

            // 关闭窗口
            if (_notifyIcon != null)
            {
                _notifyIcon.Dispose();
            }
        }

        /// <summary>
        /// Set wakes the checker's WaitOne so its loop ends, and Join waits for the thread to
        /// finish. The event stays signalled until OpenChecker resets it.
        /// </summary>
        private void CloseChecker()
        {
            // 关闭检查线程, 不可在主线程中调用
            _autoEventChecker.Set();
            if (_checker != null && _checker.IsAlive)
            {
                _checker.Join();
            }
        }

        /// <summary>
        /// Restarts the checker: any running one is stopped first and the event reset so the new
        /// loop can wait. If Outlook already has an Exchange account, calendar sync is switched
        /// off. The notice shows only the first time, because nothing in the class sets
        /// _openCalendarSync back to true.
        /// </summary>
        private void OpenChecker()
        {
            CloseChecker();
            _autoEventChecker.Reset();

            if (OutlookUtil.HasExchangeEmail(null))
            {
                if (_openCalendarSync)
                {
                    MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_AS_Exist"),
                        Globals.ThisAddIn.GetResourceString("Message_Note"));
                }

                _openCalendarSync = false;
            }

            var weakThis = new WeakReference(this);
            _checker = new Thread(delegate()
            {
                // Returns at once if the model can no longer be reached through the weak
                // reference.
                DataModel strongThis = weakThis.Target as DataModel;
                if (strongThis == null)
                {
                    return;
                }

                // 每半小时检查一次
                var timeout = new TimeSpan(0, 0, 30, 0);
                // WaitOne returns false after each 30-minute timeout, which runs one pass, and
                // true once CloseChecker sets the event. The first check therefore comes thirty
                // minutes after start, not immediately.
                while (!_autoEventChecker.WaitOne(timeout))
                {
                    // Automatic checks pass false, so an up-to-date answer shows no message;
                    // HandleUpdateAnswer runs its own work on the UI thread.
                    Globals.ThisAddIn.SDKAdapter.CheckUpdate(UserName, answer =>
                    {
                        var strongThisL2 = weakThis.Target;
                        if (strongThisL2 == null)
                        {
                            return;
                        }

                        if (_showUpdater)
                        {
                            return;
                        }

                        HandleUpdateAnswer(answer.updateStatus, answer.appVersion, answer.updateInfo, false);
                    });

                    // 更新exchange的报警状态
                    _mainthreadControl.Invoke(new Action(() =>
                    {
                        if (OutlookUtil.HasExchangeEmail(null))
                        {
                            if (_openCalendarSync)
                            {
                                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_AS_Exist"),
                                                       Globals.ThisAddIn.GetResourceString("Message_Note"));
                            }

                            _openCalendarSync = false;
                        }
                    }));
                }
            });
            _checker.Start();
        }

        /// <summary>
        /// Same pattern as CloseChecker: Set ends the heartbeat wait, Join waits for the thread,
        /// and the event stays set until OpenSynchronizer resets it.
        /// </summary>
        private void CloseSynchronizer()
        {
            // 关闭同步线程, 不可在主线程中调用
            _autoEventSync.Set();
            if (_synchronizer != null && _synchronizer.IsAlive)
            {
                _synchronizer.Join();
            }
        }

        /// <summary>
        /// Started by Logined on a false-to-true change. After a two-second delay, preparation and
        /// push subscriptions run on the UI thread. Then a heartbeat loop runs until _autoEventSync
        /// is set.
        /// </summary>
        private void OpenSynchronizer()
        {
            CloseSynchronizer();
            _autoEventSync.Reset();

            var weakThis = new WeakReference(this);
            _synchronizer = new Thread(delegate()
            {
                var strongThis = weakThis.Target as DataModel;
                if (strongThis == null)
                {
                    return;
                }

                // 等待主线程初始化完毕
                Thread.Sleep(2000);

                // 使用主线程初始化，包括表格的初始化
                _mainthreadControl.Invoke(new Action(() =>
                    {
                        var strongThisL2 = weakThis.Target as DataModel;
                        if (strongThisL2 == null)
                        {
                            return;
                        }

                        // Invoke is synchronous, so both units are prepared and both subscriptions
                        // are registered before the first heartbeat below.
                        _contactSync.SyncPrepare();
                        _calendarSync.SyncPrepare();

                        SubscribeFullSync();
                        SubscribeUserSessionExpired();
                    }));

                
                // 当前的请求周期
                int currentTime = 0;
                // Chooses which unit the next successful round syncs: false for contacts, true for
                // calendar. It starts with contacts and flips after each round that takes a turn.
                bool subscribeSwitch = false;
                do
                {
                    // A continue inside a do-while jumps to the WaitOne condition, so a logged-out
                    // pass still waits the last computed interval before it checks again.
                    if (!_logined)
                    {
                        continue;
                    }

                    // While sync is switched off, no refresh is sent and the interval is fixed at
                    // 60 seconds, so the loop looks again once a minute until sync is switched
                    // back on.
                    if (!SyncSwitch)
                    {
                        Trace.WriteLine("sync is closed");
                        // 关闭同步之后重新打开，此时心跳暂时为60秒起
                        currentTime = 60;
                    }
                    else
                    {
                    // 距离上次推送的时间
                    var delta = SyncBaseUnit.SecondsFromLastReceivedTime();
                    // delta counts seconds since the last push or refresh response, and a refresh
                    // is requested only after a full minute without either. For example, delta 70
                    // sends a refresh and waits 60 seconds, while delta 45 skips it and waits 60 -
                    // 45 = 15 seconds. The next pass then lands a minute after the last activity.
                    if (delta >= 60)
                    {
                        // 刷新所有文件夹
                        Globals.ThisAddIn.SDKAdapter.RefreshAllFolder(UserName, answer =>
                        {
                            var strongThisL2 = weakThis.Target as DataModel;
                            if (strongThisL2 == null)
                            {
                                return;
                            }

                            // Any response, success or error, resets the timer so the next
                            // heartbeat measures from now.
                            SyncBaseUnit.UpdateLastReceivedTime(DateTime.Now);

                            // 成功
                            if (answer.error == null)
                            {
                                // 仅当前一次同步完成之后才进行同步
                                if (!_calendarSync.GetSyncMark() && !_contactSync.GetSyncMark())
                                {
                                    // Sync is also put off while OutlookUtil.isOutlookActive
                                    // reports true, again without flipping the switch.
                                    if (!OutlookUtil.isOutlookActive())
                                    {
                                        if (subscribeSwitch)
                                        {
                                            // If the Exchange check turned calendar sync off, the
                                            // calendar turn only logs, but the switch still flips
                                            // so contacts come next.
                                            if (_openCalendarSync)
                                            {
                                                // 同步服务器日程
                                                _calendarSync.HandleFolderRefresh(answer);
                                                _calendarSync.Sync();

                                                Trace.WriteLine(string.Format("sync calendar end {0}",
                                                                              DateTime.Now.ToLongTimeString()));
                                            }
                                            else
                                            {
                                                Trace.WriteLine("sync calendar is closed");
                                            }
                                        }
                                        else
                                        {
                                            // 同步服务器联系人
                                            _contactSync.HandleFolderRefresh(answer);
                                            _contactSync.Sync();

                                            Trace.WriteLine(string.Format("sync contact end {0}",
                                                                          DateTime.Now.ToLongTimeString()));
                                        }

                                        // Flipped only after a turn is taken, so contact and
                                        // calendar rounds alternate; with calendar on, each unit
                                        // syncs every other successful refresh.
                                        subscribeSwitch = !subscribeSwitch;
                                    }
                                    else
                                    {
                                        Trace.WriteLine("RefreshAllFolder response outlook is active");
                                    }
                                }
                                else
                                {
                                    Trace.WriteLine(string.Format("sync is not finish. calendarSync={0} contactSync={1}",
                                                                  _calendarSync.GetSyncMark(),
                                                                  _contactSync.GetSyncMark()));
                                }
                            }
                            // 失败
                            else
                            {
                                HandleServerError(answer.error);
                            }
                        });

                        // 60秒的心请求周期
                        currentTime = 60;
                    }
                    // 一个同步周期内，服务器已经推送过消息了，那么重新设置心跳为剩余的时间
                    else
                    {
                        // With delta under 60, the wait is cut to what remains of the minute.
                        currentTime = 60 - delta;
                    }
                    }

                    Trace.WriteLine(string.Format("sync waiting need to sleep{0}, total{1}, switch{2}",
                        currentTime, 60, SyncSwitch));

                } while (!_autoEventSync.WaitOne(1000 * currentTime)); 
            });
            _synchronizer.Start();
        }

        /// <summary>
        /// Runs on the UI thread and blocks the caller until both units have cleared their sync
        /// data.
        /// </summary>
        public void ClearFoldersInPlugin()
        {
            var weakThis = new WeakReference(this);

            _mainthreadControl.Invoke(new Action(() =>
            {
                var strongThis = weakThis.Target as DataModel;
                if (strongThis == null)
                {
                    return;
                }

                _contactSync.ClearSyncData();
                _calendarSync.ClearSyncData();
            }));
        }

        /// <summary>
        /// Removes the previous subscription by its stored id before subscribing, so a restarted
        /// synchronizer does not register a second handler; the SDK writes the new id back through
        /// ref. A push counts only if its account matches UserName by StringCompare. A matching
        /// push resets the last-received time, which puts off the next heartbeat refresh, and shows
        /// a full-sync balloon.
        /// </summary>
        private void SubscribeFullSync()
        {
            var weakThis = new WeakReference(this);
            var strongThis = this;
            Globals.ThisAddIn.SDKAdapter.UnsubscribeFullSyncNotify(_fullSyncSubId);
            Globals.ThisAddIn.SDKAdapter.SubscribeFullSyncNotify(UserName, answer =>
            {
                var strongThisL2 = weakThis.Target as DataModel;
                if (strongThisL2 == null)
                {
                    return;
                }

                // BeginInvoke posts the work without blocking the SDK's callback thread.
                _mainthreadControl.BeginInvoke(new Action(() =>
                {
                    var strongThisL3 = weakThis.Target as DataModel;
                    if (strongThisL3 == null)
                    {
                        return;
                    }

                    if (!StringUtil.StringCompare(answer.syncAccount, strongThis.UserName).Equals(0))
                    {
                        return;
                    }

                    SyncBaseUnit.UpdateLastReceivedTime(DateTime.Now);
                    strongThis.ShowNotify(Globals.ThisAddIn.GetResourceString("Message_FullSyncHappened"));
                }));
            }, ref _fullSyncSubId);
        }

         /// <summary>
         /// Same unsubscribe-then-subscribe pattern as SubscribeFullSync. A matching logout push
         /// sets Logined to false, which shows the logout balloon and raises LoginStatusChanged. It
         /// then shows the session-expired balloon, which replaces the logout one because
         /// ShowNotify rebuilds its icon. The synchronizer keeps running but does no work while
         /// _logined is false.
         /// </summary>
         private void SubscribeUserSessionExpired()
         {
             var weakThis = new WeakReference(this);
             var strongThis = this;
             Globals.ThisAddIn.SDKAdapter.UnsubscribeUserSessionExpiredNotify(_userSessionExpiredSubId);
             Globals.ThisAddIn.SDKAdapter.SubscribeUserSessionExpiredNotify(UserName, answer =>
             {
                 var strongThisL2 = weakThis.Target as DataModel;
                 if (strongThisL2 == null)
                 {
                     return;
                 }

                 _mainthreadControl.BeginInvoke(new Action(() =>
                 {
                     var strongThisL3 = weakThis.Target as DataModel;
                     if (strongThisL3 == null)
                     {
                         return;
                     }

                     if (!StringUtil.StringCompare(answer.logoutAccount, strongThis.UserName).Equals(0))
                     {
                         return;
                     }

                     strongThis.Logined = false;
                     strongThis.ShowNotify(Globals.ThisAddIn.GetResourceString("Message_SessionExpired"));
                 }));
             }, ref _userSessionExpiredSubId);
         }

        // 监听文件夹创建的事件
        private void FolderAddEvent(MAPIFolder folder)
        {
            Trace.WriteLine(string.Format("监控到文件夹创建 {0}", folder.Name));

            // 删除文件夹
            folder.Delete();
        }

        /// <summary>
        /// 标记Outlook中的值,需要被更新到服务器
        /// </summary>
        /// <param name="appointmentItem"></param>
        /// <returns></returns>
        public bool MarkCalendarToUpdate(AppointmentItem appointmentItem)
        {
            // 取消了Inspector功能之后
            // 该函数还存在的原因是
            // 在用户双击appointment item之后会触发值修改屏幕更新
            // 但是人可能不打算修改该item
            // 因此需要加一个记录功能，当item改变之后，只有调用MarkCalendarIsUpdated之后，才是真的改变了
            // 否则如果是用户自身的误操作，也应该拦截掉
            return _calendarSync != null && _calendarSync.MarkItemNeedUpdate(appointmentItem);
        }

        /// <summary>
        /// Confirms a change recorded by MarkCalendarToUpdate; returns false when there is no
        /// calendar unit, otherwise whatever the unit reports.
        /// </summary>
        public bool MarkCalendarIsUpdated(AppointmentItem appointmentItem)
        {
            return _calendarSync != null && _calendarSync.MarkItemUpdated(appointmentItem);
        }

        /// <summary>
        /// Contacts have only the marking step here; returns false when there is no contact unit.
        /// </summary>
        public bool MarkContactToUpdate(ContactItem contactItem)
        {
            return _contactSync != null && _contactSync.MarkItemNeedUpdate(contactItem);
        }

        /// <summary>
        /// Test environments return at once. Otherwise directories of other versions are cleared on
        /// the calling thread, and the answer is then handled synchronously on the UI thread.
        /// UPDATE and SUGGESTUPDATE ask the user first, with the dialog owned by formOwner when one
        /// is given. FORCEUPDATE starts the updater without asking. The status returned by the
        /// updater is shown as a tray balloon.
        /// </summary>
        public void HandleUpdateAnswer(AppUpdateStatus updateStatus, string appVersion, string updateInfo, bool showMessageWhenNoUpdate, Form formOwner = null)
        {
            // 如果是测试版，不需要升级，那么直接退出
            if (Globals.ThisAddIn.EnvTest)
            {
                return;
            }

            // 升级之后清除其他版本的缓存
            ThisAddIn.ClearOtherVersionDirectory();

            var weakThis = new WeakReference(this);
            _mainthreadControl.Invoke(new Action(() =>
            {
                var strongThisL2 = weakThis.Target as DataModel;
                if (strongThisL2 == null)
                {
                    return;
                }

                // Status values not listed below do nothing.
                switch (updateStatus)
                {
                    // 无需升级
                    case AppUpdateStatus.NOUPDATE:
                        {
                            // Only manual checks pass true, so periodic checks stay silent when no
                            // update exists.
                            if (showMessageWhenNoUpdate)
                            {
                                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_IsAlreadyThelatestVersion"),
                                    Globals.ThisAddIn.GetResourceString("Message_Note"));
                            }
                        }
                        break;

                        // 需要升级
                    case AppUpdateStatus.UPDATE:
                        // 建议升级
                    case AppUpdateStatus.SUGGESTUPDATE:
                        // 强制升级
                    case AppUpdateStatus.FORCEUPDATE:
                        {
                            // 强制升级不询问用户
                            if (updateStatus != AppUpdateStatus.FORCEUPDATE)
                            {
                            string messageText = string.Format("{0} \r\n\r\n------------\r\n{1}",
                                PluginUtil.GetUpdateInfo(updateInfo),
                                Globals.ThisAddIn.GetResourceString("Message_QuestionForDownloadTheLatestVersion"));

                            // Set before the dialog, whatever the user answers, so the periodic
                            // checker does not prompt again.
                            _showUpdater = true;

                            if (formOwner != null)
                            {
                                if (DialogResult.Yes != MessageBox.Show(new WindowWrapper(formOwner.Handle), messageText,
                                                                        Globals.ThisAddIn.GetResourceString("Message_Note"),
                                                                        MessageBoxButtons.YesNo))
                                {
                                    // break leaves the switch, so a declined prompt never reaches
                                    // the updater.
                                    break;
                                }
                            }
                            else
                            {
                                if (DialogResult.Yes != MessageBox.Show(messageText,
                                                                        Globals.ThisAddIn.GetResourceString("Message_Note"),
                                                                        MessageBoxButtons.YesNo))
                                {
                                    break;
                                }
                            }
                            }

                            // A status outside the four known ones shows the literal text None.
                            string notifyStr = "None";
                            switch (updater.StartUpdate())
                            {
                                case UpdateStatus.UpdateStatus_Start:
                                    notifyStr = Globals.ThisAddIn.GetResourceString("Message_UpdateStart");
                                    break;
                                case UpdateStatus.UpdateStatus_Running:
                                    notifyStr = Globals.ThisAddIn.GetResourceString("Message_UpdateRunning");
                                    break;
                                case UpdateStatus.UpdateStatus_Completed:
                                    notifyStr = Globals.ThisAddIn.GetResourceString("Message_UpdateComplete");
                                    break;
                                case UpdateStatus.UpdateStatus_Error:
                                    notifyStr = Globals.ThisAddIn.GetResourceString("Message_UpdateError");
                                    break;
                                default:
                                    notifyStr = "None";
                                    break;
                            }
                            ShowNotify(notifyStr);
                        }
                        break;
                }
            }));
        }

        // 此函数会隐式调用window的消息循环引用
        public void ShowNotify(string message)
        {
            // Posted without waiting, to the UI thread. Each call disposes the previous tray icon
            // and creates a new one, so only the latest message stays and an earlier balloon
            // disappears. The balloon is requested for 5000 ms.
            if (_mainthreadControl != null)
            {
                _mainthreadControl.BeginInvoke(new Action(() =>
                {
                    if (_notifyIcon != null)
                    {
                        _notifyIcon.Dispose();
                    }

                    _notifyIcon = new NotifyIcon();
                    _notifyIcon.Visible = true;
                    _notifyIcon.Icon = System.Drawing.SystemIcons.Information;
                    _notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
                    _notifyIcon.BalloonTipTitle = "QuataVik";
                    _notifyIcon.BalloonTipText = message;
                    _notifyIcon.ShowBalloonTip(5000);
                }));
            }
        }

        public void HandleServerError(ErrorAnswer error)
        {
        }

        /// <summary>
        /// 设置邮箱相对应的显示名称[服务器用电子邮箱换取结构化的昵称时调用]
        /// </summary>
        public void SetEmailAndDisplayName(List<DisplayNameUnit> displayNames)
        {
            // 如果该方法在主线程调用，则直接响应
            if (!_mainthreadControl.InvokeRequired)
            {
                // Entries are stored in list order, so a later pair for the same email overwrites
                // an earlier one.
                foreach (DisplayNameUnit displayNameUnit in displayNames)
                {
                    UpdateEmailAndDisplayName(displayNameUnit.email, displayNameUnit.displayName);
                }
                return;
            }

            // 否则基于主线程调用
            _mainthreadControl.Invoke(new Action(() =>
                {
                    // Invoke blocks the caller until every entry is stored, so lookups made right
                    // after this call see them.
                    foreach (DisplayNameUnit displayNameUnit in displayNames)
                    {
                        UpdateEmailAndDisplayName(displayNameUnit.email, displayNameUnit.displayName);
                    }
                }));
        }

        /// <summary>
        /// A pair whose display name equals its email, by StringCompare returning 0, is not stored,
        /// so that address stays a miss in GetDisplayNameFromEmail.
        /// </summary>
        private void UpdateEmailAndDisplayName(string email, string displayName)
        {
            if (StringUtil.StringCompare(email, displayName) != 0)
            {
                _emailToDisplayName[email] = displayName;
            }
        }

        public string GetDisplayNameFromEmail(string email)
        {
            string value = "";
            // TryGetValue overwrites value with null on a miss, so an unknown email returns null
            // rather than the empty starting string.
            _emailToDisplayName.TryGetValue(email, out value);

            return value;
        }

        /// <summary>
        /// 获取代收代发列表
        /// </summary>
        public bool GetAlterMailList(GetAlterMailListDelegate delegater)
        {
            // Returns whatever the SDK call returns; the caller's delegate later runs on the UI
            // thread and is skipped if the model can no longer be reached.
            var weakThis = new WeakReference(this);
            return Globals.ThisAddIn.SDKAdapter.GetAlterMailList(UserName,
                answer =>
                {
                    var strongThis = weakThis.Target as DataModel;
                    if (strongThis == null)
                    {
                        return;
                    }

                    // 该回调函数不在主线程，因为程序启动的时候GetAlterMailList会同步调用
                    _mainthreadControl.Invoke(new Action(() =>
                    {
                        var strongThisL2 = weakThis.Target as DataModel;
                        if (strongThisL2 == null)
                        {
                            return;
                        }

                        delegater.Invoke(answer);
                    }));
                });
        }

        /// <summary>
        /// Called through updater's updateCompletedHandler; ShowNotify posts to the UI thread, so
        /// this may run on any thread.
        /// </summary>
        public void UpdateCompletedHandler()
        {
            ShowNotify(Globals.ThisAddIn.GetResourceString("Message_UpdateComplete"));
        }
    }
}
