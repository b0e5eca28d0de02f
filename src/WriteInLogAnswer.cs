/*
 * Reply to a log-write request, matched to it by packetId; the constructor fixes function to
 * WriteInLog.
 */
namespace QuataVik
{
    /// <summary>
    /// Answer to WriteInLogRequest.
    /// </summary>
    public class WriteInLogAnswer
    {
        public WriteInLogAnswer()
        {
            function = FunctionId.FunctionId_WriteInLog;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
