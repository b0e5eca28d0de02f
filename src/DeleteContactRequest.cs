/*
 * Data holder preset to FunctionId_DeleteContact that names an account and one Contact, plus a
 * packetId.
 */
namespace QuataVik
{
    public class DeleteContactRequest
    {
        public DeleteContactRequest()
        {
            function = FunctionId.FunctionId_DeleteContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public Contact contact { get; set; }
    }
}
