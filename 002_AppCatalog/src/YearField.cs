using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// A calculated field that shows the year of a date field
    /// </summary>
    internal class YearField : CalculatedFieldBase
    {
        /// <summary>
        /// The type id of this field definition
        /// </summary>
        internal static readonly Guid YearTypeId = new Guid(ResourceStrings.Get(9853));
        /// <summary>
        /// The reference role of the date field
        /// </summary>
        internal static readonly Guid SourceRoleId = new Guid(ResourceStrings.Get(8600));

        /// <summary>
        /// The date field the year is taken from
        /// </summary>
        private FieldRecord source;

        /// <summary>
        /// The saved type id that selects this field kind when a definition is loaded.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return YearTypeId;
            }
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(9935);
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(9957);
            }
        }

        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                // Holds only the role that is set, so a field loaded without its source saves no
                // pair.
                List<GuidPair> pairs = new List<GuidPair>(1);
                if (source != null)
                    pairs.Add(new GuidPair(SourceRoleId, source.ItemId));
                return pairs;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                return new List<FieldOptionDescriptor>(1)
                {
                    new FieldOptionDescriptor(ResourceStrings.Get(9746), SourceRoleId, source == null ? Guid.Empty : source.ItemId)
                };
            }
        }

        /// <summary>
        /// The integer field used to present the year
        /// </summary>
        private IntegerFieldDefinition integerField = new IntegerFieldDefinition();

        /// <summary>
        /// Initializes this <see cref="YearField" /> object.
        /// </summary>
        /// <param name="sourceField">The date field the year is taken from.</param>
        public YearField(FieldRecord sourceField)
        {
            source = sourceField;
            EnsureConstraints();
        }

        /// <summary>
        /// Creates the field from its saved references.
        /// </summary>
        /// <param name="session">The session that holds the referenced fields.</param>
        /// <param name="references">The saved references.</param>
        /// <param name="skipConstraints">if set to <c>true</c>, the constraints are not checked.</param>
        internal YearField(DataSession session, IEnumerable<GuidPair> references, bool skipConstraints = false)
        {
            // Only the date role is known; any other saved pair stops loading with an exception.
            foreach (GuidPair reference in references)
            {
                if (reference.First == SourceRoleId)
                    source = session.FindDefinition(reference.Second);
                else
                    throw new ApplicationException(FallbackText);
            }
            // Skipping the check lets a definition whose date field cannot be found still load.
            if (!skipConstraints)
                EnsureConstraints();
        }

        /// <summary>
        /// Ensures the date field is set.
        /// </summary>
        private void EnsureConstraints()
        {
            if (source == null)
                throw new UnlicensedException(ResourceStrings.Get(9767));
        }

        /// <summary>
        /// Gets the date field the year is taken from
        /// </summary>
        public FieldRecord Source
        {
            get
            {
                return source;
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Descending;
            }
        }

        internal override string RenderValue(IRecordMeta record, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            if (source == null)
                return "";
            // A source without the date flag renders a message naming it instead of a year.
            if ((source.CurrentLink.FieldFlags & AccessFlags.Date) == 0)
                return ResourceStrings.Get(9785) + source.DisplayName + ResourceStrings.Get(9810);
            // The date is read as the source field's text and parsed with that field's own parser,
            // so the result follows the source's format.
            string text = record.GetTextAt(source.ItemId, depth);
            bool valid;
            DateTime? date = source.CurrentLink.ParseDate(text, out valid);
            // A valid empty date gives empty text; a valid date gives its year as an integer, for
            // example 14 March 2021 gives 2021.
            if (valid)
            {
                if (date.HasValue)
                    return integerField.FormatInt(date.Value.Year);
                return "";
            }
            // Text that cannot be parsed as a date renders a second message naming the field.
            return ResourceStrings.Get(9785) + source.DisplayName + ResourceStrings.Get(9837);
        }

        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid role, Guid selected)
        {
            // Only fields flagged as dates are offered for the source.
            if (role == SourceRoleId)
                return GetByKind(record, AccessFlags.Date, selected);
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// Stored text is accepted as it is, because the value is always calculated.
        /// </summary>
        internal override string ParseText(string text, out bool valid, uint depth)
        {
            valid = true;
            return text;
        }

        /// <summary>
        /// Raw values and ordering come from the integer field, so years sort as numbers rather
        /// than as text.
        /// </summary>
        internal override object GetRawValue(string text, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return integerField.GetRawValue(text, depth);
        }

        internal override int Compare2(string first, string second, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return integerField.Compare2(first, second, depth);
        }

        internal override bool ComputeFlag(uint depth)
        {
            return true;
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string value, string original, uint depth)
        {
            return integerField.ConvertTo(builder, value, original);
        }

        internal override bool TryFormat(object value, out string text, out string message, uint depth)
        {
            return integerField.TryFormat(value, out text, out message, depth);
        }
    }
}
