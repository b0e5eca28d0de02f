/*
 * Data holder preset to FunctionId_DeleteContact, carrying only a packetId and an error object.
 */
namespace QuataVik
{
    public class DeleteContactAnswer
    {
        public DeleteContactAnswer()
        {
            function = FunctionId.FunctionId_DeleteContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
