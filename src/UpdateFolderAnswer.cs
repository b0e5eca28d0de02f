namespace QuataVik
{
    /// <summary>
    /// Answer to the folder update request.
    /// </summary>
    public class UpdateFolderAnswer
    {
        public UpdateFolderAnswer()
        {
            function = FunctionId.FunctionId_UpdateFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
