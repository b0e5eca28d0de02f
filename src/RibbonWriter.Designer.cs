namespace QuataVik
{
    partial class RibbonWriter : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;

        [System.Diagnostics.DebuggerNonUserCode()]
        public RibbonWriter()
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
            this.WriterTab = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.buttonContact = this.Factory.CreateRibbonButton();
            this.alterMailListlabel = this.Factory.CreateRibbonLabel();
            this.alterMailListDropDown = this.Factory.CreateRibbonDropDown();
            this.WriterTab.SuspendLayout();
            this.group1.SuspendLayout();
            // 
            // WriterTab
            // 
            this.WriterTab.Groups.Add(this.group1);
            this.WriterTab.Label = "Minono";
            this.WriterTab.Name = "WriterTab";
            // 
            // group1
            // 
            this.group1.Items.Add(this.buttonContact);
            this.group1.Items.Add(this.alterMailListlabel);
            this.group1.Items.Add(this.alterMailListDropDown);
            this.group1.Name = "group1";
            // 
            // buttonContact
            // 
            this.buttonContact.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.buttonContact.Image = global::QuataVik.Properties.Resources.contactlist;
            this.buttonContact.Label = "Ribbon_Action_AddressBook";
            this.buttonContact.Name = "buttonContact";
            this.buttonContact.ScreenTip = "Ribbon_Action_Tip_AddressBook";
            this.buttonContact.ShowImage = true;
            this.buttonContact.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonContact_Click);
            // 
            // alterMailListlabel
            // 
            this.alterMailListlabel.Label = "Ribbon_Label_SelectSender";
            this.alterMailListlabel.Name = "alterMailListlabel";
            // 
            // alterMailListDropDown
            // 
            this.alterMailListDropDown.Label = " ";
            this.alterMailListDropDown.Name = "alterMailListDropDown";
            this.alterMailListDropDown.ScreenTip = "Ribbon_Action_Tip_SelectSender";
            this.alterMailListDropDown.ShowLabel = false;
            this.alterMailListDropDown.SizeString = "xxxxxxxxxxxxxxxx";
            this.alterMailListDropDown.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.alterMailListDropDown_SelectionChanged);
            // 
            // RibbonWriter
            // 
            this.Name = "RibbonWriter";
            this.RibbonType = "Microsoft.Outlook.Appointment, Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.WriterTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.RibbonWriter_Load);
            this.Close += new System.EventHandler(this.RibbonWriter_Close);
            this.WriterTab.ResumeLayout(false);
            this.WriterTab.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab WriterTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonContact;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel alterMailListlabel;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown alterMailListDropDown;
    }
}

namespace QuataVik
{
    partial class ThisRibbonCollection
    {
        internal RibbonWriter RibbonWriter
        {
            get { return this.GetRibbon<RibbonWriter>(); }
        }
    }
}
