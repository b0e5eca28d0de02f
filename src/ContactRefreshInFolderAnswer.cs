namespace QuataVik
{
    /// <summary>
    /// Answer to the refresh of the contacts of a folder.
    /// </summary>
    public class ContactRefreshInFolderAnswer
    {
        public ContactRefreshInFolderAnswer()
        {
            function = FunctionId.FunctionId_RefreshAllContactInFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
