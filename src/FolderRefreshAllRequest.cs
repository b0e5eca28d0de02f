namespace QuataVik
{
    /// <summary>
    /// Request for every folder of an account.
    /// </summary>
    public class FolderRefreshAllRequest
    {
        public FolderRefreshAllRequest()
        {
            function = FunctionId.FunctionId_RefreshAllFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
