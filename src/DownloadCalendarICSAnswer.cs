/// <summary>
/// Client≤‡Name◊÷∂Œ£∫DownloadCalendarICSAnswer
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Answer to DownloadCalendarICSRequest; it shares that request's function id.
    /// </summary>
    public class DownloadCalendarICSAnswer
    {
        public DownloadCalendarICSAnswer()
        {
            // Same function id as the request, so the answer pairs with it.
            function = FunctionId.FunctionId_DownloadCalendarICS; 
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
        /// Set when the download failed.
        /// </summary>
        public ErrorAnswer error { get; set; }
    }
}
