/*
 * Shows a grey placeholder by putting the watermark into Text itself. The placeholder is cleared
 * on focus and restored when the box is left empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuataVik
{
    public partial class WaterMarkTextBox : TextBox
    {
        private Color _oldColor = SystemColors.WindowText;
        private string _waterMarkText;
        public string WaterMarkText
        {
            get
            {
                return _waterMarkText;
            }
            set
            {
                _waterMarkText = value;
                // Setting the watermark overwrites whatever text is already in the box.
                this.Text = value;
                SetForeColor(SystemColors.GrayText);
            }
        }

        public WaterMarkTextBox()
        {
            InitializeComponent();
            this.Leave += WaterMark_Leave;
            this.Enter += WaterMark_Enter;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        private void WaterMark_Leave(object sender, EventArgs e)
        {
            // Text still equal to the watermark also counts as empty, so the grey colour is
            // applied again.
            if (this.Text.Length == 0 || this.Text == WaterMarkText)
            {
                this.Text = WaterMarkText;
                SetForeColor(SystemColors.GrayText);
            }
        }

        private void WaterMark_Enter(object sender, EventArgs e)
        {
            // StringCompare treats null and empty alike, so with no watermark set an empty box is
            // also "cleared".
            if (StringUtil.StringCompare(this.Text, WaterMarkText) == 0)
            {
                this.Text = "";
                SetForeColor(_oldColor);
            }
        }

        private void SetForeColor(Color clr)
        {
            if (this.ForeColor != clr)
            {
                // The previous colour is saved only on a real change. Going from WindowText to
                // GrayText stores WindowText, which Enter then restores; repeated grey calls leave
                // it untouched.
                _oldColor = this.ForeColor;
                this.ForeColor = clr;
            }
        }
    }
}
