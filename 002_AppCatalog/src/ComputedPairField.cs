using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// A calculated field that computes a money value from an amount field and a second field
    /// </summary>
    /// <typeparam name="T">The value type of the second field.</typeparam>
    internal abstract class ComputedPairField<T> : CalculatedFieldBase where T : struct
    {
        /// <summary>
        /// The amount field
        /// </summary>
        private FieldRecord first;
        /// <summary>
        /// The second field
        /// </summary>
        private FieldRecord second;

        /// <summary>
        /// Computes the presented value from the two field values.
        /// </summary>
        protected abstract string Evaluate(decimal? firstValue, T? secondValue);
        /// <summary>
        /// Gets the label of the amount field
        /// </summary>
        protected abstract string FirstLabel { get; }
        /// <summary>
        /// Gets the label of the second field
        /// </summary>
        protected abstract string SecondLabel { get; }
        /// <summary>
        /// Gets the reference role of the amount field
        /// </summary>
        protected abstract Guid FirstRoleId { get; }
        /// <summary>
        /// Gets the reference role of the second field
        /// </summary>
        protected abstract Guid SecondRoleId { get; }
        /// <summary>
        /// Parses a value of the second field.
        /// </summary>
        protected abstract T? ParseValue(string text, out bool valid);
        /// <summary>
        /// Gets the flags the second field must have
        /// </summary>
        internal abstract AccessFlags RequiredFlags { get; }
        /// <summary>
        /// Gets the text shown when the second field is of the wrong kind
        /// </summary>
        protected abstract string SuffixText { get; }

        /// <summary>
        /// Holds only the roles that are set, so a half-built field saves just the references it
        /// has.
        /// </summary>
        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> pairs = new List<GuidPair>(1);
                if (first != null)
                    pairs.Add(new GuidPair(FirstRoleId, first.ItemId));
                if (second != null)
                    pairs.Add(new GuidPair(SecondRoleId, second.ItemId));
                return pairs;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                // Both roles are always listed, with an empty id for an unset field.
                return new List<FieldOptionDescriptor>(1)
                {
                    new FieldOptionDescriptor(FirstLabel, FirstRoleId, first == null ? Guid.Empty : first.ItemId),
                    new FieldOptionDescriptor(SecondLabel, SecondRoleId, second == null ? Guid.Empty : second.ItemId)
                };
            }
        }

        /// <summary>
        /// The money field used for parsing and formatting
        /// </summary>
        private CashFieldType cashField = new CashFieldType();

        /// <summary>
        /// Initializes this <see cref="ComputedPairField{T}" /> object.
        /// </summary>
        /// <param name="firstField">The amount field.</param>
        /// <param name="secondField">The second field.</param>
        public ComputedPairField(FieldRecord firstField, FieldRecord secondField)
        {
            first = firstField;
            second = secondField;
            EnsureConstraints();
        }

        /// <summary>
        /// Creates the field from its saved references.
        /// </summary>
        /// <param name="session">The session that holds the referenced fields.</param>
        /// <param name="references">The saved references.</param>
        /// <param name="skipConstraints">if set to <c>true</c>, the constraints are not checked.</param>
        internal ComputedPairField(DataSession session, IEnumerable<GuidPair> references, bool skipConstraints)
        {
            // Roles come from the subclass, so a saved pair matches only the subclass that wrote
            // it; an unknown role throws.
            foreach (GuidPair reference in references)
            {
                if (reference.First == FirstRoleId)
                    first = session.FindDefinition(reference.Second);
                else if (reference.First == SecondRoleId)
                    second = session.FindDefinition(reference.Second);
                else
                    throw new ApplicationException(FallbackText);
            }
            if (!skipConstraints)
                EnsureConstraints();
        }

        /// <summary>
        /// Ensures both referenced fields are set.
        /// </summary>
        private void EnsureConstraints()
        {
            // The messages are built from the subclass labels, so the labels are required to be
            // ready during construction.
            if (first == null)
                throw new UnlicensedException(FirstLabel + ResourceStrings.Get(8643));
            if (second == null)
                throw new UnlicensedException(SecondLabel + ResourceStrings.Get(8643));
        }

        /// <summary>
        /// Gets the amount field
        /// </summary>
        public FieldRecord First
        {
            get
            {
                return first;
            }
        }

        /// <summary>
        /// Gets the second field
        /// </summary>
        public FieldRecord Second
        {
            get
            {
                return second;
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Ascending;
            }
        }

        /// <summary>
        /// The first field must be a money field, and the second must carry RequiredFlags;
        /// otherwise a message naming the wrong field is rendered.
        /// </summary>
        internal override string RenderValue(IRecordMeta record, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            if ((first.CurrentLink.FieldFlags & AccessFlags.Money) == 0)
                return ResourceStrings.Get(8671) + FirstLabel + ResourceStrings.Get(8677) + first.DisplayName + ResourceStrings.Get(8673);
            if ((second.CurrentLink.FieldFlags & RequiredFlags) == 0)
                return ResourceStrings.Get(8671) + SecondLabel + ResourceStrings.Get(8677) + second.DisplayName + ResourceStrings.Get(8696) + SuffixText + ResourceStrings.Get(8460);
            string firstText = record.GetTextAt(first.ItemId, depth);
            bool firstValid;
            // The valid flags are not used; unparsable text simply reaches Evaluate as whatever
            // the parsers return, so Evaluate has to handle null.
            decimal? firstValue = first.CurrentLink.ParseDecimal(firstText, out firstValid);
            string secondText = record.GetTextAt(second.ItemId, depth);
            bool secondValid;
            // The second value is parsed by the subclass, not by the second field's own parser.
            T? secondValue = ParseValue(secondText, out secondValid);
            return Evaluate(firstValue, secondValue);
        }

        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid role, Guid selected)
        {
            if (role == FirstRoleId)
                return GetByKind(record, AccessFlags.Money, selected);
            if (role == SecondRoleId)
                return GetByKind(record, RequiredFlags, selected);
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// Parsing, comparing, combining and formatting all go through the money field, so the
        /// result behaves as money.
        /// </summary>
        internal override string ParseText(string text, out bool valid, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            valid = true;
            return cashField.GetTextAt(text, depth);
        }

        internal override object GetRawValue(string text, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return cashField.GetRawValue(text, depth);
        }

        internal override int Compare2(string firstText, string secondText, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return cashField.Compare2(firstText, secondText, depth);
        }

        /// <summary>
        /// When the field cannot be combined, combining gives an empty text instead of a total.
        /// </summary>
        internal override string Combine(string firstText, string secondText)
        {
            if (!IsCountable)
                return "";
            return cashField.Combine(firstText, secondText);
        }

        internal override bool ComputeFlag(uint depth)
        {
            return true;
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string value, string original, uint depth)
        {
            return cashField.ConvertTo(builder, value, original);
        }

        internal override bool TryFormat(object value, out string text, out string message, uint depth)
        {
            return cashField.TryFormat(value, out text, out message, depth);
        }

        /// <summary>
        /// The result always counts as money, whatever the second field is.
        /// </summary>
        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Money;
            }
        }

        internal override decimal? ParseDecimal(string text, out bool valid)
        {
            return cashField.ParseDecimal(text, out valid);
        }

        internal override string FormatDecimal(decimal? value)
        {
            return cashField.FormatDecimal(value);
        }
    }
}
