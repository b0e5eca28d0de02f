using System;
using Microsoft.Office.Tools.Ribbon;

namespace QuataVik
{
    /// <summary>
    /// 主窗口的功能区：登录、同步开关、意见反馈、检查更新
    /// </summary>
    public partial class RibbonMain
    {
        #region 事件处理 Events handler
        private void RibbonMain_Load(object sender, RibbonUIEventArgs e)
        {
            RefreshLanguage();
            RefreshControl();
            Globals.ThisAddIn.GlobalData.LoginStatusChanged += DoLoginStatusChanged;
        }

        private void buttonLogin_Click(object sender, RibbonControlEventArgs e)
        {
            LoginForm form = new LoginForm();
            form.ShowDialog();
            form.Dispose();
        }

        private void toggleSync_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.GlobalData.SyncSwitch = toggleSync.Checked;
        }

        private void buttonSuggest_Click(object sender, RibbonControlEventArgs e)
        {
            SuggestForm form = new SuggestForm();
            form.ShowDialog();
            form.Dispose();
        }

        private void buttonUpdate_Click(object sender, RibbonControlEventArgs e)
        {
            Globals.ThisAddIn.SDKAdapter.CheckUpdate(Globals.ThisAddIn.GlobalData.UserName, answer =>
            {
                if (answer.error == null)
                {
                    Globals.ThisAddIn.GlobalData.HandleUpdateAnswer(answer.updateStatus, answer.appVersion, answer.updateInfo, true);
                }
                else
                {
                    Globals.ThisAddIn.GlobalData.HandleServerError(answer.error);
                }
            });
        }

        private void DoLoginStatusChanged(object sender, EventArgs e)
        {
            RefreshControl();
        }
        #endregion

        #region 刷新界面 Freshes function
        private void RefreshControl()
        {
            buttonLogin.Enabled = !Globals.ThisAddIn.GlobalData.Logined;
            buttonSuggest.Enabled = Globals.ThisAddIn.GlobalData.Logined;
            toggleSync.Checked = Globals.ThisAddIn.GlobalData.SyncSwitch;
        }

        private void RefreshLanguage()
        {
            // The designer stores resource keys in these labels, so this must run only once.
            foreach (RibbonButton button in new RibbonButton[] { buttonLogin, toggleSync, buttonSuggest, buttonUpdate })
            {
                button.Label = Globals.ThisAddIn.GetResourceString(button.Label);
                button.ScreenTip = Globals.ThisAddIn.GetResourceString(button.ScreenTip);
            }
        }
        #endregion
    }
}
