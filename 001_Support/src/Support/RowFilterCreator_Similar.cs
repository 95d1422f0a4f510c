using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    /// <summary>
    /// Lower-cases the text and keeps only ASCII letters and digits. For example, "Blue-Car 2"
    /// becomes "bluecar2".
    /// </summary>
    internal class TextNormalizer
    {
        public string Normalize(string initialValue)
        {
            if (initialValue == "")
                return "";

            builder.Clear();
            for (int i = 0; i < initialValue.Length; i++)
            {
                char c = char.ToLower(initialValue[i]);
                if (((c >= 'a') && (c <= 'z')) || ((c >= '0') && (c <= '9'))) // 0 - 9, A - Z, a - z are the only characters we care about
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The builder is reused between calls, so one instance must not be used from two threads
        /// at once.
        /// </summary>
        private StringBuilder builder = new StringBuilder();
    }

    internal class SimilarityRowFilter : RowSortFilter
    {
        private Row target;
        private IReadOnlyList<IdentifierListItem> textFields;
        private IReadOnlyList<IdentifierListItem> referenceFields;
        private int dayWeight;
        private int textContainsWeight;
        private int textEqualWeight;
        private int threshold;

        /// <summary>
        /// Constructor to create a default set of comparison values.
        /// </summary>
        public SimilarityRowFilter(Row row)
            : this(row, 1, 4, 6, row == null ? int.MaxValue : row.ParentTable.AssociatedStorage.Storage.GetSyncContext().ColumnCount)
        { }

        /// <summary>
        /// A row is left out while its score is below Threshold. For example, with a threshold
        /// of 5, a row scoring 6 from one exact text match is kept.
        /// </summary>
        public override bool ExcludesRow(Row value)
        { return ScoreRow(value) < Threshold; }

        public override IComparer<Row> GetRowComparer(CancellationToken? cancellationToken)
        { return new RelevanceComparer(this, cancellationToken); }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="target">The row to which this row sorter will measure the other rows' similarity to.</param>
        /// <param name="ReferenceFactor">The multiplier for each field that is matched exactly.</param>
        /// <param name="TextFactor">The multiplier for each field is bigger (and contains a string match) to the target (or vice versa).</param>
        /// <param name="TextEqualFactor">The multiplier for each field that matches excatly case insensitive.</param>
        /// <param name="CutoffValue">The value threshold which must be met for any given row to be returned.</param>
        internal SimilarityRowFilter(Row target, int ReferenceFactor, int TextFactor, int TextEqualFactor, int CutoffValue)
        {
            this.target = target;
            DayWeight = ReferenceFactor;
            TextContainsWeight = TextFactor;
            TextEqualWeight = TextEqualFactor;
            Threshold = CutoffValue;

            // With no target there are no fields to compare, and ScoreRow returns 0 for every row.
            if (this.target == null)
            {
                textFields = new List<IdentifierListItem>();
                referenceFields = new List<IdentifierListItem>();
            }
            else
            {
                Table t = this.target.ParentTable;
                textFields = t.GetFieldsOfDefinitionType(typeof(FieldDefinition_Text), Guid.Empty);
                referenceFields = t.GetFieldsOfDefinitionType(typeof(FieldDefinition_Reference), Guid.Empty);
            }
        }

        /// <summary>
        /// The minimum value for a Row that is to be accepted as "similar" to the comparison Row.
        /// </summary>
        internal int Threshold
        {
            get { return threshold; }
            private set { threshold = value; }
        }

        /// <summary>
        /// The factor per Reference Field that is accepted as "similar" to the comparison Row.
        /// </summary>
        internal int DayWeight
        {
            get { return dayWeight; }
            private set { dayWeight = value; }
        }

        /// <summary>
        /// The factor per Text Field that is accepted as "similar" to the comparison Row.
        /// </summary>
        internal int TextContainsWeight
        {
            get { return textContainsWeight; }
            private set { textContainsWeight = value; }
        }

        /// <summary>
        /// The factor per Text Field that is exactly equal as "similar" to the comparison Row.
        /// </summary>
        internal int TextEqualWeight
        {
            get { return textEqualWeight; }
            private set { textEqualWeight = value; }
        }

        internal int ScoreRow(Row row)
        {
            if (target == null)
                return 0;

            Table t = row.ParentTable;

            int back = 0;

            TextNormalizer gf = new TextNormalizer();
            // The target's normalized text is worked out once per call, not once per field pair.
            Dictionary<Guid, string> TextConversion = new Dictionary<Guid, string>();
            foreach (IdentifierListItem Field in textFields)
                TextConversion.Add(Field.Id, gf.Normalize(target.Values[Field.Id].EditValueLatest));

            // Each text field of the scored row is compared with every text field of the target,
            // not only the field of the same Id. One matching word can therefore add weight
            // several times.
            foreach (Field f in t.GetTableFields(false))
            {
                if (f.FieldDefinition is FieldDefinition_Text)
                {
                    foreach (IdentifierListItem Field in textFields)
                    {
                        string buffer1 = TextConversion[Field.Id];
                        string buffer2 = gf.Normalize(row.Values[f.Id].EditValueLatest);
                        // Empty normalized text never scores, so blank fields and fields with only
                        // punctuation add nothing.
                        if ((buffer1 != "") && (buffer2 != ""))
                        {
                            // An exact match scores TextEqualWeight. Otherwise, containment either
                            // way scores TextContainsWeight when the contained text is longer than
                            // 2 characters. For example, "bluecar" against "car" gives +4, while
                            // "bluecar" against "bl" gives 0.
                            if (buffer1 == buffer2)
                                back += TextEqualWeight;
                            else if ((buffer2.Length > 2) && (buffer1.Contains(buffer2)))
                                back += TextContainsWeight;
                            else if ((buffer1.Length > 2) && (buffer2.Contains(buffer1)))
                                back += TextContainsWeight;
                        }
                    }
                }
                else if (f.FieldDefinition is FieldDefinition_Reference)
                {
                    foreach (IdentifierListItem Field in referenceFields)
                    {
                        string buffer1 = target.Values[Field.Id].StoredValueLatest;
                        string buffer2 = row.Values[f.Id].StoredValueLatest;
                        // References count only when both stored values are non-empty and
                        // identical.
                        if ((buffer1 != "") && (buffer2 != "") && (buffer1 == buffer2))
                            back += DayWeight;
                    }
                }
            }
            return back;
        }
    }
}
