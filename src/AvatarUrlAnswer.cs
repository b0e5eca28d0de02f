namespace QuataVik
{
    /// <summary>
    /// Answer to the avatar address request.
    /// </summary>
    public class AvatarUrlAnswer
    {
        public AvatarUrlAnswer()
        {
            function = FunctionId.FunctionId_GetAvatarUrl;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
