/*
 * Batch form of the add request: function is preset to FunctionId_AddContacts and contacts holds
 * the list for one account.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class AddContactsRequest
    {
        public AddContactsRequest()
        {
            function = FunctionId.FunctionId_AddContacts;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public List<Contact> contacts { get; set; }
    }
}
