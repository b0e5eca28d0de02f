/*
 * Holds a contact change set for FunctionId_SubContact and folds it into a local contact list
 * through MergeAnswer, keyed on Contact.rid. Either contactsWithReset replaces the list outright,
 * or the update, delete and insert lists are applied in that order. A non-null error stops the
 * merge before anything changes. FindInList offers the same rid match as a yes or no lookup.
 */
using System.Collections.Generic;

using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;

namespace QuataVik
{
    public class ContactSubscribeAnswer
    {
        public ContactSubscribeAnswer()
        {
            function = FunctionId.FunctionId_SubContact;
        }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±ª·◊‘∂Ø÷√∏≥÷µ
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±¥Ê‘⁄µƒ –≈∫≈∏≥÷µ£¨ÕºÕ®—∂”¶¥Œœ‡Õ¨
        /// </summary>
        public int packetId { get; set; }

        public List<Contact> contactsWithReset { get; set; }
        public List<Contact> contactsWithUpdate { get; set; }
        public List<Contact> contactsWithDelete { get; set; }
        public List<Contact> contactsWithInsert { get; set; }

        public ErrorAnswer error { get; set; }

        /// <summary>
        /// A null list gives false; contact is read on each entry, so it must be non-null when the
        /// list has entries.
        /// </summary>
        public static bool FindInList(List<Contact> contacts, Contact contact)
        {
            if (contacts != null)
            {
                foreach (Contact c in contacts)
                {
                    if (c.rid == contact.rid)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ∏˘æ›â∫r A¬È’Ïœ˚œ¢¡––ﬁ∏ƒcontacts
        /// </summary>
        /// <param name="contacts"></param>
        /// <param name="answer"></param>
        public static void MergeAnswer(ref List<Contact> contacts, ContactSubscribeAnswer answer)
        {
            if (answer.error != null)
            {
                return;
            }

            // Runs after the error check, so a failed answer never turns a null list into an empty
            // one.
            if (contacts == null)
            {
                contacts = new List<Contact>();
            }

            if (answer.contactsWithReset != null)
            {
                // The caller's reference now points at the answer's list itself, not a copy.
                contacts = answer.contactsWithReset;
                return;
            }

            // No reset and no change lists means the local list is cleared; empty but non-null
            // change lists instead change nothing.
            if (answer.contactsWithDelete == null &&
            answer.contactsWithInsert == null &&
            answer.contactsWithUpdate == null)
            {
                contacts.Clear();
                return;
            }

            if (answer.contactsWithUpdate != null)
            {
                // Each update replaces the first contact with the same rid; unmatched rids are
                // ignored, so an update never adds a contact.
                foreach (Contact contactUpdate in answer.contactsWithUpdate)
                {
                    int index = contacts.FindIndex(delegate(Contact contact)
                    {
                        if (contact.rid == contactUpdate.rid)
                            return true;
                        return false;
                    });
                    if (index != -1)
                    {
                        contacts[index] = contactUpdate;
                    }

                }
            }
            // Deletes run after updates, so a rid present in both lists ends up removed; each
            // delete removes only the first match, so two local copies of rid 5 and one delete
            // leave one copy.
            if (answer.contactsWithDelete != null)
            {
                foreach (Contact contactDelete in answer.contactsWithDelete)
                {
                    int index = contacts.FindIndex(delegate(Contact contact)
                    {
                        if (contact.rid == contactDelete.rid)
                            return true;
                        return false;
                    });
                    if (index != -1)
                    {
                        contacts.RemoveAt(index);
                    }
                }
            }
            // Inserts are appended last without a rid check, so inserting a rid already present
            // yields two entries.
            if (answer.contactsWithInsert != null)
            {
                contacts.AddRange(answer.contactsWithInsert);
            }
        }
    }
}
