/*
 * Data holder preset to FunctionId_UpdateContact that pairs an account string with one Contact and
 * a packetId.
 */
namespace QuataVik
{
    public class UpdateContactRequest
    {
        public UpdateContactRequest()
        {
            function = FunctionId.FunctionId_UpdateContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public Contact contact { get; set; }
    }
}
