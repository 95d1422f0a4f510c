/*
 * Base for row scorers: a match test on one row, and a comparer, optionally cancellable, for
 * ordering rows.
 */
using System.Collections.Generic;
using System.Threading;

namespace App.Catalog
{
    internal abstract class RowScorer
    {
        public abstract bool IsMatch(RecordEntry row);

        public abstract IComparer<RecordEntry> CreateComparer(CancellationToken? cancellationToken);

        protected RowScorer()
        {
        }
    }
}
