/*
 * Holds the map from local contact IDs to server contact IDs, and the fixed file under the
 * ClickOnce directory where it is kept.
 */
using System.Collections.Generic;

namespace QuataVik
{

    /*
     * 联系人关联关系信息，保存本地联系人ID和服务器联系人ID的映射
     */
    public class ContactRelationshipInfo
    {
        // 存放文件的路径
        public static string Path;
        static ContactRelationshipInfo()
        {
            // Set once, on first use of the class.
            Path = ThisAddIn.GetClickOnceDirectory() + "\\contactRelationship.dat";
        }
    }

    public class ContactRelationship
    {
        public Dictionary<string, string> LocalIDToServer {get; set;}
    }
}
