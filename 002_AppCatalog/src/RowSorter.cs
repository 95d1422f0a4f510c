/*
 * Orders rows by the field values of each filter entry in turn, so the first unequal field
 * decides, and falls back to Id2 when all are equal.
 */
using System.Collections.Generic;
using System.Threading;
using CymeNex.Database;

namespace App.Catalog
{
    internal class RowSorter : List<RecordEntry>, IComparer<RecordEntry>
    {
        private ViewFilterSet m_filterSet;
        private CancellationToken? m_cancellationToken;

        public RowSorter(ViewFilterSet filterSet, CancellationToken? cancellationToken)
        {
            m_filterSet = filterSet;
            m_cancellationToken = cancellationToken;
        }

        public int Compare(RecordEntry rowX, RecordEntry rowY)
        {
            // Cancellation is checked on every comparison, so a long sort stops with
            // OperationCanceledException.
            if (m_cancellationToken.HasValue)
            {
                m_cancellationToken.Value.ThrowIfCancellationRequested();
            }
            foreach (ViewFilterEntry entry in m_filterSet.Filters)
            {
                int result = CompareValues(rowX, rowY, entry);
                // Entries that are not pinned reverse their comparison: if X's value is lower, -1
                // becomes 1 and X sorts after Y.
                if (!entry.IsPinned)
                {
                    result *= -1;
                }
                if (result != 0)
                {
                    return result;
                }
            }
            return rowX.Id2.CompareTo(rowY.Id2);
        }

        private int CompareValues(RecordEntry rowX, RecordEntry rowY, ViewFilterEntry entry)
        {
            Value valueX = rowX.Values[entry.Field.ItemId];
            Value valueY = rowY.Values[entry.Field.ItemId];
            return valueX.CompareTo(valueY);
        }
    }
}
