namespace QuataVik
{
    /// <summary>
    /// One folder of the service; calendar folders other than the default are shared ones.
    /// </summary>
    public class Folder
    {
        public string folderId { get; set; }
        public ulong rid { get; set; }
        public string name { get; set; }
        public BLFolderType type { get; set; }
    }
}
