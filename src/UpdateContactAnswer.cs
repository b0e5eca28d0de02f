/*
 * Data holder preset to FunctionId_UpdateContact that carries only a packetId and an error object.
 */
namespace QuataVik
{
    public class UpdateContactAnswer
    {
        public UpdateContactAnswer()
        {
            function = FunctionId.FunctionId_UpdateContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        
        public ErrorAnswer error { get; set; }
    }
}
