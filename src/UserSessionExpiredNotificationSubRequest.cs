namespace QuataVik
{
    /// <summary>
    /// Request to be told when the session of an account has expired.
    /// </summary>
    public class UserSessionExpiredNotificationSubRequest
    {
        public UserSessionExpiredNotificationSubRequest()
        {
            function = FunctionId.FunctionId_SubUserSessionExpired;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
