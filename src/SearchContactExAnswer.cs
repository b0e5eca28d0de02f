/*
 * Data holder preset to FunctionId_SearchContactEx that returns SearchContactExUnit entries rather
 * than full contacts; Contact's constructor can turn a unit into a Contact, keeping three of its
 * fields.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class SearchContactExAnswer
    {
        public SearchContactExAnswer()
        {
            function = FunctionId.FunctionId_SearchContactEx;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public List<SearchContactExUnit> searchItems { get; set; }
        public ErrorAnswer error { get; set; }
    }
}
