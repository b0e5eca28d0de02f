/*
 * Models a contact as fixed fields plus a list of flagged key/value extras, and moves it between
 * that form and an Outlook ContactItem. UpdateFromOutlook reads an item into the fields and builds
 * a fresh extras list in one fixed order. CopyToOutlook writes fields and extras back, dispatching
 * each extra on its flag and key. Compare checks the fields and then the extras pairwise by
 * position. SameToOutlook chains the read and the compare through a scratch Contact.
 * RecoverFromOutlook runs the read only when the item carries a server rid, which it stores as
 * itemId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using System.Windows;

namespace QuataVik
{
    /// <summary>
    /// Typed extra field of a contact: flag selects the group and key the slot within it, using the
    /// same key strings that CopyToOutlook and UpdateFromOutlook use.
    /// </summary>
    public class BLKeyValue
    {
        public BLKeyValue(BLKeyValueFlag f, string k, string v, ulong rid)
        {
            flag = f;
            key = k;
            value = v;
            belongToRID = rid;
        }
        /// <summary>
        /// Leaves every property at its default, so flag holds the enum's zero value and key and
        /// value are null.
        /// </summary>
        public BLKeyValue()
        {

        }
        public BLKeyValueFlag flag { get; set; }
        public string key { get; set; }
        public string value { get; set; }

        /// <summary>
        /// Filled from the owning contact's rid at the moment UpdateFromOutlook runs; Compare does
        /// not look at it.
        /// </summary>
        public ulong belongToRID { get; set; }

        /// <summary>
        /// Equal when it is the same object, or when flag, key and value all match through
        /// StringUtil.StringCompare; a null argument is unequal. Because belongToRID is skipped,
        /// extras read for contacts with different rids can still compare equal.
        /// </summary>
        public bool Compare(BLKeyValue otherKV)
        {
            if (this == otherKV)
                return true;

            if (otherKV == null)
                return false;

            if (otherKV.flag != flag)
                return false;

            if (StringUtil.StringCompare(otherKV.key, key) != 0)
                return false;

            if (StringUtil.StringCompare(otherKV.value, value) != 0)
                return false;

            return true;
        }
    }
    public class Contact
    {
        public string avatarId { get; set; }
        public string displayName { get; set; }
        public string itemId { get; set; }
        public string outerId { get; set; }

        public string name { get; set; }
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }

        public string remark { get; set; }

        /// <summary>
        /// The key the subscribe merge and FindInList match on; UpdateFromOutlook also copies it
        /// into each extra's belongToRID.
        /// </summary>
        public ulong rid { get; set; }
        /// <summary>
        /// Extra fields; null when the contact came without them.
        /// </summary>
        public List<BLKeyValue> externs { get; set; }

        /// <summary>
        /// Leaves every field null or zero; externs stays null until UpdateFromOutlook or the
        /// caller assigns it.
        /// </summary>
        public Contact()
        {

        }

        /// <summary>
        /// Copies only displayName, name and email from the search unit; its type, department and
        /// job title are not kept, and contactEx must not be null.
        /// </summary>
        public Contact(SearchContactExUnit contactEx)
        {
            this.displayName = contactEx.displayName;
            this.name = contactEx.name;
            this.email = contactEx.email;
        }

        /// <summary>
        /// Writes this contact into item and does nothing for a null item; no Save call is made
        /// here.
        /// </summary>
        public void CopyToOutlook(ContactItem item)
        {
            if(item != null)
            {
                // FullName, Email1Address and MobileTelephoneNumber are always overwritten, even
                // with null, while the three name parts are written only when non-empty, so an
                // item's existing first, middle or last name survives a contact that lacks them.
                item.FullName = this.name;
                
                if (!string.IsNullOrEmpty(this.firstName))
                {
                    item.FirstName = this.firstName;
                }
                if (!string.IsNullOrEmpty(this.middleName))
                {
                    item.MiddleName = this.middleName;
                }
                if (!string.IsNullOrEmpty(this.lastName))
                {
                    item.LastName = this.lastName;
                }
                
                item.Email1Address = this.email;
                item.MobileTelephoneNumber = this.mobile;
                // Counts extras keyed mobile in list order, so the first goes to
                // Business2TelephoneNumber, the second to Home2TelephoneNumber and so on through
                // PagerNumber, the same slot order UpdateFromOutlook reads them in.
                int mobileIndex = 0;
                // A contact without extra fields writes none.
                foreach (BLKeyValue kv in externs ?? new List<BLKeyValue>())
                {
                    // Keys not listed under a flag, and flags not listed at all, are passed over
                    // without touching the item.
                    switch (kv.flag)
                    {
                        case BLKeyValueFlag.BLKeyValueFlagEmail:
                            {
                                if (StringUtil.StringCompare(kv.key, "workEmail") == 0)
                                {
                                    item.Email2Address = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "homeEmail") == 0)
                                {
                                }
                                else if (StringUtil.StringCompare(kv.key, "backupEmail") == 0)
                                {
                                    item.Email3Address = kv.value;
                                }
                            }
                            break;
                        case BLKeyValueFlag.BLKeyValueFlagPhone:
                            {
                                if (StringUtil.StringCompare(kv.key, "mobile") == 0)
                                {
                                    // Only indexes 0 to 7 have a slot, so a ninth or later mobile
                                    // extra is counted but written nowhere; ten mobile extras fill
                                    // eight fields and leave the last two out.
                                    switch (mobileIndex)
                                    {
                                        case 0:
                                            item.Business2TelephoneNumber = kv.value;
                                            break;
                                        case 1:
                                            item.Home2TelephoneNumber = kv.value;
                                            break;
                                        case 2:
                                            item.HomeFaxNumber = kv.value;
                                            break;
                                        case 3:
                                            item.AssistantTelephoneNumber = kv.value;
                                            break;
                                        case 4:
                                            item.CarTelephoneNumber = kv.value;
                                            break;
                                        case 5:
                                            item.CompanyMainTelephoneNumber = kv.value;
                                            break;
                                        case 6:
                                            item.RadioTelephoneNumber = kv.value;
                                            break;
                                        case 7:
                                            item.PagerNumber = kv.value;
                                            break;
                                    }

                                    // Incremented after the switch so the first mobile extra uses
                                    // index 0.
                                    ++mobileIndex;
                                }
                                else if (StringUtil.StringCompare(kv.key, "homePhone") == 0)
                                {
                                    item.HomeTelephoneNumber = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "workPhone") == 0)
                                {
                                    item.BusinessTelephoneNumber = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "bussinessFax") == 0)
                                {
                                    item.BusinessFaxNumber = kv.value;
                                }

                            }
                            break;
                        case BLKeyValueFlag.BLKeyValueFlagAddress:
                            {
                                if (StringUtil.StringCompare(kv.key, "homeAddress") == 0)
                                {
                                    item.HomeAddress = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "bussinessAddress") == 0)
                                {
                                    item.BusinessAddress = kv.value;
                                }
                            }
                            break;
                        case BLKeyValueFlag.BLKeyValueFlagDate:
                            {
                                if (StringUtil.StringCompare(kv.key, "birthday") == 0)
                                {
                                    DateTime birthday;
                                    // A value TryParse cannot read leaves Birthday unchanged; the
                                    // zero-padded year-month-day text that UpdateFromOutlook emits
                                    // parses back.
                                    if (DateTime.TryParse(kv.value, out birthday))
                                        item.Birthday = birthday;
                                }
                                else if (StringUtil.StringCompare(kv.key, "anniversary") == 0)
                                {
                                    DateTime anni;
                                    if (DateTime.TryParse(kv.value, out anni))
                                        item.Anniversary = anni;
                                }
                            }
                            break;
                        case BLKeyValueFlag.BLKeyValueFlagWork:
                            {
                                if (StringUtil.StringCompare(kv.key, "companyName") == 0)
                                {
                                    item.CompanyName = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "department") == 0)
                                {
                                    item.Department = kv.value;
                                }
                                else if (StringUtil.StringCompare(kv.key, "title") == 0)
                                {
                                    item.JobTitle = kv.value;
                                }
                            }
                            break;
                        // Any IM extra sets IMAddress whatever its key, so the imQQ key written by
                        // UpdateFromOutlook is not checked here.
                        case BLKeyValueFlag.BLKeyValueFlagIM:
                            {
                                item.IMAddress = kv.value;
                            }
                            break;
                        // Likewise any Home-flag extra sets PersonalHomePage whatever its key.
                        case BLKeyValueFlag.BLKeyValueFlagHome:
                            {
                                item.PersonalHomePage = kv.value;
                            }
                            break;
                        case BLKeyValueFlag.BLKeyValueFlagPhoneExt:
                            {
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True only when item is non-null and reading it into a scratch Contact yields an equal
        /// contact. That read always produces a non-null externs list, so a contact whose externs
        /// is null never matches, while an empty list matches an item with no extras.
        /// </summary>
        public bool SameToOutlook(ContactItem item)
        {
            if(item != null)
            {
                Contact contact = new Contact();
                contact.UpdateFromOutlook(item);

                if (this.Compare(contact))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the six name, email and mobile strings, then the extras; displayName, avatarId,
        /// itemId, outerId, remark and rid play no part.
        /// </summary>
        public bool Compare(Contact otherContact)
        {
            if (otherContact == this)
                return true;

            if (otherContact == null)
                return false;

            if (StringUtil.StringCompare(otherContact.name, this.name) != 0)
                return false;
            if (StringUtil.StringCompare(otherContact.firstName, this.firstName) != 0)
                return false;
            if (StringUtil.StringCompare(otherContact.middleName, this.middleName) != 0)
                return false;
            if (StringUtil.StringCompare(otherContact.lastName, this.lastName) != 0)
                return false;
            if (StringUtil.StringCompare(otherContact.email, this.email) != 0)
                return false;
            if (StringUtil.StringCompare(otherContact.mobile, this.mobile) != 0)
                return false;

                // The same list object, including both null, counts as equal.
                if (otherContact.externs == this.externs)
                    return true;

                // Extras are matched by position, not by key, so the same entries in another order
                // differ; lists built by UpdateFromOutlook share one fixed order, which is what
                // lets SameToOutlook match. One null and one non-null list, or different counts,
                // fall through to false.
                if (otherContact.externs != null && this.externs != null)
                {
                    if (otherContact.externs.Count == this.externs.Count)
                    {
                        for (int i=0; i!=otherContact.externs.Count; ++i)
                        {
                            if (!otherContact.externs[i].Compare(this.externs[i]))
                                return false;
                        }

                        return true;
                    }
                }
            
            return false;
        }

        /// <summary>
        /// Overwrites the name, email and mobile fields and outerId from item and replaces externs
        /// with a new list; rid, itemId, displayName, avatarId and remark are left as they were,
        /// and a null item changes nothing.
        /// </summary>
        public void UpdateFromOutlook(ContactItem item)
        {
            if (item != null)
            {
                this.name = item.FullName;
                this.firstName = item.FirstName;
                this.middleName = item.MiddleName;
                this.lastName = item.LastName;
                this.email = item.Email1Address;
                this.mobile = item.MobileTelephoneNumber;
                this.outerId = SyncUtil.GetOutlookNativeItemClientId(item);

                //externs
                List<BLKeyValue> entries = new List<BLKeyValue>();

                // Only non-empty Outlook fields become extras, in the order of the checks below;
                // Email2Address maps to workEmail and Email3Address to backupEmail, matching
                // CopyToOutlook.
                if (!string.IsNullOrEmpty(item.Email2Address))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagEmail, "workEmail", item.Email2Address, rid));
                }
                if (!string.IsNullOrEmpty(item.Email3Address))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagEmail, "backupEmail", item.Email3Address, rid));
                }

                // All eight extra phone fields are stored under key mobile in CopyToOutlook's slot
                // order; with only Business2TelephoneNumber and PagerNumber set, the list gets two
                // mobile entries, which CopyToOutlook writes to Business2TelephoneNumber and
                // Home2TelephoneNumber.
                if (!string.IsNullOrEmpty(item.Business2TelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.Business2TelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.Home2TelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.Home2TelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.HomeFaxNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.HomeFaxNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.AssistantTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.AssistantTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.CarTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.CarTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.CompanyMainTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.CompanyMainTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.RadioTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.RadioTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.PagerNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "mobile", item.PagerNumber, rid));
                }

                if (!string.IsNullOrEmpty(item.HomeTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "homePhone", item.HomeTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.BusinessTelephoneNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "workPhone", item.BusinessTelephoneNumber, rid));
                }
                if (!string.IsNullOrEmpty(item.BusinessFaxNumber))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagPhone, "bussinessFax", item.BusinessFaxNumber, rid));
                }

                if (!string.IsNullOrEmpty(item.HomeAddress))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagAddress, "homeAddress", item.HomeAddress, rid));
                }
                if (!string.IsNullOrEmpty(item.BusinessAddress))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagAddress, "bussinessAddress", item.BusinessAddress, rid));
                }

                // Dates equal to DateTime.MinValue, DateTime.MaxValue or 4501-01-01 produce no
                // extra; others are stored as zero-padded year-month-day with the time dropped, so
                // 7 March 1990 becomes 1990-03-07.
                if ((item.Birthday != DateTime.MinValue) && (item.Birthday != DateTime.MaxValue) && (item.Birthday != new DateTime(4501, 1, 1)))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagDate, "birthday", 
                        string.Format("{0:0000}-{1:00}-{2:00}", item.Birthday.Year, item.Birthday.Month, item.Birthday.Day), rid));
                }
                if ((item.Anniversary != DateTime.MinValue) && (item.Anniversary != DateTime.MaxValue) && (item.Anniversary != new DateTime(4501, 1, 1)))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagDate, "anniversary",
                        string.Format("{0:0000}-{1:00}-{2:00}", item.Anniversary.Year, item.Anniversary.Month, item.Anniversary.Day), rid));
                }

                if (!string.IsNullOrEmpty(item.CompanyName))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagWork, "companyName", item.CompanyName, rid));
                }
                if (!string.IsNullOrEmpty(item.Department))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagWork, "department", item.Department, rid));
                }
                if (!string.IsNullOrEmpty(item.JobTitle))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagWork, "title", item.JobTitle, rid));
                }

                if (!string.IsNullOrEmpty(item.IMAddress))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagIM, "imQQ", item.IMAddress, rid));
                }

                if (!string.IsNullOrEmpty(item.PersonalHomePage))
                {
                    entries.Add(new BLKeyValue(BLKeyValueFlag.BLKeyValueFlagHome, "homepage", item.PersonalHomePage, rid));
                }

                // Assigned even when empty, so after a read externs is never null.
                this.externs = entries;
            }
        }

        /// <summary>
        /// Acts only when SyncUtil.GetOutlookNativeItemServerRid returns a non-empty string: it
        /// stores that string as itemId and then does a full UpdateFromOutlook; otherwise the
        /// contact is left untouched. The numeric rid field is not changed.
        /// </summary>
        public void RecoverFromOutlook(ContactItem item)
        {
            if(item != null)
            {
                string rid = SyncUtil.GetOutlookNativeItemServerRid(item);
                
                if (!string.IsNullOrEmpty(rid))
                {
                    this.itemId = rid;
                    UpdateFromOutlook(item);
                }
            }
        }
    }
}
