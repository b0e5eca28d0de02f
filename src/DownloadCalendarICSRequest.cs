/// <summary>
/// Client≤‡Name◊÷∂Œ£∫DownloadCalendarICSRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Request to download a calendar item as an ICS file.
    /// </summary>
    public class DownloadCalendarICSRequest
    {
        public DownloadCalendarICSRequest()
        {
            // Fixed so the request always carries the download function id.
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
        /// «Î«Û’ﬂµƒ’À∫≈
        /// </summary>
        public string account { get; set; }

        public string itemId { get; set; }

        /// <summary>
        /// Local file path the ICS data is tied to.
        /// </summary>
        public string icsLocalPath { get; set; }
    }
}
