namespace QuataVik
{
    /// <summary>
    /// Error carried by an answer; a null error means success.
    /// </summary>
    public class ErrorAnswer
    {
        public ErrorType errorId { get; set; }
        public string errorMsg { get; set; }
    }
}
