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
        /// Function to test if a row is left out of the rows shown.
        /// </summary>
        public abstract bool ExcludesRow(Row p0);

        /// <summary>
        /// Create a comparer that orders rows for this filter.
        /// </summary>
        public abstract IComparer<Row> GetRowComparer(CancellationToken? p0);
    }
}
