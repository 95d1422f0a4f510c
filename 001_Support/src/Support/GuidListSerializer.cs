/*
 * Converts an ordered list of GUIDs to one delimited string and back again, using the same GUID
 * format string in both directions.
 */
using System;
using System.Collections.Generic;

namespace Support
{
    internal class GuidListSerializer
    {
        public static string Join(IReadOnlyList<Guid> guidsInOrder)
        {
            string returnString = "";
            foreach (Guid guid in guidsInOrder)
            {
                if (returnString == "")
                {
                    returnString += guid.ToString(StringTable.GetString(8457));
                }
                else
                {
                    returnString += StringTable.GetString(31400) + guid.ToString(StringTable.GetString(8457));
                }
            }

            return returnString;
        }

        public static IReadOnlyList<Guid> Split(string rawPropertyString)
        {
            // Empty entries are dropped, so an empty string gives an empty list. An entry that
            // does not match the format makes ParseExact throw FormatException.
            string[] guidStringsInOrder = rawPropertyString.Split(_propertyDelimeter, StringSplitOptions.RemoveEmptyEntries);
            List<Guid> guidsInOrder = new List<Guid>();
            foreach (string guidString in guidStringsInOrder)
            {
                guidsInOrder.Add(Guid.ParseExact(guidString, StringTable.GetString(8457)));
            }

            return guidsInOrder;
        }

        private static readonly char[] _propertyDelimeter = new char[] { ';' };

    }

}
