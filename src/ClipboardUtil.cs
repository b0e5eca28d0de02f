/*
 * Snapshots every clipboard format into a format-to-data map and later rebuilds a data object from
 * such a map, so a caller can save the clipboard, use it, then put it back.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuataVik
{
    public class ClipboardUtil
    {
        /// <summary>
        /// Every format on the clipboard with its data, so it can be put back later.
        /// </summary>
        public static IDictionary<string, object> GetClipboardData()
        {
            var data = new Dictionary<string, object>();
            IDataObject dataObject = Clipboard.GetDataObject();
            // With no data object on the clipboard the map comes back empty.
            if (dataObject != null)
            {
                foreach (string format in dataObject.GetFormats())
                {
                    data[format] = dataObject.GetData(format);
                }
            }
            return data;
        }

        public static void SetClipboardData(IDictionary<string, object> data)
        {
            var dataObject = new DataObject();
            foreach (var pair in data)
            {
                dataObject.SetData(pair.Key, pair.Value);
            }
            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, true);
        }
    }
}
