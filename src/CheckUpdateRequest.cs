/*
 * Data holder preset to FunctionId_CheckUpdate that carries only a packetId and an account string.
 */
namespace QuataVik
{
    public class CheckUpdateRequest
    {
        public CheckUpdateRequest()
        {
            function = FunctionId.FunctionId_CheckUpdate;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public string account { get; set; }
    }
}
