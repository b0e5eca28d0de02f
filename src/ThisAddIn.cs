/*
 * Startup creates the SDKAdapter for the helper pipe and routes all Trace output through it, then
 * lets only the instance that wins the single-instance lock go further. That instance arms the
 * quit check, starts the pipe client on a background thread with reconnect-on-error, and asks the
 * helper for the signed-in account. The answer comes back on another thread and is posted to the
 * startup thread through a hidden Control before it reaches GlobalData. Shutdown undoes this work
 * only if startup got past the lock. Static helpers build per-version data paths from the assembly
 * version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace QuataVik
{
    public partial class ThisAddIn
    {
        // 与助手进程通信的命名管道
        private const string PipeName = @"\\.\pipe\QuataVik";

        // 单实例锁的名字
        private const string SingleLockName = "QuataVik.SingleLock";

        /// <summary>
        /// Taken in startup and released as the very last step of shutdown.
        /// </summary>
        private SingleLock _singleLock = new SingleLock();
        private PluginQuitCheck _quitCheck = new PluginQuitCheck();
        /// <summary>
        /// The hidden control is created on the thread that runs Startup, so BeginInvoke on it runs
        /// callbacks from other threads back on that thread.
        /// </summary>
        private Control _mainthreadControl;
        /// <summary>
        /// Set only after the lock is won, so a second instance's shutdown skips teardown of
        /// objects it never created.
        /// </summary>
        private bool _started;

        public DataModel GlobalData { get; private set; }

        public SDKAdapter SDKAdapter { get; private set; }

        // 测试环境不升级
        public bool EnvTest
        {
            get { return Properties.Settings.Default.EnvTest; }
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // The adapter exists before the listener, which writes every trace line through it.
            SDKAdapter = new SDKAdapter(PipeName);
            Trace.Listeners.Add(new PluginTraceListener());

            // 只允许一个实例运行
            if (!_singleLock.Lock(SingleLockName))
            {
                // The return leaves GlobalData and _mainthreadControl null and _started false, so
                // this instance must not rely on either.
                Trace.WriteLine("QuataVik is running already, this instance starts nothing");
                return;
            }
            _started = true;

            // A true result is only traced and startup goes on; SetupFile then arms the check
            // again for this run, and UninstallFile undoes it in shutdown.
            if (PluginQuitCheck.CheckTheFile(GetClickOnceDirectory()))
            {
                Trace.WriteLine("QuataVik did not quit cleanly last time");
            }
            _quitCheck.SetupFile(GetClickOnceDirectory());

            // 管道断开之后重新连接
            WeakReference weakThis = new WeakReference(this);
            // StartClient runs inside the handler, on whichever thread raised the error, not on a
            // new thread.
            SDKAdapter.Client.ErrorHandler += error =>
            {
                ThisAddIn strongThis = weakThis.Target as ThisAddIn;
                if (strongThis != null)
                {
                    Trace.WriteLine(string.Format("the pipe is broken {0}, connecting again", error));
                    strongThis.SDKAdapter.Client.StartClient();
                }
            };
            // Connecting waits for the helper, so it runs off the UI thread; requests queue till then.
            new Thread(SDKAdapter.Client.StartClient) { IsBackground = true }.Start();

            _mainthreadControl = new Control();
            _mainthreadControl.CreateControl();
            GlobalData = new DataModel();

            SDKAdapter.InitSDK(GetClickOnceDirectory() + "\\log", answer =>
            {
                ThisAddIn strongThis = weakThis.Target as ThisAddIn;
                if (strongThis == null)
                {
                    return;
                }
                Trace.WriteLine(string.Format("InitSDK account={0}", answer.account));
                // The weak reference is checked again inside the posted action, because the add-in
                // can be collected between posting and running.
                strongThis._mainthreadControl.BeginInvoke(new Action(() =>
                {
                    ThisAddIn strongThisL2 = weakThis.Target as ThisAddIn;
                    if (strongThisL2 != null)
                    {
                        // On error GlobalData is still initialized, but with an empty account.
                        strongThisL2.GlobalData.Initialize(answer.error == null ? answer.account : "");
                    }
                }));
            });
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            if (!_started)
            {
                return;
            }
            // The single lock is released last, after the client and quit file are gone.
            GlobalData.Uninitialize();
            SDKAdapter.Client.StopClient();
            SDKAdapter.Client.ExitClient();
            _mainthreadControl.Dispose();
            _quitCheck.UninstallFile();
            _singleLock.Unlock();
        }

        public string GetResourceString(string key)
        {
            // 没有的键原样返回
            return Properties.Resources.ResourceManager.GetString(key) ?? key;
        }

        /// <summary>
        /// 插件的数据目录，每个版本一个
        /// </summary>
        public static string GetClickOnceDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuataVik", GetAddInVersion());
        }

        /// <summary>
        /// 删除其他版本的数据目录
        /// </summary>
        public static void ClearOtherVersionDirectory()
        {
            string current = GetClickOnceDirectory();
            // Subdirectories of %LOCALAPPDATA%\QuataVik that StringCompare does not rate equal to
            // the current path are deleted recursively; a failure is traced and the loop goes on.
            foreach (string directory in Directory.GetDirectories(Path.GetDirectoryName(current)))
            {
                if (StringUtil.StringCompare(directory, current) != 0)
                {
                    try
                    {
                        Directory.Delete(directory, true);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex, "ClearOtherVersionDirectory failed");
                    }
                }
            }
        }

        /// <summary>
        /// 临时数据目录，以分隔符结尾
        /// </summary>
        public static string GetApplicationTempDataDirectory()
        {
            // With a temp path of C:\Temp\ this gives C:\Temp\QuataVik\.
            return Path.Combine(Path.GetTempPath(), "QuataVik") + Path.DirectorySeparatorChar;
        }

        public static string GetAddInVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetAppicationVersion()
        {
            // Needs Globals.ThisAddIn, which Initialize sets.
            return Globals.ThisAddIn.Application.Version;
        }

        #region VSTO 生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so both handlers are attached
            // before Startup fires.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
