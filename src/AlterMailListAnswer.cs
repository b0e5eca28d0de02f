using System.Collections.Generic;

namespace QuataVik
{
    /// <summary>
    /// One alternate address the account may send as.
    /// </summary>
    public class MailListUnit
    {
        public string alterMail { get; set; }
    }

    /// <summary>
    /// Answer to AlterMailListRequest.
    /// </summary>
    public class AlterMailListAnswer
    {
        public AlterMailListAnswer()
        {
            function = FunctionId.FunctionId_GetAlterMailList;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public List<MailListUnit> mailList { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
