/*
 * Shows, for each record, one value folded from the child items that point at it: source is a
 * list-reference field on the children, and target is the child field whose texts are combined.
 * RenderValue reads child ids from the list field's cache, skips flagged children and folds their
 * target texts with the target's Combine. Parsing, comparison, conversion, flags and typed parse
 * and format calls go to the target's current link, so the field takes on the target's kind.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// A calculated field that combines a field of the child records that reference an item
    /// </summary>
    internal class ReferenceField2 : CalculatedFieldBase
    {
        //**************************************************************//
        //**************              Constants               **************//
        //**************************************************************//
        /// <summary>
        /// The type id of this field definition
        /// </summary>
        internal static readonly Guid ChildReferenceTypeId = new Guid(ResourceStrings.Get(9291));
        /// <summary>
        /// The reference role of the field that links children to their parent
        /// </summary>
        internal static readonly Guid SourceRoleId = new Guid(ResourceStrings.Get(9334));
        /// <summary>
        /// The reference role of the child field whose values are combined
        /// </summary>
        internal static readonly Guid TargetRoleId = new Guid(ResourceStrings.Get(10129));

        /// <summary>
        /// The field of the children that references the parent
        /// </summary>
        private FieldRecord source;
        /// <summary>
        /// The field of the children whose values are combined
        /// </summary>
        private FieldRecord target;

        /// <summary>
        /// One type id shared by every instance, parsed from a resource string once when the static
        /// fields are initialized.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return ChildReferenceTypeId;
            }
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(10319);
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(10341);
            }
        }

        /// <summary>
        /// Only references that are set are saved, so a field missing a role yields fewer than two
        /// pairs.
        /// </summary>
        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> pairs = new List<GuidPair>(1);
                if (source != null)
                    pairs.Add(new GuidPair(SourceRoleId, source.ItemId));
                if (target != null)
                    pairs.Add(new GuidPair(TargetRoleId, target.ItemId));
                return pairs;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                // Both role descriptors are always returned, with Guid.Empty for an unset field,
                // so callers see both roles even before either field is chosen.
                return new List<FieldOptionDescriptor>(1)
                {
                    new FieldOptionDescriptor(ResourceStrings.Get(9588), SourceRoleId, source == null ? Guid.Empty : source.ItemId),
                    new FieldOptionDescriptor(ResourceStrings.Get(9358), TargetRoleId, target == null ? Guid.Empty : target.ItemId)
                };
            }
        }

        /// <summary>
        /// Initializes this <see cref="ReferenceField2" /> object.
        /// </summary>
        /// <param name="sourceField">The field of the children that references the parent.</param>
        /// <param name="targetField">The field of the children whose values are combined.</param>
        public ReferenceField2(FieldRecord sourceField, FieldRecord targetField)
        {
            source = sourceField;
            target = targetField;
            // Checked after both assignments, so a null argument for either role throws
            // UnlicensedException from the constructor.
            EnsureConstraints();
        }

        /// <summary>
        /// Creates the field from its saved references.
        /// </summary>
        /// <param name="session">The session that holds the referenced fields.</param>
        /// <param name="references">The saved references.</param>
        /// <param name="skipConstraints">if set to <c>true</c>, the constraints are not checked.</param>
        internal ReferenceField2(DataSession session, IEnumerable<GuidPair> references, bool skipConstraints = false)
        {
            // Each saved pair is matched by role id; a repeated role overwrites the earlier field,
            // and a pair with any other role throws with FallbackText.
            foreach (GuidPair reference in references)
            {
                if (reference.First == SourceRoleId)
                    source = session.FindDefinition(reference.Second);
                else if (reference.First == TargetRoleId)
                    target = session.FindDefinition(reference.Second);
                else
                    throw new ApplicationException(FallbackText);
            }
            // When skipped, a role absent from the references leaves its field null; only members
            // that test target for null handle that case.
            if (!skipConstraints)
                EnsureConstraints();
        }

        /// <summary>
        /// Ensures both referenced fields are set.
        /// </summary>
        private void EnsureConstraints()
        {
            // Source is tested first, so when both are missing only the source message is thrown.
            if (source == null)
                throw new UnlicensedException(ResourceStrings.Get(9369));
            if (target == null)
                throw new UnlicensedException(ResourceStrings.Get(9408));
        }

        /// <summary>
        /// Gets the field of the children that references the parent
        /// </summary>
        public FieldRecord Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        /// Gets the field of the children whose values are combined
        /// </summary>
        public FieldRecord Target
        {
            get
            {
                return target;
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                // Sort order follows the target field's link kind, falling back to None while no
                // target is set.
                if (target == null)
                    return SortDirection.None;
                return target.LinkKind;
            }
        }

        public override bool IsMultiValue
        {
            get
            {
                return false;
            }
        }

        public override bool IsCalculated
        {
            get
            {
                return false;
            }
        }

        internal override string RenderValue(IRecordMeta record, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            // The source must currently be a list-reference field; if it is not, an error text
            // naming the source is returned as the value instead of throwing.
            ListReferenceField list = source.CurrentLink as ListReferenceField;
            if (list == null)
                return ResourceStrings.Get(9448) + source.DisplayName + ResourceStrings.Get(6939);
            // The target must be countable because its Combine is what folds the child texts;
            // otherwise an error text naming the target is returned.
            if (!target.CurrentLink.IsCountable)
                return ResourceStrings.Get(9238) + target.DisplayName + ResourceStrings.Get(9269);
            // Child ids come from the list field's cache, looked up by the source field and this
            // record's id.
            IReadOnlyList<Guid> childIds = list.GetCachedIds(source, record.Id);
            // Folding starts from an empty string, so a record with no children, or only flagged
            // ones, renders as empty.
            string combined = "";
            for (int i = 0; i < childIds.Count; i++)
            {
                RecordEntry child = source.Owner.GetItem(childIds[i]);
                // Flagged children are left out of the result.
                if (child.Flag)
                    continue;
                string childText = child.GetText(target.ItemId);
                // A child whose text equals this marker string makes the whole result that marker
                // at once, dropping whatever was combined so far.
                if (childText == ResourceStrings.Get(55174))
                    return ResourceStrings.Get(55174);
                // With children whose target texts are a, b and c, the result is
                // Combine(Combine(Combine("", a), b), c); how the empty start is treated is up to
                // the target field.
                combined = target.CurrentLink.Combine(combined, childText);
            }
            return combined;
        }

        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid role, Guid selected)
        {
            if (role == SourceRoleId)
            {
                // For the source role, each reference of the record becomes an option, identified
                // by the referring field's id and labelled with the link text.
                List<IdentifiedName> references = new List<IdentifiedName>();
                for (int i = 0; i < record.References.Count; i++)
                {
                    ValueLink link = record.References[i];
                    references.Add(new IdentifiedName(link.Field.ItemId, link.Text));
                }
                // A selected id that is not among the references is still appended, so an existing
                // choice remains listed.
                if (selected != Guid.Empty)
                {
                    bool found = false;
                    for (int i = 0; i < references.Count; i++)
                    {
                        if (references[i].Id == selected)
                            found = true;
                    }
                    if (!found)
                    {
                        FieldRecord missing = record.Database.FindDefinition(selected);
                        // The label joins owner and field display names; the lookup result is not
                        // null-tested, so the selected id must resolve to a field.
                        references.Add(new IdentifiedName(selected, missing.Owner.DisplayName + ResourceStrings.Get(36185) + missing.DisplayName + ResourceStrings.Get(36198)));
                    }
                }
                return references;
            }
            if (role == TargetRoleId)
            {
                // Target options depend on the chosen source; with none set the list is empty.
                if (source == null)
                    return new List<IdentifiedName>();
                List<IdentifiedName> countable = new List<IdentifiedName>();
                foreach (FieldRecord field in source.Owner.GetFields(true))
                {
                    // && binds before ||, so a field is listed when it is countable and its
                    // current flag is false, or when it is the selected field in any case.
                    if (field.CurrentLink.IsCountable && !field.CurrentFlag || field.ItemId == selected)
                        countable.Add(new IdentifiedName(field.ItemId, field.DisplayName));
                }
                return countable;
            }
            // Any role other than the two known ones throws.
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        internal override string ParseText(string text, out bool valid, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            // Text starting with this marker resource string is accepted as valid and kept
            // unchanged; all other text is parsed by the target field.
            if (text.StartsWith(ResourceStrings.Get(5210)))
            {
                valid = true;
                return text;
            }
            return target.CurrentLink.ParseText(text, out valid, depth);
        }

        internal override object GetRawValue(string text, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            if (text.StartsWith(ResourceStrings.Get(5210)))
                return null;
            return target.CurrentLink.GetRawValue(text, depth);
        }

        internal override int Compare2(string first, string second, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            return target.CurrentLink.Compare2(first, second, depth);
        }

        internal override bool IsCountable
        {
            get
            {
                // Countable only when the source is a list-reference field whose table is a
                // different object from the target's owner, and the target itself is countable.
                ListReferenceField list = source.CurrentLink as ListReferenceField;
                if (list == null)
                    return false;
                if (ReferenceEquals(list.Table, target.Owner))
                    return false;
                return target.CurrentLink.IsCountable;
            }
        }

        internal override string Combine(string first, string second)
        {
            // Forwarded to the target without consulting IsCountable.
            return target.CurrentLink.Combine(first, second);
        }

        internal override bool IsEditable(uint depth)
        {
            // Values are never editable, at any depth.
            return false;
        }

        internal override bool ComputeFlag(uint depth)
        {
            return true;
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string value, string original, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            // Query conversion is done by the target field after the depth check, so it follows
            // the target field's rules.
            return target.CurrentLink.ConvertValue(builder, value, original, depth);
        }

        internal override bool TryFormat(object value, out string text, out string message, uint depth)
        {
            FieldType.CheckDepth(ref depth);
            // Formatting is likewise delegated to the target after the depth check.
            return target.CurrentLink.TryFormat(value, out text, out message, depth);
        }

        internal override AccessFlags FieldFlags
        {
            get
            {
                // Flags mirror the target's current field, or None before a target is set.
                if (target == null)
                    return AccessFlags.None;
                return target.CurrentLink.FieldFlags;
            }
        }

        internal override bool IsValidText(string text)
        {
            // Without a target no text counts as valid.
            if (target == null)
                return false;
            return target.CurrentLink.IsValidText(text);
        }

        internal override string FormatBool(bool value)
        {
            // From here on each typed member follows one pattern: with no target, parse methods
            // set valid to false and return null and format methods return a fixed resource
            // string; otherwise the call goes to the target's current link.
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatBool(value);
        }

        internal override int? ParseInt(string text, out bool valid)
        {
            if (target == null)
            {
                valid = false;
                return null;
            }
            return target.CurrentLink.ParseInt(text, out valid);
        }

        internal override string FormatInt(int? value)
        {
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatInt(value);
        }

        internal override double? ParseDouble(string text, out bool valid)
        {
            if (target == null)
            {
                valid = false;
                return null;
            }
            return target.CurrentLink.ParseDouble(text, out valid);
        }

        internal override string FormatDouble(double? value)
        {
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatDouble(value);
        }

        internal override decimal? ParseDecimal(string text, out bool valid)
        {
            if (target == null)
            {
                valid = false;
                return null;
            }
            return target.CurrentLink.ParseDecimal(text, out valid);
        }

        internal override string FormatDecimal(decimal? value)
        {
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatDecimal(value);
        }

        internal override DateTime? ParseDate(string text, out bool valid)
        {
            if (target == null)
            {
                valid = false;
                return null;
            }
            return target.CurrentLink.ParseDate(text, out valid);
        }

        internal override string FormatDate(DateTime? value)
        {
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatDate(value);
        }

        internal override DateTime? ParseTimestamp(string text, out bool valid)
        {
            if (target == null)
            {
                valid = false;
                return null;
            }
            return target.CurrentLink.ParseTimestamp(text, out valid);
        }

        internal override string FormatTimestamp(DateTime? value)
        {
            if (target == null)
                return ResourceStrings.Get(58570);
            return target.CurrentLink.FormatTimestamp(value);
        }
    }
}
