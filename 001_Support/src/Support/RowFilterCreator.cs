/*
 * Provides two row orderings for sorting. ViewRowList compares rows column by column in the order
 * of the view's columns, and RelevanceComparer ranks rows by the similarity score from
 * SimilarityRowFilter. Both check an optional cancellation token on every comparison, so a sort in
 * progress stops by throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CymeNex.Database;
using CymeNex.Design.View;

namespace Support
{
    /// <summary>
    /// A row sorter that can be canceled midway through.
    /// </summary>
    internal class ViewRowList : List<Row>, IComparer<Row>
    {
        private View view;
        private CancellationToken? cancellationToken;

        public ViewRowList(View view, CancellationToken? cancellationToken)
        {
            this.view = view;
            this.cancellationToken = cancellationToken;
        }

        public int Compare(Row rowX, Row rowY)
        {
            // When cancellation is requested, the exception leaves the comparison and ends the
            // whole sort.
            if (cancellationToken != null)
                cancellationToken.Value.ThrowIfCancellationRequested();

            foreach (ViewColumn vc in view.ViewColumns)
            {
                int retVal = CompareColumn(rowX, rowY, vc);
                // Each column has its own direction; a result of 1 on a descending column becomes
                // -1.
                if (!vc.SortAscending)
                    retVal *= -1;
                if (retVal != 0)
                    return retVal;
            }
            // When every column ties, rows are ordered by Id.
            return rowX.Id.CompareTo(rowY.Id);
        }

        private int CompareColumn(Row rowX, Row rowY, ViewColumn vc)
        {
            Value valX = rowX.Values[vc.Field.Id];
            Value valY = rowY.Values[vc.Field.Id];
            return valX.CompareTo(valY);
        }
    }

    /// <summary>
    /// A row sorter that orders rows based on how similar they are to a target row.
    /// </summary>
    internal class RelevanceComparer : IComparer<Row>
    {
        private SimilarityRowFilter filter;
        private CancellationToken? cancellationToken;

        public RelevanceComparer(SimilarityRowFilter options, CancellationToken? cancellationToken)
        {
            filter = options;
            this.cancellationToken = cancellationToken;
        }

        public int Compare(Row x, Row y)
        {
            if (cancellationToken != null)
                cancellationToken.Value.ThrowIfCancellationRequested();

            // Both scores are recomputed on every comparison, not cached.
            int lhs = filter.ScoreRow(x);
            int rhs = filter.ScoreRow(y);

            if (lhs == rhs)
                return 0; // (Fast exit).
            // A higher score sorts first: scores 10 and 6 return -1, putting x before y.
            if (lhs < rhs)
                return 1;
            else
                return -1;
        }
    }
}
