namespace QuataVik
{
    /// <summary>
    /// Request to append a line of the add-in's trace to the helper's log.
    /// </summary>
    public class WriteInLogRequest
    {
        public WriteInLogRequest()
        {
            function = FunctionId.FunctionId_WriteInLog;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string message { get; set; }
    }
}
