namespace QuataVik
{
    /// <summary>
    /// Answer to the organization request.
    /// </summary>
    public class OrganizationAnswer
    {
        public OrganizationAnswer()
        {
            function = FunctionId.FunctionId_Organization;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
