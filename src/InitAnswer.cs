namespace QuataVik
{
    /// <summary>
    /// Answer to InitRequest naming the account the helper is signed in with, empty when none.
    /// </summary>
    public class InitAnswer
    {
        public InitAnswer()
        {
            function = FunctionId.FunctionId_InitSDK;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
