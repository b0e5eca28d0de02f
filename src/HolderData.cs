/*
 * Pairs an Outlook folder and its items with a server folder and a sync-init flag.
 */
using Microsoft.Office.Interop.Outlook;

namespace QuataVik
{
    public class HolderData
    {
        public MAPIFolder _FolderFromOutlook;
        public Items _ItemsFromOutlook;
        public Folder _FolderFromServer;
        public bool _SyncInitAlready;
    }
}
