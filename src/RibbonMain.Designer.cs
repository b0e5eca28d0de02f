namespace QuataVik
{
    partial class RibbonMain : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;

        [System.Diagnostics.DebuggerNonUserCode()]
        public RibbonMain()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.MainTab = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.buttonLogin = this.Factory.CreateRibbonButton();
            this.toggleSync = this.Factory.CreateRibbonToggleButton();
            this.buttonSuggest = this.Factory.CreateRibbonButton();
            this.buttonUpdate = this.Factory.CreateRibbonButton();
            this.MainTab.SuspendLayout();
            this.group1.SuspendLayout();
            // 
            // MainTab
            // 
            this.MainTab.Groups.Add(this.group1);
            this.MainTab.Label = "Minono";
            this.MainTab.Name = "MainTab";
            // 
            // group1
            // 
            this.group1.Items.Add(this.buttonLogin);
            this.group1.Items.Add(this.toggleSync);
            this.group1.Items.Add(this.buttonSuggest);
            this.group1.Items.Add(this.buttonUpdate);
            this.group1.Name = "group1";
            // 
            // buttonLogin
            // 
            this.buttonLogin.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonLogin.Label = "Ribbon_Action_Login";
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.ScreenTip = "Ribbon_Action_Tip_Login";
            this.buttonLogin.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonLogin_Click);
            // 
            // toggleSync
            // 
            this.toggleSync.Checked = true;
            this.toggleSync.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.toggleSync.Label = "Ribbon_Action_Sync";
            this.toggleSync.Name = "toggleSync";
            this.toggleSync.ScreenTip = "Ribbon_Action_Tip_Sync";
            this.toggleSync.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.toggleSync_Click);
            // 
            // buttonSuggest
            // 
            this.buttonSuggest.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonSuggest.Label = "Ribbon_Action_Suggest";
            this.buttonSuggest.Name = "buttonSuggest";
            this.buttonSuggest.ScreenTip = "Ribbon_Action_Tip_Suggest";
            this.buttonSuggest.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonSuggest_Click);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonUpdate.Label = "Ribbon_Action_Update";
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.ScreenTip = "Ribbon_Action_Tip_Update";
            this.buttonUpdate.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonUpdate_Click);
            // 
            // RibbonMain
            // 
            this.Name = "RibbonMain";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.MainTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.RibbonMain_Load);
            this.MainTab.ResumeLayout(false);
            this.MainTab.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab MainTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonLogin;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton toggleSync;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonSuggest;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonUpdate;
    }

    partial class ThisRibbonCollection
    {
        internal RibbonMain RibbonMain
        {
            get { return this.GetRibbon<RibbonMain>(); }
        }
    }
}
