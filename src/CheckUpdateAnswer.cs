/*
 * Data holder preset to FunctionId_CheckUpdate that reports an app name and version, an
 * AppUpdateStatus, free-text updateInfo and an error object.
 */
namespace QuataVik
{
    public class CheckUpdateAnswer
    {
        public CheckUpdateAnswer()
        {
            function = FunctionId.FunctionId_CheckUpdate;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string appName { get; set; }
        public string appVersion { get; set; }
        public AppUpdateStatus updateStatus { get; set; }
        public string updateInfo { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
