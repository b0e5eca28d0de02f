namespace QuataVik
{
    /// <summary>
    /// Request that starts the helper's SDK and gives it the add-in's log folder.
    /// </summary>
    public class InitRequest
    {
        public InitRequest()
        {
            function = FunctionId.FunctionId_InitSDK;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string logPath { get; set; }
    }
}
