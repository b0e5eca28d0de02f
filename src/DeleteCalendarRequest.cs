/// <summary>
/// Client≤‡Name◊÷∂Œ£∫DeleteCalendarRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Request to delete one calendar item for an account.
    /// </summary>
    public class DeleteCalendarRequest
    {
        public DeleteCalendarRequest()
        {
            // Fixed so the request always carries the delete function id.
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
        /// «Î«Û’ﬂµƒ’À∫≈
        /// </summary>
        public string account { get; set; }

        /// <summary>
        /// Identifies the item to delete.
        /// </summary>
        public string itemId { get; set; }
    }
}
