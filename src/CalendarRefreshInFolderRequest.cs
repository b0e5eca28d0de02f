/*
 * Data holder preset to FunctionId_RefreshAllCalendarInFolder whose only other fields are a
 * packetId and an account string.
 */
namespace QuataVik
{
    public class CalendarRefreshInFolderRequest
    {
        public CalendarRefreshInFolderRequest()
        {
            function = FunctionId.FunctionId_RefreshAllCalendarInFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public string account { get; set; }
    }
}
