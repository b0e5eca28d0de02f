/*
 * Data holder preset to FunctionId_AddContact that pairs an account string with one Contact and a
 * packetId.
 */
namespace QuataVik
{
    public class AddContactRequest
    {
        public AddContactRequest()
        {
            function = FunctionId.FunctionId_AddContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public Contact contact { get; set; }
    }
}
