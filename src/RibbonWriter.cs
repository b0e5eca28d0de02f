/*
 * Shows a ribbon tab in mail compose and appointment windows that opens a contact dialog and lets
 * the user pick another sender address. On load it localizes the control texts, sets the controls
 * from the shared login state and subscribes to login changes, which it unsubscribes on close.
 * When logged in, it asks the shared data for alternate addresses through a callback and fills the
 * drop-down with the user's own name first, then each alternate. Picking an entry rewrites the
 * sender fields of the open mail item and saves it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;


namespace QuataVik
{
    public partial class RibbonWriter
    {
        /// <summary>
        /// Alternate addresses from the last answer without an error, cleared and refilled by each
        /// such answer.
        /// </summary>
        private List<String> _alterMailList = new List<String>();

        #region 事件处理 Events handler
        private void RibbonWriter_Load(object sender, RibbonUIEventArgs e)
        {
            // RefreshLanguage treats each control's current text as a resource key, so it must run
            // only once; a second call would look up already translated text.
            RefreshLanguage();
            RefreshControl();
            Globals.ThisAddIn.GlobalData.LoginStatusChanged += DoLoginStatusChanged;
        }

        private void RibbonWriter_Close(object sender, EventArgs e)
        {
            // Removes the handler added on load so the shared login event no longer calls back
            // into a closed ribbon.
            Globals.ThisAddIn.GlobalData.LoginStatusChanged -= DoLoginStatusChanged;
        }

        private void buttonContact_Click(object sender, RibbonControlEventArgs e)
        {
            ContactForm form = new ContactForm(OutlookUtil.GetEditingMailItem(), OutlookUtil.GetEditingAppointmentItem());
            form.ShowDialog();
            // The modal dialog has closed by this point, so the form is disposed right away.
            form.Dispose();
        }

        private void DoLoginStatusChanged(object sender, EventArgs e)
        {
            RefreshControl();
        }
        #endregion


        #region 刷新界面 Freshes function
        private void RefreshControl()
        {
            buttonContact.Enabled = Globals.ThisAddIn.GlobalData.Logined;
            // Both sender controls start hidden and only the callback can show them, so they stay
            // hidden when logged out or when the answer carries an error.
            alterMailListlabel.Visible = false;
            alterMailListDropDown.Visible = false;
            if (Globals.ThisAddIn.GlobalData.Logined)
            {
                WeakReference weakThis = new WeakReference(this);
                Globals.ThisAddIn.GlobalData.GetAlterMailList(delegate(AlterMailListAnswer answer)
                {
                    // If the ribbon has been collected before the answer arrives, the callback
                    // does nothing.
                    RibbonWriter ribbon = weakThis.Target as RibbonWriter;
                    if (ribbon == null)
                    {
                        return;
                    }
                    if (answer.error == null)
                    {
                        _alterMailList.Clear();
                        if (answer.mailList != null)
                        {
                            foreach (MailListUnit un in answer.mailList)
                            {
                                _alterMailList.Add(un.alterMail);
                            }
                        }
                        // For example, an answer with two units gives a count of 2, so the
                        // drop-down gets three items: the user name at index 0, then the two
                        // addresses.
                        alterMailListlabel.Visible = _alterMailList.Count != 0;
                        if (alterMailListlabel.Visible)
                        {
                            alterMailListDropDown.Visible = true;
                            alterMailListDropDown.Items.Clear();
                            RibbonDropDownItem item;
                            item = Globals.Factory.GetRibbonFactory().CreateRibbonDropDownItem();
                            item.Label = Globals.ThisAddIn.GlobalData.UserName;
                            item.Tag = Globals.ThisAddIn.GlobalData.UserName;
                            alterMailListDropDown.Items.Add(item);
                            foreach (String s in _alterMailList)
                            {
                                item = Globals.Factory.GetRibbonFactory().CreateRibbonDropDownItem();
                                item.Label = s;
                                item.Tag = s;
                                alterMailListDropDown.Items.Add(item);
                            }
                        }
                    }
                });
            }
        }

        private void RefreshLanguage()
        {
            this.buttonContact.Label = Globals.ThisAddIn.GetResourceString(this.buttonContact.Label);
            this.buttonContact.ScreenTip = Globals.ThisAddIn.GetResourceString(this.buttonContact.ScreenTip);
            this.alterMailListlabel.Label = Globals.ThisAddIn.GetResourceString(this.alterMailListlabel.Label);
            this.alterMailListDropDown.ScreenTip = Globals.ThisAddIn.GetResourceString(this.alterMailListDropDown.ScreenTip);
        }
        #endregion

        private void alterMailListDropDown_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            RibbonDropDown drop = sender as RibbonDropDown;
            if (drop != null && drop.SelectedItem != null)
            {
                // Each item's Tag holds the same string as its label, so the chosen text is the
                // address applied below.
                String mail = drop.SelectedItem.Tag as String;
                Outlook.MailItem mailItem = OutlookUtil.GetEditingMailItem();
                if (mailItem != null)
                {
                    Outlook.Recipient sendBy = Globals.ThisAddIn.Application.Session.CreateRecipient(mail);
                    mailItem.Sender = sendBy.AddressEntry;
                    mailItem.SentOnBehalfOfName = mail;
                    // Index 0 is the user's own entry added first in RefreshControl, so the header
                    // property is deleted; any other entry writes its address into that property.
                    if (drop.SelectedItemIndex == 0) // current user
                    {
                        mailItem.PropertyAccessor.DeleteProperty(OutlookUtil.PS_INTERNET_HEADERS);
                    }
                    else
                    {
                        mailItem.PropertyAccessor.SetProperty(OutlookUtil.PS_INTERNET_HEADERS, mail);
                    }
                    mailItem.Recipients.ResolveAll();
                    // Saving keeps the new sender fields on the draft.
                    mailItem.Save();
                }
            }
        }
    }
}
