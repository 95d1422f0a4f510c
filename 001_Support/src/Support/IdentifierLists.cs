/*
 * Copies an identifier list and inserts an empty-id, empty-name item at index 0, without
 * re-sorting, so the blank choice stays first.
 */
using CymeNex.Database;
using System;
using System.Collections.Generic;

namespace Support
{
    internal static class IdentifierLists
    {
        public static IReadOnlyList<IdentifierListItem> WithEmptyFirst(IReadOnlyList<IdentifierListItem> items)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>(items);
            returnItems.Insert(0, new IdentifierListItem(Guid.Empty, ""));
            return returnItems;
        }
    }
}
