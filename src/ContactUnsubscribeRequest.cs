/// <summary>
/// Client≤‡Name◊÷∂Œ£∫ContactUnsubscribeRequest
/// </summary>
namespace QuataVik
{
    /// <summary>
    /// Request to end a contact subscription.
    /// </summary>
    public class ContactUnsubscribeRequest
    {
        public ContactUnsubscribeRequest()
        {
            // Fixed so the request always carries the contact unsubscribe function id.
            function = FunctionId.FunctionId_UnsubContact;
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
