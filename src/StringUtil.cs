/*
 * Compares strings with null and empty treated as equal, so null against "" gives 0. Otherwise it
 * uses culture-sensitive String.Compare.
 */
using System;

namespace QuataVik
{
    public class StringUtil
    {
        public static int StringCompare(string left, string right)
        {
            if (string.IsNullOrEmpty(left) && string.IsNullOrEmpty(right))
            {
                return 0;
            }

            return String.Compare(left, right);
        }
    }
}
