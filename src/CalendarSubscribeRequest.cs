namespace QuataVik
{
    /// <summary>
    /// Request to subscribe to the calendars of an account.
    /// </summary>
    public class CalendarSubscribeRequest
    {
        public CalendarSubscribeRequest()
        {
            function = FunctionId.FunctionId_SubCalendar;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
