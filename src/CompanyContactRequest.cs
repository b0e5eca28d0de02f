/*
 * Request and answer types for FunctionId_GetCompanyContact, plus the CompanyContact record the
 * answer returns. The request names an account and a searchEmail. The answer carries at most one
 * CompanyContact, null unless set, next to an error object. Both constructors preset function, so
 * it need not be set by hand.
 */
namespace QuataVik
{
    public class CompanyContactRequest
    {
        public CompanyContactRequest()
        {
            function = FunctionId.FunctionId_GetCompanyContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public string account { get; set; }
        public string searchEmail { get; set; }
    }
    /// <summary>
    /// Plain record of string fields with no constructor, so every field starts null.
    /// </summary>
    public class CompanyContact
    {
        public string workNo { get; set; }
        public string jobTitle { get; set; }
        public string email { get; set; }
        public string departmentName { get; set; }
        public string departmentId { get; set; }
        public string nickName { get; set; }
        public string name { get; set; }
        public string indirectPhone { get; set; }
        public string companyName { get; set; }
        public string mobile { get; set; }
    }
    
    public class CompanyContactAnswer
    {
        public CompanyContactAnswer()
        {
            function = FunctionId.FunctionId_GetCompanyContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public CompanyContact companyContact { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
