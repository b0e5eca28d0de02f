using System.Collections.Generic;

namespace QuataVik
{
    public class CollectionUtil
    {
        /// <summary>
        /// A null collection counts as empty.
        /// </summary>
        public static bool IsEmpty<T>(ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
