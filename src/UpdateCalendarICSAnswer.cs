/// <summary>
/// Client≤‡Name◊÷∂Œ£∫UpdateCalendarICSAnswer
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Answer to UpdateCalendarICSRequest, echoing the item id of the request.
    /// </summary>
    public class UpdateCalendarICSAnswer
    {
        public UpdateCalendarICSAnswer()
        {
            // Same function id as the request, so the answer pairs with it.
            function = FunctionId.FunctionId_UpdateCalendarICS; 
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
        /// «Î«Û π”√µƒID
        /// </summary>
        public string itemId { get; set; }
        
        /// <summary>
        /// Set when the update failed.
        /// </summary>
        public ErrorAnswer error { get; set; }
    }
}
