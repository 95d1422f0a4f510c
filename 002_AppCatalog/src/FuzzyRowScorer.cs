/*
 * Scores how alike a row is to a reference row by comparing normalized short-text values and
 * list-reference stored values, with separate weights for exact text, partial text and equal
 * reference values. IsMatch compares the score with a threshold. CreateComparer sorts rows with
 * ScoreComparer, which rescores both rows on every comparison. Without a reference row, every
 * score is 0.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace App.Catalog
{
    internal class FuzzyRowScorer : RowScorer
    {
        private RecordEntry m_reference;
        private IReadOnlyList<IdentifiedName> m_textFields;
        private IReadOnlyList<IdentifiedName> m_linkFields;

        /// <summary>
        /// The default weights are 1 for an equal reference value, 4 for partial text and 6 for
        /// exact text. The threshold is the option set's retention count, or int.MaxValue without a
        /// reference, in which case every row matches.
        /// </summary>
        public FuzzyRowScorer(RecordEntry reference)
            : this(reference, 1, 4, 6, reference == null ? int.MaxValue : reference.Table.Proxy.Settings.GetOptionSet().RetentionCount)
        {
        }

        public override bool IsMatch(RecordEntry row)
        {
            return Score(row) < Threshold;
        }

        public override IComparer<RecordEntry> CreateComparer(CancellationToken? cancellationToken)
        {
            return new ScoreComparer(this, cancellationToken);
        }

        internal FuzzyRowScorer(RecordEntry reference, int codeWeight, int partialWeight, int exactWeight, int threshold)
        {
            m_reference = reference;
            CodeWeight = codeWeight;
            PartialWeight = partialWeight;
            ExactWeight = exactWeight;
            Threshold = threshold;
            // With no reference, the field lists are left empty, and Score returns 0 before
            // reading them.
            if (m_reference == null)
            {
                m_textFields = new List<IdentifiedName>();
                m_linkFields = new List<IdentifiedName>();
                return;
            }
            Record record = m_reference.Table;
            m_textFields = record.GetFieldsOfType(typeof(ShortTextField), Guid.Empty);
            m_linkFields = record.GetFieldsOfType(typeof(ListReferenceField), Guid.Empty);
        }

        internal int CodeWeight { get; private set; }

        internal int PartialWeight { get; private set; }

        internal int ExactWeight { get; private set; }

        internal int Threshold { get; private set; }

        internal int Score(RecordEntry row)
        {
            if (m_reference == null)
            {
                return 0;
            }
            Record record = row.Table;
            int score = 0;
            TextNormalizer normalizer = new TextNormalizer();
            // Reference texts are normalized once per call and looked up by field id, while each
            // row text is normalized again for every reference field.
            Dictionary<Guid, string> referenceTexts = new Dictionary<Guid, string>();
            foreach (IdentifiedName textField in m_textFields)
            {
                referenceTexts.Add(textField.Id, normalizer.Normalize(m_reference.Values[textField.Id].EditValueLatest));
            }
            foreach (FieldRecord field in record.GetFields(false))
            {
                // Every short-text field of the row is compared with every short-text field of the
                // reference, not only the field with the same id, so each pair can add weight.
                if (field.CurrentLink is ShortTextField)
                {
                    foreach (IdentifiedName textField in m_textFields)
                    {
                        string referenceText = referenceTexts[textField.Id];
                        string rowText = normalizer.Normalize(row.Values[field.ItemId].EditValueLatest);
                        // Empty values never score. Example: reference "ab12" and row "ab12x" are
                        // not equal, and the row text does not fit inside the reference. The
                        // reference (length 4, over 2) is inside the row text, so this adds
                        // PartialWeight, 4 by default. Equal texts add ExactWeight, 6.
                        if (referenceText != "" && rowText != "")
                        {
                            if (referenceText == rowText)
                            {
                                score += ExactWeight;
                            }
                            else if (rowText.Length > 2 && referenceText.Contains(rowText))
                            {
                                score += PartialWeight;
                            }
                            else if (referenceText.Length > 2 && rowText.Contains(referenceText))
                            {
                                score += PartialWeight;
                            }
                        }
                    }
                    continue;
                }
                if (field.CurrentLink is ListReferenceField)
                {
                    foreach (IdentifiedName linkField in m_linkFields)
                    {
                        string referenceValue = m_reference.Values[linkField.Id].StoredValueLatest;
                        string rowValue = row.Values[field.ItemId].StoredValueLatest;
                        // Values are compared as plain strings, and each equal non-empty pair adds
                        // CodeWeight.
                        if (referenceValue != "" && rowValue != "" && referenceValue == rowValue)
                        {
                            score += CodeWeight;
                        }
                    }
                }
            }
            return score;
        }
    }
}
