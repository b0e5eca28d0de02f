using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace QuataVik
{
    /// <summary>
    /// 登录窗口：账户、密码，服务要求时再加验证码
    /// </summary>
    public partial class LoginForm : Form
    {
        // 服务要求验证码时给出的会话ID
        private string _sessionId = "";

        public LoginForm()
        {
            InitializeComponent();
            RefreshLanguage();

            foreach (string email in OutlookUtil.GetOutlookCurrentEmails())
            {
                comboBoxAccount.Items.Add(email);
            }
            if (comboBoxAccount.Items.Count != 0)
            {
                comboBoxAccount.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The designer Text values are resource keys, swapped once for the localized strings.
        /// </summary>
        private void RefreshLanguage()
        {
            this.Text = Globals.ThisAddIn.GetResourceString(this.Text);
            labelAccount.Text = Globals.ThisAddIn.GetResourceString(labelAccount.Text);
            labelPassword.Text = Globals.ThisAddIn.GetResourceString(labelPassword.Text);
            labelCaptcha.Text = Globals.ThisAddIn.GetResourceString(labelCaptcha.Text);
            buttonOK.Text = Globals.ThisAddIn.GetResourceString(buttonOK.Text);
            buttonCancel.Text = Globals.ThisAddIn.GetResourceString(buttonCancel.Text);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            string userName = comboBoxAccount.Text.Trim();
            string password = textBoxPassword.Text;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_AccountPasswordNotEmpty"));
                return;
            }

            string code = textBoxCaptcha.Text.Trim();
            if (!string.IsNullOrEmpty(_sessionId) && string.IsNullOrEmpty(code))
            {
                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_CaptchaNotEmpty"));
                return;
            }

            using (LoginProcessForm form = new LoginProcessForm(userName, password, _sessionId, code))
            {
                DialogResult result = form.ShowDialog(this);
                // The process form keeps the id of a captcha the service asked for, and clears it on success.
                _sessionId = form.SessionId;
                if (result == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                    return;
                }
            }

            textBoxCaptcha.Text = "";
            if (!string.IsNullOrEmpty(_sessionId))
            {
                RequestCaptcha();
            }
        }

        private void RequestCaptcha()
        {
            WeakReference weakThis = new WeakReference(this);
            Globals.ThisAddIn.SDKAdapter.GetCaptcha(_sessionId, pictureBoxCaptcha.Width, pictureBoxCaptcha.Height, answer =>
            {
                LoginForm strongThis = weakThis.Target as LoginForm;
                if (!OutlookUtil.FormInvokeRequired(strongThis))
                {
                    return;
                }
                strongThis.BeginInvoke(new Action(() =>
                {
                    LoginForm curThis = weakThis.Target as LoginForm;
                    if (OutlookUtil.FormDisposed(curThis))
                    {
                        return;
                    }
                    if (answer.error != null)
                    {
                        MessageBox.Show(answer.error.errorMsg, "Error");
                        return;
                    }
                    curThis.pictureBoxCaptcha.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String(answer.imgBase64)));
                    curThis.labelCaptcha.Visible = true;
                    curThis.textBoxCaptcha.Visible = true;
                    curThis.pictureBoxCaptcha.Visible = true;
                    curThis.textBoxCaptcha.Focus();
                }));
            });
        }
    }
}
