/// <summary>
/// Client≤‡Name◊÷∂Œ£∫UpdateCalendarICSRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Request to update a calendar item from an ICS file.
    /// </summary>
    public class UpdateCalendarICSRequest
    {
        public UpdateCalendarICSRequest()
        {
            // Fixed so the request always carries the update function id.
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
        /// «Î«Û’ﬂµƒ’À∫≈
        /// </summary>
        public string account { get; set; }

        public string itemId { get; set; }

        /// <summary>
        /// Local ICS file path used for the update.
        /// </summary>
        public string icsLocalPath { get; set; }
    }
}
