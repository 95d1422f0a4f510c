using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// A calculated field that computes a number from two number fields
    /// </summary>
    internal abstract class DoublePairField : CalculatedFieldBase
    {
        /// <summary>
        /// The first number field
        /// </summary>
        private FieldRecord first;
        /// <summary>
        /// The second number field
        /// </summary>
        private FieldRecord second;

        /// <summary>
        /// Computes the presented value from the two field values.
        /// </summary>
        protected abstract string Evaluate(double? firstValue, double? secondValue);
        /// <summary>
        /// Gets the label of the first field
        /// </summary>
        protected abstract string FirstLabel { get; }
        /// <summary>
        /// Gets the label of the second field
        /// </summary>
        protected abstract string SecondLabel { get; }
        /// <summary>
        /// Gets the reference role of the first field
        /// </summary>
        protected abstract Guid FirstRoleId { get; }
        /// <summary>
        /// Gets the reference role of the second field
        /// </summary>
        protected abstract Guid SecondRoleId { get; }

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
        /// The number field used for parsing and formatting
        /// </summary>
        private DecimalTotalFieldDefinition totalField = new DecimalTotalFieldDefinition();

        /// <summary>
        /// Initializes this <see cref="DoublePairField" /> object.
        /// </summary>
        /// <param name="firstField">The first number field.</param>
        /// <param name="secondField">The second number field.</param>
        public DoublePairField(FieldRecord firstField, FieldRecord secondField)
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
        internal DoublePairField(DataSession session, IEnumerable<GuidPair> references, bool skipConstraints)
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
        /// Gets the first number field
        /// </summary>
        public FieldRecord First
        {
            get
            {
                return first;
            }
        }

        /// <summary>
        /// Gets the second number field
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

        internal override string RenderValue(IRecordMeta record, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            // Both fields must carry the number flag; otherwise a message naming the wrong field
            // is rendered.
            if ((first.CurrentLink.FieldFlags & AccessFlags.Number) == 0)
                return ResourceStrings.Get(8671) + FirstLabel + ResourceStrings.Get(8677) + first.DisplayName + ResourceStrings.Get(8470);
            if ((second.CurrentLink.FieldFlags & AccessFlags.Number) == 0)
                return ResourceStrings.Get(8671) + SecondLabel + ResourceStrings.Get(8677) + second.DisplayName + ResourceStrings.Get(8470);
            string firstText = record.GetTextAt(first.ItemId, depth);
            bool firstValid;
            // Each value is parsed with its own field's parser and the valid flags are ignored, so
            // Evaluate receives null for text that does not parse.
            double? firstValue = first.CurrentLink.ParseDouble(firstText, out firstValid);
            string secondText = record.GetTextAt(second.ItemId, depth);
            bool secondValid;
            double? secondValue = second.CurrentLink.ParseDouble(secondText, out secondValid);
            return Evaluate(firstValue, secondValue);
        }

        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid role, Guid selected)
        {
            // Both roles offer the same choices: fields flagged as numbers.
            if (role == FirstRoleId)
                return GetByKind(record, AccessFlags.Number, selected);
            if (role == SecondRoleId)
                return GetByKind(record, AccessFlags.Number, selected);
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// Parsing, comparing, combining and formatting all go through the total field, so the
        /// result behaves as a number.
        /// </summary>
        internal override string ParseText(string text, out bool valid, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            valid = true;
            return totalField.GetTextAt(text, depth);
        }

        internal override object GetRawValue(string text, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return totalField.GetRawValue(text, depth);
        }

        internal override int Compare2(string firstText, string secondText, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return totalField.Compare2(firstText, secondText, depth);
        }

        /// <summary>
        /// When the field cannot be combined, combining gives an empty text instead of a total.
        /// </summary>
        internal override string Combine(string firstText, string secondText)
        {
            if (!IsCountable)
                return "";
            return totalField.Combine(firstText, secondText);
        }

        internal override bool ComputeFlag(uint depth)
        {
            return true;
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string value, string original, uint depth)
        {
            return totalField.ConvertTo(builder, value, original);
        }

        internal override bool TryFormat(object value, out string text, out string message, uint depth)
        {
            return totalField.TryFormat(value, out text, out message, depth);
        }

        /// <summary>
        /// The result always counts as a number.
        /// </summary>
        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Number;
            }
        }

        internal override double? ParseDouble(string text, out bool valid)
        {
            return totalField.ParseDouble(text, out valid);
        }

        internal override string FormatDouble(double? value)
        {
            return totalField.FormatDouble(value);
        }
    }
}
