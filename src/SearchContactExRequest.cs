/*
 * Defines the request for FunctionId_SearchContactEx and the result unit its answer lists. A unit
 * holds name and email strings, a SearchContactExUnitType, and department and job title fields.
 * The request carries searchTerm, an int length and onlyOrganization, which default to 0 and
 * false.
 */
namespace QuataVik
{
    public class SearchContactExUnit
    {
        public string displayName { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public SearchContactExUnitType type { get; set; }

        public string departmentName { get; set; }
        public string jobTitle { get; set; }
    }
    
    public class SearchContactExRequest
    {
        public SearchContactExRequest()
        {
            function = FunctionId.FunctionId_SearchContactEx;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public string searchTerm { get; set; }
        public int length { get; set; }
        public bool onlyOrganization { get; set; }
    }
}
