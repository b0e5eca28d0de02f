/*
 * Request and answer types for FunctionID_GetCompanyNavData, both with function preset by their
 * constructors. The request carries only an account. The answer holds a rootId and a flat list of
 * DepartmentInfo entries, each with its own id, name fields and a parentId, next to an error
 * object.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class CompanyNavDataRequest
    {
        public CompanyNavDataRequest()
        {
            function = FunctionId.FunctionID_GetCompanyNavData;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public string account { get; set; }
    }
    
    public class DepartmentInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string encName { get; set; }
        /// <summary>
        /// accountNum is 0 unless assigned.
        /// </summary>
        public int accountNum { get; set; }
        public string parentId { get; set; }
    }
    
    public class CompanyNavDataAnswer
    {
        public CompanyNavDataAnswer()
        {
            function = FunctionId.FunctionID_GetCompanyNavData;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public string rootId { get; set; }
        public List<DepartmentInfo> departmentInfoList { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
