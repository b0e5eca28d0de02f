namespace QuataVik
{
    /// <summary>
    /// Answer to FeedbackRequest; upload tells whether the files were taken.
    /// </summary>
    public class FeedbackAnswer
    {
        public FeedbackAnswer()
        {
            function = FunctionId.FunctionId_Feedback;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public bool upload { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
