namespace QuataVik
{
    /// <summary>
    /// Request for the alternate sender addresses of an account.
    /// </summary>
    public class AlterMailListRequest
    {
        public AlterMailListRequest()
        {
            function = FunctionId.FunctionId_GetAlterMailList;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
    }
}
