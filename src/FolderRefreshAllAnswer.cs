using System.Collections.Generic;

namespace QuataVik
{
    /// <summary>
    /// Answer to FolderRefreshAllRequest with the account's calendar folders.
    /// </summary>
    public class FolderRefreshAllAnswer
    {
        public FolderRefreshAllAnswer()
        {
            function = FunctionId.FunctionId_RefreshAllFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public List<Folder> calendarFolders { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
