namespace QuataVik
{
    /// <summary>
    /// Answer to UpdateRequest once the update has run.
    /// </summary>
    public class UpdateAnswer
    {
        public UpdateAnswer()
        {
            function = FunctionId.FunctionId_Update;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
