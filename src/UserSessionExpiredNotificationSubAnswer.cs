namespace QuataVik
{
    /// <summary>
    /// Push of a subscription to UserSessionExpiredNotificationSubRequest naming the signed-out account.
    /// </summary>
    public class UserSessionExpiredNotificationSubAnswer
    {
        public UserSessionExpiredNotificationSubAnswer()
        {
            function = FunctionId.FunctionId_SubUserSessionExpired;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string logoutAccount { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
