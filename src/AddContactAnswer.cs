/*
 * Data holder whose constructor presets function to FunctionId_AddContact; packetId, rid, itemId
 * and error stay at defaults until assigned.
 */
namespace QuataVik
{
    public class AddContactAnswer
    {
        public AddContactAnswer()
        {
            function = FunctionId.FunctionId_AddContact;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }
        public ulong rid { get; set; }
        public string itemId { get; set; }
        public ErrorAnswer error { get; set; }
    }
}
