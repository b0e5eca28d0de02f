/*
 * Per-contact results for FunctionId_AddContacts: the answer carries a list of contactAddUnit
 * entries, each pairing a rid with an itemId, beside an error object.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class contactAddUnit
    {
        public contactAddUnit()
            : base()
        {
            // A unit keeps rid -1 and this itemId when nothing else is assigned.
            rid = -1;
            itemId = "";
        }
        public long rid { get; set; }
        public string itemId { get; set; }
    }
    public class AddContactsAnswer
    {
        public AddContactsAnswer()
        {
            function = FunctionId.FunctionId_AddContacts;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public List<contactAddUnit> contacts { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
