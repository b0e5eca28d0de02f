/*
 * Runs an add-in update through the helper, one at a time, with _status guarded by _lock.
 * StartUpdate marks the run Running before sending; the answer callback later sets Completed or
 * Error and raises updateCompletedHandler only on success.
 */
namespace QuataVik
{
    /// <summary>
    /// 通过助手进程升级插件
    /// One update at a time: StartUpdate answers Start when it sends the Update function, Running
    /// while that runs, and Completed once one has completed. After an error it may be started
    /// again.
    /// </summary>
    public class Updater
    {
        public event UpdateCompletedHandler updateCompletedHandler;

        private readonly object _lock = new object();
        private UpdateStatus _status = UpdateStatus.UpdateStatus_None;

        public UpdateStatus StartUpdate()
        {
            lock (_lock)
            {
                // None or Error lets a new run start; Running and Completed are returned
                // unchanged.
                if (_status == UpdateStatus.UpdateStatus_Running || _status == UpdateStatus.UpdateStatus_Completed)
                {
                    return _status;
                }
                _status = UpdateStatus.UpdateStatus_Running;
            }

            var weakThis = new System.WeakReference(this);
            bool sent = Globals.ThisAddIn.SDKAdapter.RunUpdate(Globals.ThisAddIn.GlobalData.UserName, answer =>
            {
                var strongThis = weakThis.Target as Updater;
                if (strongThis == null)
                {
                    return;
                }
                lock (strongThis._lock)
                {
                    strongThis._status = answer.error == null ? UpdateStatus.UpdateStatus_Completed : UpdateStatus.UpdateStatus_Error;
                }
                System.Diagnostics.Trace.WriteLine(string.Format("update finished status={0}", strongThis._status));
                if (answer.error == null && strongThis.updateCompletedHandler != null)
                {
                    strongThis.updateCompletedHandler();
                }
            });

            // An unsent request goes straight to Error, so a later call may retry.
            if (!sent)
            {
                lock (_lock)
                {
                    _status = UpdateStatus.UpdateStatus_Error;
                }
            }
            return sent ? UpdateStatus.UpdateStatus_Start : UpdateStatus.UpdateStatus_Error;
        }
    }
}
