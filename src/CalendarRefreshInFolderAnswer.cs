/*
 * Data holder preset to FunctionId_RefreshAllCalendarInFolder, carrying a folderId, a packetId and
 * an error object, all set outside the constructor.
 */
namespace QuataVik
{
    public class CalendarRefreshInFolderAnswer
    {
        public CalendarRefreshInFolderAnswer()
        {
            function = FunctionId.FunctionId_RefreshAllCalendarInFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        
        public string folderId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
