/*
 * Shows a contact-search dialog for an Outlook mail or meeting being composed. A search asks the
 * SDK adapter for up to SearchLength matches and lists them, keeping a Contact in each row's Tag.
 * The To, Cc and Bcc buttons then add the selected rows as resolved recipients. Whichever item is
 * non-null receives them, and the mail wins if both are given. After each change the three
 * read-only boxes are refilled from the item's recipients. Search answers come through a callback
 * and are moved onto the UI thread with BeginInvoke.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace QuataVik
{
    /// <summary>
    /// 通讯录：搜索目录，把选中的人加入正在编写的邮件或会议
    /// </summary>
    public partial class ContactForm : Form
    {
        // 每次搜索最多返回的条数
        private const int SearchLength = 50;

        private Outlook.MailItem _mailItem;
        private Outlook.AppointmentItem _appointmentItem;

        public ContactForm(Outlook.MailItem mailItem, Outlook.AppointmentItem appointmentItem)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it reads the designer's key texts; running
            // it again would look up already translated text as keys.
            RefreshLanguage();

            _mailItem = mailItem;
            _appointmentItem = appointmentItem;
            // Shows the recipients the item already has before any are added here.
            RefreshRecipients();
        }

        /// <summary>
        /// The designer Text values are resource keys, swapped once for the localized strings.
        /// </summary>
        private void RefreshLanguage()
        {
            this.Text = Globals.ThisAddIn.GetResourceString(this.Text);
            buttonSearch.Text = Globals.ThisAddIn.GetResourceString(buttonSearch.Text);
            buttonTo.Text = Globals.ThisAddIn.GetResourceString(buttonTo.Text);
            buttonCc.Text = Globals.ThisAddIn.GetResourceString(buttonCc.Text);
            buttonBcc.Text = Globals.ThisAddIn.GetResourceString(buttonBcc.Text);
            buttonOK.Text = Globals.ThisAddIn.GetResourceString(buttonOK.Text);
            foreach (ColumnHeader column in listViewResult.Columns)
            {
                column.Text = Globals.ThisAddIn.GetResourceString(column.Text);
            }
            textBoxSearch.WaterMarkText = Globals.ThisAddIn.GetResourceString("Contact_Search_Tip");
        }

        private void buttonSearch_Click(object sender, EventArgs e)
        {
            string searchTerm = textBoxSearch.Text.Trim();
            // Text that StringUtil.StringCompare reports equal to the watermark counts as empty
            // too.
            if (string.IsNullOrEmpty(searchTerm) || StringUtil.StringCompare(textBoxSearch.Text, textBoxSearch.WaterMarkText) == 0)
            {
                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_SearchTermNotEmpty"));
                return;
            }

            // Stays disabled until the answer arrives, so a second search cannot start meanwhile.
            buttonSearch.Enabled = false;
            // The callback holds only a weak reference, so a pending search does not keep a closed
            // form alive.
            WeakReference weakThis = new WeakReference(this);
            Globals.ThisAddIn.SDKAdapter.SearchContactEx(Globals.ThisAddIn.GlobalData.UserName, searchTerm, SearchLength, false, answer =>
            {
                ContactForm strongThis = weakThis.Target as ContactForm;
                if (!OutlookUtil.FormInvokeRequired(strongThis))
                {
                    return;
                }
                strongThis.BeginInvoke(new Action(() =>
                {
                    ContactForm curThis = weakThis.Target as ContactForm;
                    // Checked again on the UI thread, since the form may be disposed between
                    // scheduling and running.
                    if (OutlookUtil.FormDisposed(curThis))
                    {
                        return;
                    }
                    // Re-enabled before the error check so both outcomes restore the button.
                    curThis.buttonSearch.Enabled = true;
                    if (answer.error != null)
                    {
                        MessageBox.Show(answer.error.errorMsg, "Error");
                        return;
                    }
                    curThis.ShowSearchItems(answer);
                }));
            });
        }

        private void ShowSearchItems(SearchContactExAnswer answer)
        {
            listViewResult.BeginUpdate();
            listViewResult.Items.Clear();
            if (answer.searchItems != null)
            {
                foreach (SearchContactExUnit unit in answer.searchItems)
                {
                    ListViewItem row = new ListViewItem(new string[] { unit.name, unit.email, unit.departmentName, unit.jobTitle });
                    // AddRecipients reads this Contact back from the selected rows.
                    row.Tag = new Contact(unit);
                    listViewResult.Items.Add(row);
                }
            }
            listViewResult.EndUpdate();
        }

        private void buttonTo_Click(object sender, EventArgs e)
        {
            AddRecipients(Outlook.OlMailRecipientType.olTo, Outlook.OlMeetingRecipientType.olRequired);
        }

        private void buttonCc_Click(object sender, EventArgs e)
        {
            AddRecipients(Outlook.OlMailRecipientType.olCC, Outlook.OlMeetingRecipientType.olOptional);
        }

        private void buttonBcc_Click(object sender, EventArgs e)
        {
            // For a meeting, Bcc maps to a resource attendee.
            AddRecipients(Outlook.OlMailRecipientType.olBCC, Outlook.OlMeetingRecipientType.olResource);
        }

        /// <summary>
        /// A mail takes the mail type, a meeting the meeting type; each person is resolved as added.
        /// </summary>
        private void AddRecipients(Outlook.OlMailRecipientType mailType, Outlook.OlMeetingRecipientType meetingType)
        {
            Outlook.Recipients recipients = GetRecipients();
            if (recipients == null)
            {
                return;
            }

            foreach (ListViewItem row in listViewResult.SelectedItems)
            {
                Contact contact = (Contact)row.Tag;
                // The display name is preferred and an empty one falls back to name, giving Add a
                // string like "name <email>".
                string name = string.IsNullOrEmpty(contact.displayName) ? contact.name : contact.displayName;
                Outlook.Recipient recipient = recipients.Add(string.Format("{0} <{1}>", name, contact.email));
                recipient.Type = _mailItem != null ? Convert.ToInt32(mailType) : Convert.ToInt32(meetingType);
                recipient.Resolve();
            }
            // Refills the boxes so the new recipients show.
            RefreshRecipients();
        }

        private Outlook.Recipients GetRecipients()
        {
            if (_mailItem != null)
            {
                return _mailItem.Recipients;
            }
            return _appointmentItem != null ? _appointmentItem.Recipients : null;
        }

        private void RefreshRecipients()
        {
            Outlook.Recipients recipients = GetRecipients();
            if (recipients == null)
            {
                return;
            }

            // 类型1、2、3依次对应 收件人/抄送/密送，会议为 必选/可选/资源
            StringBuilder[] names = { new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder() };
            foreach (Outlook.Recipient recipient in recipients)
            {
                // Four builders let Type index them directly: a recipient of type 2 appends "Name;
                // " to names[2], slot 0 stays unused, and any other type is skipped.
                if (recipient.Type >= 1 && recipient.Type <= 3)
                {
                    names[recipient.Type].Append(recipient.Name).Append("; ");
                }
            }
            textBoxTo.Text = names[1].ToString();
            textBoxCc.Text = names[2].ToString();
            textBoxBcc.Text = names[3].ToString();
        }
    }
}
