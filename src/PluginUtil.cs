/*
 * Removes the add-in's bracketed version tag, and anything after it, from an update message.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using Microsoft.Office.Tools.Outlook;
using System.Windows.Forms;
using Exception = System.Exception;

namespace QuataVik
{
    public class PluginUtil
    {
        public static string GetUpdateInfo(string message)
        {
            string app = string.Format("[{0}]", ThisAddIn.GetAddInVersion());
            // Cuts at the last tag: with version 1.0, "Notes[1.0]x" gives "Notes". A message
            // without the tag comes back unchanged.
            int endIndex = message.LastIndexOf(app);
            if (endIndex != -1)
            {
                return message.Substring(0, endIndex);
            }
            return message;
        }
    }
}
