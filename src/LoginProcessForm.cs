/*
 * Shows a progress dialog while a login runs through Globals.ThisAddIn.SDKAdapter, and reports the
 * outcome through DialogResult, GlobalData.Logined and SessionId. The constructor starts the work
 * at once. With a non-empty session ID it first verifies the captcha code and, on success, goes on
 * to the login call; otherwise it logs in directly. Each SDK callback is posted back to the form
 * through BeginInvoke and checks that the form still exists before touching it. A timer only
 * animates the progress bar.
 */
using System;
using System.Windows.Forms;

namespace QuataVik
{
    public partial class LoginProcessForm : Form
    {
        /// <summary>
        /// The caller reads this after the dialog ends. It is emptied on a successful login. It
        /// takes the server's session ID when a login answer reports CAPTCHA_REQUIRED, or when a
        /// failed captcha check returns a next session ID, so a new captcha round can use it.
        /// </summary>
        public string    SessionId { get; set; }
        private Timer    _timerProcess;

        public LoginProcessForm(string userName, string password, string sessionId, string captchaCode )
        {
            InitializeComponent();
            // The designer puts resource keys into label1.Text and the form's Text, and this swaps
            // them for translated strings, so it must run after InitializeComponent.
            this.RefreshLanguage();

            // Requests a tick every millisecond; with Step 1 the bar gains one unit per tick until
            // it reaches Maximum.
            _timerProcess = new Timer { Interval = 1, Enabled = true };
            _timerProcess.Tick += TimerEvent;
            _timerProcess.Start();

            Globals.ThisAddIn.GlobalData.UserName = userName;
            Globals.ThisAddIn.GlobalData.Password = password;

            // 先创建窗口句柄：应答可能在对话框显示之前到达，没有句柄的窗体会丢掉它
            this.CreateHandle();

            this.SessionId = sessionId;
            if (!string.IsNullOrEmpty(sessionId))
            {
                DoVerifyCaptcha(sessionId, captchaCode, userName, password);
            }
            else
            {
                this.DoLogin(userName, password);
            }
        }
        private void RefreshLanguage()
        {
            label1.Text    = Globals.ThisAddIn.GetResourceString(label1.Text);
            this.Text      = Globals.ThisAddIn.GetResourceString(this.Text);
        }

        // 用定时器让滚动条滚动起来
        private void TimerEvent(object sender, EventArgs e)
        {
            // Math.Min keeps the value at Maximum once the bar is full, because ProgressBar.Value
            // throws above Maximum.
            this.progressBarLogin.Value = Math.Min(this.progressBarLogin.Value + this.progressBarLogin.Step, this.progressBarLogin.Maximum);
        }

        private void LoginProcessForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _timerProcess.Stop();
            Close();
        }

        private void DoVerifyCaptcha(string sessionId, string code, string userName, string password)
        {
            // The SDK callback holds only a weak reference, so a pending answer does not keep a
            // closed form alive. The target is read again inside the posted action because the
            // form can be disposed between posting and running.
            WeakReference weakThis = new WeakReference(this);
            Globals.ThisAddIn.SDKAdapter.VerifyCaptcha(sessionId, code, delegate(VerifyCaptchaAnswer answer)
            {
                LoginProcessForm strongThis = weakThis.Target as LoginProcessForm;
                if (OutlookUtil.FormInvokeRequired(strongThis))
                {
                    strongThis.BeginInvoke(new Action(delegate()
                    {
                        LoginProcessForm curThis = weakThis.Target as LoginProcessForm;
                        if (OutlookUtil.FormDisposed(curThis)) return;
                        // A successful check does not close the dialog; the form stays open until
                        // the login answer that DoLogin waits for arrives.
                        if (answer.error == null)
                        {
                            this.DoLogin(userName, password);
                        }
                        else
                        {
                            Globals.ThisAddIn.GlobalData.Logined = false;
                            // The previous SessionId is kept when the answer carries no next
                            // session ID.
                            if (!string.IsNullOrEmpty(answer.nextSessionId))
                            {
                                this.SessionId = answer.nextSessionId;
                            }
                            MessageBox.Show(answer.error.errorMsg, "Error");

                            // 设置对话框返回检错信息
                            strongThis.DialogResult = DialogResult.Cancel;
                            curThis.Close();
                        }
                    }));
                }
            });
        }

        private void DoLogin(string userName, string password)
        {
            WeakReference weakThis = new WeakReference(this);
            Globals.ThisAddIn.SDKAdapter.Login(userName, password, delegate(LoginAnswer answer)
            {
                LoginProcessForm strongThis = weakThis.Target as LoginProcessForm;
                if (OutlookUtil.FormInvokeRequired(strongThis))
                {
                    strongThis.BeginInvoke(new Action(delegate()
                    {
                        LoginProcessForm curThis = weakThis.Target as LoginProcessForm;
                        if (OutlookUtil.FormDisposed(curThis)) return;
                        if (answer.error == null)
                        {
                            // An empty session ID tells the caller that no captcha step is
                            // pending.
                            this.SessionId = "";
                            Globals.ThisAddIn.GlobalData.Logined = true;
                            
                            // 设置对话框返回成功
                            strongThis.DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            Globals.ThisAddIn.GlobalData.Logined = false;
                            // Only a captcha-required error updates SessionId; other errors leave
                            // the old value in place.
                            if (answer.error.errorId == ErrorType.CAPTCHA_REQUIRED)
                            {
                                this.SessionId = answer.sessionId;
                            }
                            MessageBox.Show(answer.error.errorMsg, "Error");

                            // 设置对话框返回检错信息
                            strongThis.DialogResult = DialogResult.Cancel;
                        }

                        // 关闭窗口
                        curThis.Close();
                    }));
                }
            });
        }
    }
}
