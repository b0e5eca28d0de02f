/*
 * Data holder preset to FunctionId_SearchContact whose result is a list of full Contact objects,
 * null until set, beside an error object.
 */
using System.Collections.Generic;

namespace QuataVik
{
    public class SearchContactAnswer
    {
        public SearchContactAnswer()
        {
            function = FunctionId.FunctionId_SearchContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public List<Contact> contacts { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
