/*
 * Holds a folder subscription's outcome; the constructor fixes function to FunctionId_SubFolder,
 * leaving packetId and error unset until assigned.
 */
namespace QuataVik
{
    /// <summary>
    /// Answer to a folder subscription.
    /// </summary>
    public class FolderSubscribeAnswer
    {
        public FolderSubscribeAnswer()
        {
            function = FunctionId.FunctionId_SubFolder;
        }

        public FunctionId function { get; set; }

        public int packetId { get; set; }

        public ErrorAnswer error { get; set; }
    }
}
