namespace QuataVik
{
    /// <summary>
    /// Push of a subscription to FullSyncNotificationSubRequest naming the synced account.
    /// </summary>
    public class FullSyncNotificationSubAnswer
    {
        public FullSyncNotificationSubAnswer()
        {
            function = FunctionId.FunctionId_SubFullSyncNotify;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string syncAccount { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
