namespace QuataVik
{
    /// <summary>
    /// Request to end a session-expired subscription; packetIdSubscribe is the subscription's id.
    /// </summary>
    public class UserSessionExpiredNotificationUnsubRequest
    {
        public UserSessionExpiredNotificationUnsubRequest()
        {
            function = FunctionId.FunctionId_UnsubUserSessionExpired;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public int packetIdSubscribe { get; set; }
    }
}
