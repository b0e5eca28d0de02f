namespace QuataVik
{
    /// <summary>
    /// One calendar event of the service: itemId is its UID, and folderId with folderRid name the
    /// server folder that holds it.
    /// </summary>
    public class Calendar
    {
        public ulong rid { get; set; }
        public string itemId { get; set; }
        public string folderId { get; set; }
        public ulong folderRid { get; set; }
    }
}
