namespace QuataVik
{
    /// <summary>
    /// Request to be told when the service has run a full sync of an account.
    /// </summary>
    public class FullSyncNotificationSubRequest
    {
        public FullSyncNotificationSubRequest()
        {
            function = FunctionId.FunctionId_SubFullSyncNotify;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
