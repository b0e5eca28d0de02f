namespace QuataVik
{
    partial class ContactForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxSearch = new QuataVik.WaterMarkTextBox();
            this.buttonSearch = new System.Windows.Forms.Button();
            this.listViewResult = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnEmail = new System.Windows.Forms.ColumnHeader();
            this.columnDepartment = new System.Windows.Forms.ColumnHeader();
            this.columnJobTitle = new System.Windows.Forms.ColumnHeader();
            this.buttonTo = new System.Windows.Forms.Button();
            this.buttonCc = new System.Windows.Forms.Button();
            this.buttonBcc = new System.Windows.Forms.Button();
            this.textBoxTo = new System.Windows.Forms.TextBox();
            this.textBoxCc = new System.Windows.Forms.TextBox();
            this.textBoxBcc = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxSearch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxSearch.ForeColor = System.Drawing.SystemColors.GrayText;
            this.textBoxSearch.Location = new System.Drawing.Point(12, 12);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(440, 27);
            this.textBoxSearch.TabIndex = 0;
            this.textBoxSearch.WaterMarkText = null;
            // 
            // buttonSearch
            // 
            this.buttonSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSearch.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSearch.Location = new System.Drawing.Point(462, 11);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(90, 29);
            this.buttonSearch.TabIndex = 1;
            this.buttonSearch.Text = "Contact_Action_Search";
            this.buttonSearch.UseVisualStyleBackColor = true;
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // listViewResult
            // 
            this.listViewResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnEmail,
            this.columnDepartment,
            this.columnJobTitle});
            this.listViewResult.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.listViewResult.FullRowSelect = true;
            this.listViewResult.HideSelection = false;
            this.listViewResult.Location = new System.Drawing.Point(12, 50);
            this.listViewResult.Name = "listViewResult";
            this.listViewResult.Size = new System.Drawing.Size(540, 220);
            this.listViewResult.TabIndex = 2;
            this.listViewResult.UseCompatibleStateImageBehavior = false;
            this.listViewResult.View = System.Windows.Forms.View.Details;
            // 
            // columnName
            // 
            this.columnName.Text = "Contact_Column_Name";
            this.columnName.Width = 110;
            // 
            // columnEmail
            // 
            this.columnEmail.Text = "Contact_Column_Email";
            this.columnEmail.Width = 190;
            // 
            // columnDepartment
            // 
            this.columnDepartment.Text = "Contact_Column_Department";
            this.columnDepartment.Width = 120;
            // 
            // columnJobTitle
            // 
            this.columnJobTitle.Text = "Contact_Column_JobTitle";
            this.columnJobTitle.Width = 110;
            // 
            // buttonTo
            // 
            this.buttonTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonTo.Location = new System.Drawing.Point(12, 282);
            this.buttonTo.Name = "buttonTo";
            this.buttonTo.Size = new System.Drawing.Size(90, 27);
            this.buttonTo.TabIndex = 3;
            this.buttonTo.Text = "Contact_Action_To";
            this.buttonTo.UseVisualStyleBackColor = true;
            this.buttonTo.Click += new System.EventHandler(this.buttonTo_Click);
            // 
            // buttonCc
            // 
            this.buttonCc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCc.Location = new System.Drawing.Point(12, 316);
            this.buttonCc.Name = "buttonCc";
            this.buttonCc.Size = new System.Drawing.Size(90, 27);
            this.buttonCc.TabIndex = 5;
            this.buttonCc.Text = "Contact_Action_Cc";
            this.buttonCc.UseVisualStyleBackColor = true;
            this.buttonCc.Click += new System.EventHandler(this.buttonCc_Click);
            // 
            // buttonBcc
            // 
            this.buttonBcc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonBcc.Location = new System.Drawing.Point(12, 350);
            this.buttonBcc.Name = "buttonBcc";
            this.buttonBcc.Size = new System.Drawing.Size(90, 27);
            this.buttonBcc.TabIndex = 7;
            this.buttonBcc.Text = "Contact_Action_Bcc";
            this.buttonBcc.UseVisualStyleBackColor = true;
            this.buttonBcc.Click += new System.EventHandler(this.buttonBcc_Click);
            // 
            // textBoxTo
            // 
            this.textBoxTo.Location = new System.Drawing.Point(112, 284);
            this.textBoxTo.Name = "textBoxTo";
            this.textBoxTo.ReadOnly = true;
            this.textBoxTo.Size = new System.Drawing.Size(440, 23);
            this.textBoxTo.TabIndex = 4;
            // 
            // textBoxCc
            // 
            this.textBoxCc.Location = new System.Drawing.Point(112, 318);
            this.textBoxCc.Name = "textBoxCc";
            this.textBoxCc.ReadOnly = true;
            this.textBoxCc.Size = new System.Drawing.Size(440, 23);
            this.textBoxCc.TabIndex = 6;
            // 
            // textBoxBcc
            // 
            this.textBoxBcc.Location = new System.Drawing.Point(112, 352);
            this.textBoxBcc.Name = "textBoxBcc";
            this.textBoxBcc.ReadOnly = true;
            this.textBoxBcc.Size = new System.Drawing.Size(440, 23);
            this.textBoxBcc.TabIndex = 8;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Location = new System.Drawing.Point(462, 392);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 29);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "Contact_Action_OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // ContactForm
            // 
            this.AcceptButton = this.buttonSearch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(564, 433);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxBcc);
            this.Controls.Add(this.textBoxCc);
            this.Controls.Add(this.textBoxTo);
            this.Controls.Add(this.buttonBcc);
            this.Controls.Add(this.buttonCc);
            this.Controls.Add(this.buttonTo);
            this.Controls.Add(this.listViewResult);
            this.Controls.Add(this.buttonSearch);
            this.Controls.Add(this.textBoxSearch);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ContactForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Contact_Windows_Title";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private WaterMarkTextBox textBoxSearch;
        private System.Windows.Forms.Button buttonSearch;
        private System.Windows.Forms.ListView listViewResult;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnEmail;
        private System.Windows.Forms.ColumnHeader columnDepartment;
        private System.Windows.Forms.ColumnHeader columnJobTitle;
        private System.Windows.Forms.Button buttonTo;
        private System.Windows.Forms.Button buttonCc;
        private System.Windows.Forms.Button buttonBcc;
        private System.Windows.Forms.TextBox textBoxTo;
        private System.Windows.Forms.TextBox textBoxCc;
        private System.Windows.Forms.TextBox textBoxBcc;
        private System.Windows.Forms.Button buttonOK;
    }
}
