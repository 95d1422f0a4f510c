/*
 * Compares rows by their FuzzyRowScorer score so that higher scores sort first, checking for
 * cancellation before scoring.
 */
using System.Collections.Generic;
using System.Threading;

namespace App.Catalog
{
    internal class ScoreComparer : IComparer<RecordEntry>
    {
        private FuzzyRowScorer m_scorer;
        private CancellationToken? m_cancellationToken;

        public ScoreComparer(FuzzyRowScorer scorer, CancellationToken? cancellationToken)
        {
            m_scorer = scorer;
            m_cancellationToken = cancellationToken;
        }

        public int Compare(RecordEntry x, RecordEntry y)
        {
            if (m_cancellationToken.HasValue)
            {
                m_cancellationToken.Value.ThrowIfCancellationRequested();
            }
            int scoreX = m_scorer.Score(x);
            int scoreY = m_scorer.Score(y);
            if (scoreX == scoreY)
            {
                return 0;
            }
            // A lower score for x returns 1, which puts x after y. Both scores are recomputed on
            // every call.
            if (scoreX < scoreY)
            {
                return 1;
            }
            return -1;
        }
    }
}
