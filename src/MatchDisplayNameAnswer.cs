namespace QuataVik
{
    /// <summary>
    /// Answer to the display name request.
    /// </summary>
    public class MatchDisplayNameAnswer
    {
        public MatchDisplayNameAnswer()
        {
            function = FunctionId.FunctionId_GetContactDisplayName;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
