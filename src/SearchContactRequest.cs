/*
 * Data holder preset to FunctionId_SearchContact with a search term, a scope, a folder-type list,
 * a list of MapForJson string pairs, offset and length ints and a flat flag; the lists stay null
 * and the numbers zero unless set.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class SearchContactRequest
    {
        public SearchContactRequest()
        {
            function = FunctionId.FunctionId_SearchContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public string account { get; set; }
        public string searchTerm { get; set; }
        public BLContactSearchScope searchScope { get; set; }
        public List<BLFolderType> folderTypes { get; set; }
        public List<MapForJson<string, string>> extend { get; set; }
        public int offset { get; set; }
        public int length { get; set; }
        public bool flat { get; set; }
    }
}
