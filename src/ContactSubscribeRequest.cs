/// <summary>
/// Client≤‡Name◊÷∂Œ£∫ContactSubscribeRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Preset to FunctionId_SubContact; the caller sets the account, the folder as both folderName
    /// and folderRid, and contactComplete, which otherwise stay null, 0 and false.
    /// </summary>
    public class ContactSubscribeRequest
    {
        public ContactSubscribeRequest()
        {
            function = FunctionId.FunctionId_SubContact;
        }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±ª·◊‘∂Ø÷√∏≥÷µ
        /// </summary>
        public FunctionId function { get; set; }

        /// <summary>
        /// ¥˙¬Î±‡–¥ ±¥Ê‘⁄µƒ –≈∫≈∏≥÷µ£¨ÕºÕ®—∂”¶¥Œœ‡Õ¨
        /// </summary>
        public int packetId { get; set; }

        public string account { get; set; }
        public string folderName { get; set; }
        public ulong folderRid { get; set; }
        public bool contactComplete { get; set; }
    }
}
