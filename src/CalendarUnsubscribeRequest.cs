/// <summary>
/// Client≤‡Name◊÷∂Œ£∫CalendarUnsubscribeRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Request to end a calendar subscription.
    /// </summary>
    public class CalendarUnsubscribeRequest
    {
        public CalendarUnsubscribeRequest()
        {
            // Fixed so the request always carries the unsubscribe function id.
            function = FunctionId.FunctionId_UnsubCalendar;
        }
        
        /// <summary>
        /// ¥˙¬Î±‡–¥ ±ª·◊‘∂Ø÷√∏≥÷µ
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±¥Ê‘⁄µƒ –≈∫≈∏≥÷µ£¨ÕºÕ®—∂”¶¥Œœ‡Õ¨
        /// </summary>
        public int packetId { get; set; }

        /// <summary>
        /// ‘§≤‚»°œ˚∂©‘ƒπ” ÷–µƒ«Î«ÛID
        /// </summary>
        public int packetIdSubscribe { get; set; }
    }
}
