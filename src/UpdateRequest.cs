namespace QuataVik
{
    /// <summary>
    /// Request that the helper installs the latest version of the add-in.
    /// </summary>
    public class UpdateRequest
    {
        public UpdateRequest()
        {
            function = FunctionId.FunctionId_Update;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
