/// <summary>
/// Client≤‡Name◊÷∂Œ£∫DeleteCalendarAnswer
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Answer to DeleteCalendarRequest; it shares that request's function id.
    /// </summary>
    public class DeleteCalendarAnswer
    {
        public DeleteCalendarAnswer()
        {
            // Same function id as the request, so the answer pairs with it.
            function = FunctionId.FunctionId_DeleteCalendar; 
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
        /// Set when the delete failed.
        /// </summary>
        public ErrorAnswer error { get; set; }
    }
}
