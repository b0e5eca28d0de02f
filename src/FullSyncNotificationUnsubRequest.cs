namespace QuataVik
{
    /// <summary>
    /// Request to end a full-sync subscription; packetIdSubscribe is the subscription's id.
    /// </summary>
    public class FullSyncNotificationUnsubRequest
    {
        public FullSyncNotificationUnsubRequest()
        {
            function = FunctionId.FunctionId_UnsubFullSyncNotify;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public int packetIdSubscribe { get; set; }
    }
}
