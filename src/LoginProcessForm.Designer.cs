namespace QuataVik
{
    partial class LoginProcessForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginProcessForm));
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarLogin = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Text = "LoginProcess_Process_Text";
            // 
            // progressBarLogin
            // 
            resources.ApplyResources(this.progressBarLogin, "progressBarLogin");
            this.progressBarLogin.MarqueeAnimationSpeed = 1;
            this.progressBarLogin.Name = "progressBarLogin";
            this.progressBarLogin.Step = 1;
            // 
            // LoginProcessForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.progressBarLogin);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginProcessForm";
            this.Text = "LoginProcess_Windows_Title";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoginProcessForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarLogin;
    }
}
