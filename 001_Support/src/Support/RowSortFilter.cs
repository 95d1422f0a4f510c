using System.Collections.Generic;
using System.Threading;
using CymeNex.Database;

namespace Support
{
    /// <summary>
    /// A class for search criteria of "similar rows".
    /// </summary>
    public abstract class RowSortFilter
    {
        /// <summary>
        /// Function to test if a row has a value within range of other rows of the table.
        /// </summary>
        public abstract bool IncludesRow(Row p0);

        /// <summary>
        /// Create a comparer that orders rows for this filter.
        /// </summary>
        public abstract IComparer<Row> CreateComparer(CancellationToken? p0);
    }
}
