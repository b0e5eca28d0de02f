namespace QuataVik
{
    /// <summary>
    /// Request to upload a feedback text with the zip of the add-in's logs.
    /// </summary>
    public class FeedbackRequest
    {
        public FeedbackRequest()
        {
            function = FunctionId.FunctionId_Feedback;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public string filePath { get; set; }
        public string content { get; set; }
    }
}
