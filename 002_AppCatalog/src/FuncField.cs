/*
 * Defines calculated field types whose displayed value is derived from other fields of the same
 * record or of a referenced table. Each class holds its argument fields as FieldRecord references
 * and writes them through Pairs as GuidPair entries keyed by a per-role Guid. The DataSession
 * constructor reads such a list back by looking each id up with FindDefinition and throwing on any
 * unknown role id. RenderValue builds the shown text through IRecordMeta. Parsing, comparing,
 * formatting and query conversion are forwarded to an inner field type (boolean, date, short text
 * or cash) or, for ReferenceField, to the referenced field's CurrentLink. DecimalDifference reuses
 * ComputedPairField<decimal> and supplies only its roles, its decimal parser and the subtraction.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// 引数フィールドが未入力ならメッセージを返す計算フィールド
    /// </summary>
    internal class RequiredField : CalculatedFieldBase
    {
        /// <summary>
        /// The field whose text is tested for blankness. It stays null only if the pairs
        /// constructor ran with skipCheck and received no pair for this role; Pairs then yields an
        /// empty list.
        /// </summary>
        private FieldRecord argField = null;

        /// <summary>
        /// RequiredTypeId is parsed from a resource string during static initialization, so every
        /// instance reports the same id.
        /// </summary>
        public override Guid TypeId { get { return RequiredTypeId; } }

        public override string TypeName { get { return ResourceStrings.Get(5912); } }

        public override string TypeDescription { get { return ResourceStrings.Get(5938); } }

        /// <summary>
        /// Serialized arguments: one pair of role id FieldTypeId and the argument's ItemId, or an
        /// empty list when no argument is set. The DataSession constructor accepts exactly this
        /// shape.
        /// </summary>
        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> result = new List<GuidPair>(1);
                if (this.argField != null)
                {
                    result.Add(new GuidPair(FieldTypeId, argField.ItemId));
                }
                return result;
            }
        }

        /// <summary>
        /// Always returns one descriptor for the single argument slot. When no field is set, the
        /// descriptor still appears and carries Guid.Empty as its current value.
        /// </summary>
        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                return new List<FieldOptionDescriptor>(1) { new FieldOptionDescriptor(ResourceStrings.Get(1926), FieldTypeId, argField == null ? Guid.Empty : argField.ItemId) };
            }
        }

        /// <summary>
        /// The result is treated as a boolean value. Parsing, comparing, formatting and query
        /// conversion below are all forwarded to this instance.
        /// </summary>
        private BooleanField booleanField = new BooleanField();

        /// <summary>
        /// The public path validates at once, so passing null throws here instead of at render
        /// time.
        /// </summary>
        public RequiredField(FieldRecord argTbl)
        {
            this.argField = argTbl;
            this.checkArg();
        }

        /// <summary>
        /// Each pair whose role is FieldTypeId overwrites argField, so with duplicate pairs the
        /// last one wins; any other role throws. A null result from FindDefinition is caught only
        /// by checkArg, which skipCheck bypasses.
        /// </summary>
        internal RequiredField(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false)
        {
            foreach (GuidPair pair in pairs)
            {
                if (pair.First == FieldTypeId)
                {
                    this.argField = session.FindDefinition(pair.Second);
                }
                else
                {
                    throw new ApplicationException(FallbackText);
                }
            }
            if (!skipCheck)
            {
                this.checkArg();
            }
        }

        /// <summary>
        /// Throws UnlicensedException with a resource message when no argument field is set; the
        /// same check is shared by both constructors.
        /// </summary>
        private void checkArg()
        {
            if (this.argField == null)
            {
                throw new UnlicensedException(ResourceStrings.Get(5822));
            }
        }

        public FieldRecord Field { get { return argField; } }

        public override SortDirection ValueFormat { get { return SortDirection.Descending; } }

        /// <summary>
        /// CheckDepth receives nest by reference before the argument is read, so any change it
        /// makes is what GetTextAt sees. The argument's text is trimmed and compared with "": for
        /// example "  " becomes "", so the resource message is returned, while "x" gives "".
        /// argField must be non-null here.
        /// </summary>
        internal override string RenderValue(IRecordMeta meta, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            if (meta.GetTextAt(argField.ItemId, nest).Trim() == "")
            {
                return ResourceStrings.Get(33727);
            }
            return "";
        }

        /// <summary>
        /// Candidate items are offered only for this type's own argument role, through
        /// GetByIdOptional on the record. Any other argGuid throws.
        /// </summary>
        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> args, Guid argGuid, Guid itemGuid)
        {
            if (argGuid == FieldTypeId)
            {
                return GetByIdOptional(record, itemGuid);
            }
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// The value is parsed, compared and formatted as a boolean, matching the Boolean
        /// FieldFlags declared below. The nest counter goes through CheckDepth before it is
        /// forwarded.
        /// </summary>
        internal override string ParseText(string data, out bool sccsFlag, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.ParseText(data, out sccsFlag, nest);
        }

        internal override object GetRawValue(string data, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.GetRawValue(data, nest);
        }

        internal override int Compare2(string left, string right, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.Compare2(left, right, nest);
        }

        /// <summary>
        /// Calls BooleanField.ConvertTo rather than ConvertValue and skips CheckDepth, so nest is
        /// not used on this path.
        /// </summary>
        internal override IBindableView ConvertValue(IQueryBuilder qry, string name, string data, uint nest)
        {
            return booleanField.ConvertTo(qry, name, data);
        }

        /// <summary>
        /// Forwards to the boolean field with nest unchanged; unlike ParseText, there is no
        /// CheckDepth call first.
        /// </summary>
        internal override bool TryFormat(object value, out string text, out string display, uint nest)
        {
            return booleanField.TryFormat(value, out text, out display, nest);
        }

        /// <summary>
        /// Declares the boolean access kind. It agrees with the forwarding members, which all go
        /// through booleanField.
        /// </summary>
        internal override AccessFlags FieldFlags { get { return AccessFlags.Boolean; } }

        internal override bool IsValidText(string data)
        {
            return booleanField.IsValidText(data);
        }

        internal override string FormatBool(bool value)
        {
            return booleanField.FormatBool(value);
        }

        /// <summary>
        /// new Guid throws FormatException if the resource text is not a valid Guid. Because these
        /// are static readonly fields, that would surface as a TypeInitializationException on first
        /// use of the class.
        /// </summary>
        internal static readonly Guid RequiredTypeId = new Guid(ResourceStrings.Get(5845));
        internal static readonly Guid FieldTypeId = new Guid(ResourceStrings.Get(5872));
    }

    /// <summary>
    /// 引数フィールドが入力済みならメッセージを返す計算フィールド
    /// </summary>
    internal class EmptyField : CalculatedFieldBase
    {
        /// <summary>
        /// Same role as in RequiredField: null only after a skipCheck load without a matching pair.
        /// </summary>
        private FieldRecord argField = null;

        public override Guid TypeId { get { return EmptyTypeId; } }

        public override string TypeName { get { return ResourceStrings.Get(5659); } }

        public override string TypeDescription { get { return ResourceStrings.Get(5684); } }

        /// <summary>
        /// Writes at most one pair, keyed by EmptyFieldTypeId, so stored definitions of this type
        /// cannot be read back as RequiredField.
        /// </summary>
        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> result = new List<GuidPair>(1);
                if (this.argField != null)
                {
                    result.Add(new GuidPair(EmptyFieldTypeId, argField.ItemId));
                }
                return result;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                // One descriptor for the single slot, with Guid.Empty when no field is chosen.
                return new List<FieldOptionDescriptor>(1) { new FieldOptionDescriptor(ResourceStrings.Get(1926), EmptyFieldTypeId, argField == null ? Guid.Empty : argField.ItemId) };
            }
        }

        /// <summary>
        /// As in RequiredField, the boolean field serves every parse, compare and format call of
        /// this type.
        /// </summary>
        private BooleanField booleanField = new BooleanField();

        public EmptyField(FieldRecord argTbl)
        {
            this.argField = argTbl;
            this.checkArg();
        }

        /// <summary>
        /// Accepts only EmptyFieldTypeId pairs; the last matching pair wins and any other role
        /// throws. skipCheck allows argField to stay null.
        /// </summary>
        internal EmptyField(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false)
        {
            foreach (GuidPair pair in pairs)
            {
                if (pair.First == EmptyFieldTypeId)
                {
                    this.argField = session.FindDefinition(pair.Second);
                }
                else
                {
                    throw new ApplicationException(FallbackText);
                }
            }
            if (!skipCheck)
            {
                this.checkArg();
            }
        }

        /// <summary>
        /// Throws with the same resource message as RequiredField's check when the argument is
        /// missing.
        /// </summary>
        private void checkArg()
        {
            if (this.argField == null)
            {
                throw new UnlicensedException(ResourceStrings.Get(5822));
            }
        }

        public FieldRecord Field { get { return argField; } }

        public override SortDirection ValueFormat { get { return SortDirection.Descending; } }

        /// <summary>
        /// The inverse of RequiredField.RenderValue. Blank text after Trim gives "", and any
        /// non-blank text gives the resource message; for example "abc" produces the message and "
        /// " produces "".
        /// </summary>
        internal override string RenderValue(IRecordMeta meta, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            if (meta.GetTextAt(argField.ItemId, nest).Trim() == "")
            {
                return "";
            }
            return ResourceStrings.Get(33727);
        }

        /// <summary>
        /// Only the EmptyFieldTypeId role has candidates, taken from the record through
        /// GetByIdOptional.
        /// </summary>
        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> args, Guid argGuid, Guid itemGuid)
        {
            if (argGuid == EmptyFieldTypeId)
            {
                return GetByIdOptional(record, itemGuid);
            }
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        internal override string ParseText(string data, out bool sccsFlag, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.ParseText(data, out sccsFlag, nest);
        }

        internal override object GetRawValue(string data, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.GetRawValue(data, nest);
        }

        internal override int Compare2(string left, string right, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return booleanField.Compare2(left, right, nest);
        }

        /// <summary>
        /// Like RequiredField, this goes through ConvertTo and does not touch the nest counter.
        /// </summary>
        internal override IBindableView ConvertValue(IQueryBuilder qry, string name, string data, uint nest)
        {
            return booleanField.ConvertTo(qry, name, data);
        }

        internal override bool TryFormat(object value, out string text, out string display, uint nest)
        {
            return booleanField.TryFormat(value, out text, out display, nest);
        }

        internal override AccessFlags FieldFlags { get { return AccessFlags.Boolean; } }

        internal override bool IsValidText(string data)
        {
            return booleanField.IsValidText(data);
        }

        internal override string FormatBool(bool value)
        {
            return booleanField.FormatBool(value);
        }

        /// <summary>
        /// Parsed from resource strings at type initialization; an invalid Guid text fails the
        /// whole class.
        /// </summary>
        internal static readonly Guid EmptyTypeId = new Guid(ResourceStrings.Get(4528));
        internal static readonly Guid EmptyFieldTypeId = new Guid(ResourceStrings.Get(4571));
    }

    /// <summary>
    /// 参照フィールドが指す先のテーブルのフィールド値を取得する計算フィールド
    /// </summary>
    internal class ReferenceField : CalculatedFieldBase
    {
        /// <summary>
        /// The reference field in the current record whose value names an item of another table.
        /// </summary>
        private FieldRecord argField = null;
        /// <summary>
        /// The field to read from the referenced table's item. It also supplies the value type, so
        /// most members below forward to its CurrentLink.
        /// </summary>
        private FieldRecord argReferenced = null;

        public override Guid TypeId { get { return ReferenceTypeId; } }

        public override string TypeName { get { return ResourceStrings.Get(4358); } }

        public override string TypeDescription { get { return ResourceStrings.Get(4386); } }

        /// <summary>
        /// Up to two pairs, the reference role first and then the referenced role. Either is left
        /// out while its field is null.
        /// </summary>
        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> result = new List<GuidPair>(1);
                if (this.argField != null)
                {
                    result.Add(new GuidPair(ReferenceFieldTypeId, argField.ItemId));
                }
                if (this.argReferenced != null)
                {
                    result.Add(new GuidPair(ReferencedTableFieldTypeId, argReferenced.ItemId));
                }
                return result;
            }
        }

        /// <summary>
        /// Two descriptors: the reference field slot and the referenced field slot. Each carries
        /// Guid.Empty while unset.
        /// </summary>
        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                return new List<FieldOptionDescriptor>(1)
                {
                    new FieldOptionDescriptor(ResourceStrings.Get(7063), ReferenceFieldTypeId, argField == null ? Guid.Empty : argField.ItemId),
                    new FieldOptionDescriptor(ResourceStrings.Get(4289), ReferencedTableFieldTypeId, argReferenced == null ? Guid.Empty : argReferenced.ItemId)
                };
            }
        }

        public ReferenceField(FieldRecord argTbl, FieldRecord argReferenced)
        {
            this.argField = argTbl;
            this.argReferenced = argReferenced;
            this.checkArg();
        }

        /// <summary>
        /// Dispatches each pair by role id into one of the two fields; a later pair of the same
        /// role overwrites an earlier one. Any other role throws.
        /// </summary>
        internal ReferenceField(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false)
        {
            foreach (GuidPair pair in pairs)
            {
                if (pair.First == ReferenceFieldTypeId)
                {
                    this.argField = session.FindDefinition(pair.Second);
                }
                else if (pair.First == ReferencedTableFieldTypeId)
                {
                    this.argReferenced = session.FindDefinition(pair.Second);
                }
                else
                {
                    throw new ApplicationException(FallbackText);
                }
            }
            if (!skipCheck)
            {
                this.checkArg();
            }
        }

        /// <summary>
        /// The reference field is checked first, so when both are missing the reference field's
        /// message is the one thrown.
        /// </summary>
        private void checkArg()
        {
            if (this.argField == null)
            {
                throw new UnlicensedException(ResourceStrings.Get(7090));
            }
            if (this.argReferenced == null)
            {
                throw new UnlicensedException(ResourceStrings.Get(4314));
            }
        }

        public FieldRecord ReferenceField2 { get { return argField; } }

        public FieldRecord ReferencedField { get { return argReferenced; } }

        /// <summary>
        /// Takes the sort kind of the referenced field, so sorting follows the type being
        /// displayed. It returns None while that field is unset.
        /// </summary>
        public override SortDirection ValueFormat
        {
            get
            {
                if (argReferenced == null)
                {
                    return SortDirection.None;
                }
                return argReferenced.LinkKind;
            }
        }

        /// <summary>
        /// Multi-value and calculated state come from the referenced field's link flags, and
        /// default to false while it is unset.
        /// </summary>
        public override bool IsMultiValue
        {
            get
            {
                if (argReferenced == null)
                {
                    return false;
                }
                return argReferenced.LinkIsEnabled;
            }
        }

        public override bool IsCalculated
        {
            get
            {
                if (argReferenced == null)
                {
                    return false;
                }
                return argReferenced.LinkIsHidden;
            }
        }

        /// <summary>
        /// Steps: confirm the reference field uses ListReferenceField, parse its text into an item
        /// id, check that the id exists in the referenced field's owner, then read the referenced
        /// field from that item. Each failure returns its own resource text, and an empty reference
        /// returns "".
        /// </summary>
        internal override string RenderValue(IRecordMeta meta, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            // The exact-type test means a subclass of ListReferenceField also takes this branch.
            // It returns the field's DisplayName wrapped in two resource texts.
            if (argField.CurrentLink.GetType() != typeof(ListReferenceField))
            {
                return ResourceStrings.Get(6919) + argField.DisplayName + ResourceStrings.Get(6939);
            }
            string text = meta.GetTextAt(argField.ItemId, nest);
            bool sccsFlag;
            // sccsFlag false means the text could not be parsed. A successful parse with no value
            // means the reference is empty.
            Guid? refId = ((ListReferenceField)argField.CurrentLink).TryParseGuid(text, out sccsFlag);
            if (!sccsFlag)
            {
                return ResourceStrings.Get(4096);
            }
            if (!refId.HasValue)
            {
                return "";
            }
            // HasItem is checked first so that GetItem is only called for an id present in the
            // referenced table.
            if (!argReferenced.Owner.HasItem(refId.Value))
            {
                return ResourceStrings.Get(4129);
            }
            // The same nest value is passed to the other table's item, so depth tracking spans the
            // hop between tables.
            return argReferenced.Owner.GetItem(refId.Value).GetTextAt(argReferenced.ItemId, nest);
        }

        /// <summary>
        /// The referenced role depends on the reference role: its candidates come from the table of
        /// the chosen list reference. It yields an empty list until such a field with a non-null
        /// Table is chosen. Any unknown role throws.
        /// </summary>
        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> args, Guid argGuid, Guid itemGuid)
        {
            if (argGuid == ReferenceFieldTypeId)
            {
                // Only fields whose type is ListReferenceField are offered for the reference slot.
                return GetByClrType(record, typeof(ListReferenceField), itemGuid);
            }
            if (argGuid == ReferencedTableFieldTypeId)
            {
                if (argField == null)
                {
                    return new List<IdentifiedName>();
                }
                ListReferenceField listField = argField.CurrentLink as ListReferenceField;
                if (listField == null)
                {
                    return new List<IdentifiedName>();
                }
                if (listField.Table == null)
                {
                    return new List<IdentifiedName>();
                }
                return GetByIdOptional(listField.Table, itemGuid);
            }
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// Text beginning with the resource prefix is returned unchanged and reported as
        /// successful. Other text is parsed by the referenced field's type, which requires
        /// argReferenced to be set because there is no null guard here.
        /// </summary>
        internal override string ParseText(string data, out bool sccsFlag, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            if (data.StartsWith(ResourceStrings.Get(5210)))
            {//仮想IDはそのまま
                sccsFlag = true;
                return data;
            }
            return argReferenced.CurrentLink.ParseText(data, out sccsFlag, nest);
        }

        /// <summary>
        /// Prefixed text has no raw value and yields null. Everything else is converted by the
        /// referenced field's type.
        /// </summary>
        internal override object GetRawValue(string data, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            if (data.StartsWith(ResourceStrings.Get(5210)))
            {//仮想IDだったらnull
                return null;
            }
            return argReferenced.CurrentLink.GetRawValue(data, nest);
        }

        /// <summary>
        /// Comparison uses the referenced field's type, so values sort the way that field's values
        /// do.
        /// </summary>
        internal override int Compare2(string left, string right, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return argReferenced.CurrentLink.Compare2(left, right, nest);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so with no referenced field this returns false without
        /// touching CurrentLink.
        /// </summary>
        internal override bool IsGroupable(uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return argReferenced != null && argReferenced.CurrentLink.IsGroupable(nest);
        }

        internal override bool ComputeFlag(uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return argReferenced != null && argReferenced.CurrentLink.ComputeFlag(nest);
        }

        /// <summary>
        /// Query conversion is delegated with the depth-checked nest. argReferenced must be
        /// non-null.
        /// </summary>
        internal override IBindableView ConvertValue(IQueryBuilder qry, string name, string data, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return argReferenced.CurrentLink.ConvertValue(qry, name, data, nest);
        }

        internal override bool TryFormat(object value, out string text, out string display, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            return argReferenced.CurrentLink.TryFormat(value, out text, out display, nest);
        }

        /// <summary>
        /// From here on, each member guards a null argReferenced before delegating and returns a
        /// neutral result. That result is None, false, "", a resource text, or null with sccsFlag
        /// false.
        /// </summary>
        internal override AccessFlags FieldFlags
        {
            get
            {
                if (argReferenced == null)
                {
                    return AccessFlags.None;
                }
                return argReferenced.CurrentLink.FieldFlags;
            }
        }

        internal override bool IsValidText(string data)
        {
            if (argReferenced == null)
            {
                return false;
            }
            return argReferenced.CurrentLink.IsValidText(data);
        }

        internal override string FormatBool(bool value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatBool(value);
        }

        /// <summary>
        /// sccsFlag is an out parameter, so it is assigned false on the unset path before returning
        /// null.
        /// </summary>
        internal override int? ParseInt(string data, out bool sccsFlag)
        {
            if (argReferenced == null)
            {
                sccsFlag = false;
                return null;
            }
            return argReferenced.CurrentLink.ParseInt(data, out sccsFlag);
        }

        internal override string FormatInt(int? value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatInt(value);
        }

        internal override double? ParseDouble(string data, out bool sccsFlag)
        {
            if (argReferenced == null)
            {
                sccsFlag = false;
                return null;
            }
            return argReferenced.CurrentLink.ParseDouble(data, out sccsFlag);
        }

        internal override string FormatDouble(double? value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatDouble(value);
        }

        internal override decimal? ParseDecimal(string data, out bool sccsFlag)
        {
            if (argReferenced == null)
            {
                sccsFlag = false;
                return null;
            }
            return argReferenced.CurrentLink.ParseDecimal(data, out sccsFlag);
        }

        internal override string FormatDecimal(decimal? value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatDecimal(value);
        }

        internal override DateTime? ParseDate(string data, out bool sccsFlag)
        {
            if (argReferenced == null)
            {
                sccsFlag = false;
                return null;
            }
            return argReferenced.CurrentLink.ParseDate(data, out sccsFlag);
        }

        internal override string FormatDate(DateTime? value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatDate(value);
        }

        internal override DateTime? ParseTimestamp(string data, out bool sccsFlag)
        {
            if (argReferenced == null)
            {
                sccsFlag = false;
                return null;
            }
            return argReferenced.CurrentLink.ParseTimestamp(data, out sccsFlag);
        }

        internal override string FormatTimestamp(DateTime? value)
        {
            if (argReferenced == null)
            {
                return ResourceStrings.Get(58570);
            }
            return argReferenced.CurrentLink.FormatTimestamp(value);
        }

        internal override bool IsCountable
        {
            get
            {
                if (argReferenced == null)
                {
                    return false;
                }
                return argReferenced.CurrentLink.IsCountable;
            }
        }

        /// <summary>
        /// With no referenced field, combining two values gives "" instead of either input.
        /// </summary>
        internal override string Combine(string left, string right)
        {
            if (argReferenced == null)
            {
                return "";
            }
            return argReferenced.CurrentLink.Combine(left, right);
        }

        /// <summary>
        /// All three ids come from resource strings at type initialization and must be valid Guid
        /// text.
        /// </summary>
        internal static readonly Guid ReferenceTypeId = new Guid(ResourceStrings.Get(4161));
        internal static readonly Guid ReferenceFieldTypeId = new Guid(ResourceStrings.Get(4204));
        internal static readonly Guid ReferencedTableFieldTypeId = new Guid(ResourceStrings.Get(5015));
    }

    /// <summary>
    /// レコードの更新日時を表示する計算フィールド
    /// </summary>
    internal class TimestampField : CalculatedFieldBase
    {
        /// <summary>
        /// Optional: unlike the other types, this one has no checkArg, and a null argField is a
        /// valid state.
        /// </summary>
        private FieldRecord argField = null;

        public override Guid TypeId { get { return TimestampTypeId; } }

        /// <summary>
        /// Dates are parsed, compared and formatted by this definition, in line with the Timestamp
        /// FieldFlags.
        /// </summary>
        private DateFieldDefinition dateField = new DateFieldDefinition();

        /// <summary>
        /// With no argument, RenderValue asks GetModified for Guid.Empty.
        /// </summary>
        internal TimestampField()
        {
        }

        internal TimestampField(FieldRecord argTbl)
        {
            this.argField = argTbl;
        }

        /// <summary>
        /// The last pair with TimestampFieldTypeId wins and other roles throw. skipCheck has no
        /// effect because no validation follows.
        /// </summary>
        internal TimestampField(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false)
        {
            foreach (GuidPair pair in pairs)
            {
                if (pair.First == TimestampFieldTypeId)
                {
                    this.argField = session.FindDefinition(pair.Second);
                }
                else
                {
                    throw new ApplicationException(FallbackText);
                }
            }
        }

        public FieldRecord Field { get { return argField; } }

        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> result = new List<GuidPair>(1);
                if (this.argField != null)
                {
                    result.Add(new GuidPair(TimestampFieldTypeId, argField.ItemId));
                }
                return result;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                return new List<FieldOptionDescriptor>(1) { new FieldOptionDescriptor(ResourceStrings.Get(1926), TimestampFieldTypeId, argField == null ? Guid.Empty : argField.ItemId) };
            }
        }

        /// <summary>
        /// Uses GetByIdRequired, while the single-argument types above use GetByIdOptional for
        /// their argument slot.
        /// </summary>
        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> args, Guid argGuid, Guid itemGuid)
        {
            if (argGuid == TimestampFieldTypeId)
            {
                return GetByIdRequired(record, itemGuid);
            }
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        public override string TypeName { get { return ResourceStrings.Get(5042); } }

        public override string TypeDescription { get { return ResourceStrings.Get(5078); } }

        /// <summary>
        /// Reports itself hidden, which the other types in this file do not override.
        /// </summary>
        internal override bool IsHidden { get { return true; } }

        public override SortDirection ValueFormat { get { return SortDirection.Descending; } }

        /// <summary>
        /// Reads the modification time through GetModified instead of field text, formatted by the
        /// date definition. nest is not checked or used here.
        /// </summary>
        internal override string RenderValue(IRecordMeta meta, uint nest)
        {
            if (argField == null)
            {
                return dateField.FormatTimestamp(meta.GetModified(Guid.Empty));
            }
            return dateField.FormatTimestamp(meta.GetModified(argField.ItemId));
        }

        internal override int Compare2(string left, string right, uint nest)
        {
            return dateField.Compare2(left, right, nest);
        }

        /// <summary>
        /// Always reports true, whatever the argument or nest.
        /// </summary>
        internal override bool ComputeFlag(uint nest)
        {
            return true;
        }

        internal override bool TryFormat(object value, out string text, out string display, uint nest)
        {
            return dateField.TryFormat(value, out text, out display, nest);
        }

        internal override string ParseText(string data, out bool sccsFlag, uint nest)
        {
            return dateField.ParseText(data, out sccsFlag, nest);
        }

        internal override object GetRawValue(string data, uint nest)
        {
            return dateField.GetRawValue(data, nest);
        }

        /// <summary>
        /// Converts through DateFieldDefinition.ConvertTo without using nest.
        /// </summary>
        internal override IBindableView ConvertValue(IQueryBuilder qry, string name, string data, uint nest)
        {
            return dateField.ConvertTo(qry, name, data);
        }

        /// <summary>
        /// Timestamp flags match the ParseTimestamp and FormatTimestamp overrides below.
        /// </summary>
        internal override AccessFlags FieldFlags { get { return AccessFlags.Timestamp; } }

        internal override DateTime? ParseTimestamp(string data, out bool sccsFlag)
        {
            return dateField.ParseTimestamp(data, out sccsFlag);
        }

        internal override string FormatTimestamp(DateTime? value)
        {
            return dateField.FormatTimestamp(value);
        }

        /// <summary>
        /// Both ids are resolved from resource strings when the class is first initialized.
        /// </summary>
        internal static readonly Guid TimestampTypeId = new Guid(ResourceStrings.Get(11428));
        internal static readonly Guid TimestampFieldTypeId = new Guid(ResourceStrings.Get(11471));
    }

    /// <summary>
    /// 引数フィールドの文字列中のフィールド名を、同じレコードの値に置き換えて表示する計算フィールド
    /// </summary>
    internal class SourceField : CalculatedFieldBase
    {
        /// <summary>
        /// The field holding the template text whose embedded field-name tokens are replaced at
        /// render time.
        /// </summary>
        private FieldRecord argField = null;

        public override Guid TypeId { get { return SourceTypeId; } }

        /// <summary>
        /// The rendered result is text, so comparison, formatting and parsing go through a short
        /// text field.
        /// </summary>
        private ShortTextField textField = new ShortTextField();

        /// <summary>
        /// Validates immediately, so a null template field throws here.
        /// </summary>
        internal SourceField(FieldRecord argTbl)
        {
            this.argField = argTbl;
            this.checkArg();
        }

        /// <summary>
        /// Only SourceFieldTypeId pairs are accepted; the last one wins. skipCheck allows argField
        /// to stay null.
        /// </summary>
        internal SourceField(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false)
        {
            foreach (GuidPair pair in pairs)
            {
                if (pair.First == SourceFieldTypeId)
                {
                    this.argField = session.FindDefinition(pair.Second);
                }
                else
                {
                    throw new ApplicationException(FallbackText);
                }
            }
            if (!skipCheck)
            {
                this.checkArg();
            }
        }

        private void checkArg()
        {
            if (this.argField == null)
            {
                throw new UnlicensedException(ResourceStrings.Get(11498));
            }
        }

        public FieldRecord SourceField2 { get { return argField; } }

        public override string TypeName { get { return ResourceStrings.Get(11274); } }

        public override string TypeDescription { get { return ResourceStrings.Get(11316); } }

        internal override IReadOnlyList<GuidPair> Pairs
        {
            get
            {
                List<GuidPair> result = new List<GuidPair>(1);
                if (this.argField != null)
                {
                    result.Add(new GuidPair(SourceFieldTypeId, argField.ItemId));
                }
                return result;
            }
        }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
        {
            get
            {
                return new List<FieldOptionDescriptor>(1) { new FieldOptionDescriptor(ResourceStrings.Get(12006), SourceFieldTypeId, argField == null ? Guid.Empty : argField.ItemId) };
            }
        }

        /// <summary>
        /// Sort kind, multi-value and calculated flags follow the template field and default to
        /// None or false while it is unset.
        /// </summary>
        public override SortDirection ValueFormat
        {
            get
            {
                if (argField == null)
                {
                    return SortDirection.None;
                }
                return argField.LinkKind;
            }
        }

        public override bool IsMultiValue
        {
            get
            {
                if (argField == null)
                {
                    return false;
                }
                return argField.LinkIsEnabled;
            }
        }

        public override bool IsCalculated
        {
            get
            {
                if (argField == null)
                {
                    return false;
                }
                return argField.LinkIsHidden;
            }
        }

        /// <summary>
        /// Candidates for the template slot come from GetByReference, unlike the other
        /// single-argument types.
        /// </summary>
        public override IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> args, Guid argGuid, Guid itemGuid)
        {
            if (argGuid == SourceFieldTypeId)
            {
                return GetByReference(record, itemGuid);
            }
            throw new ApplicationException(ResourceStrings.Get(58595));
        }

        /// <summary>
        /// Each field of the template field's owner, in GetFields order, gets a token made of an
        /// opening resource text, its DisplayName and a closing resource text. Every occurrence is
        /// replaced with that field's text in the current record. Text inserted by an earlier
        /// replacement is searched again for the tokens of later fields.
        /// </summary>
        internal override string RenderValue(IRecordMeta meta, uint nest)
        {
            FieldType.CheckDepth(ref nest);
            string text = meta.GetTextAt(argField.ItemId, nest);
            foreach (FieldRecord field in argField.Owner.GetFields(false))
            {
                string token = ResourceStrings.Get(12009) + field.DisplayName + ResourceStrings.Get(12022);
                // The presence test is culture-aware and ignores case, and it skips the GetTextAt
                // read for fields not mentioned.
                if (text.IndexOf(token, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    // Replacement values pass the depth counter, like the template read above.
                    text = text.Replace(token, meta.GetTextAt(field.ItemId, nest));
                }
            }
            return text;
        }

        /// <summary>
        /// Comparison, formatting and parsing use the short text rules without CheckDepth, because
        /// they do not read other fields.
        /// </summary>
        internal override int Compare2(string left, string right, uint nest)
        {
            return textField.Compare2(left, right, nest);
        }

        internal override bool TryFormat(object value, out string text, out string display, uint nest)
        {
            return textField.TryFormat(value, out text, out display, nest);
        }

        internal override string ParseText(string data, out bool sccsFlag, uint nest)
        {
            return textField.ParseText(data, out sccsFlag, nest);
        }

        internal override object GetRawValue(string data, uint nest)
        {
            return textField.GetRawValue(data, nest);
        }

        internal override IBindableView ConvertValue(IQueryBuilder qry, string name, string data, uint nest)
        {
            // Builds the query from GetText(data) plus this field's ValueFormat, IsMultiValue and
            // IsCalculated, which are derived from the template field.
            return qry.Query(name, GetText(data), ValueFormat, IsMultiValue, false, IsCalculated);
        }

        /// <summary>
        /// Always groupable, whatever the template field.
        /// </summary>
        internal override bool IsGroupable(uint nest)
        {
            return true;
        }

        /// <summary>
        /// Both ids are read from resource strings at type initialization.
        /// </summary>
        internal static readonly Guid SourceTypeId = new Guid(ResourceStrings.Get(12019));
        internal static readonly Guid SourceFieldTypeId = new Guid(ResourceStrings.Get(11806));
    }

    /// <summary>
    /// 2つの金額フィールドの差を表示する計算フィールド
    /// </summary>
    internal class DecimalDifference : ComputedPairField<decimal>
    {
        /// <summary>
        /// Only the type identity, role ids, labels, parser and Evaluate are supplied here; the
        /// pair handling comes from ComputedPairField&lt;decimal&gt;.
        /// </summary>
        public override Guid TypeId { get { return DecimalDifferenceTypeId; } }

        protected override string FirstLabel { get { return ResourceStrings.Get(3279); } }

        protected override string SecondLabel { get { return ResourceStrings.Get(11833); } }

        protected override Guid FirstRoleId { get { return DecimalLeftTypeId; } }

        protected override Guid SecondRoleId { get { return DecimalRightTypeId; } }

        /// <summary>
        /// Parses one side's text as a decimal through CashFieldType, setting sccsFlag as that
        /// parser does.
        /// </summary>
        protected override decimal? ParseValue(string data, out bool sccsFlag)
        {
            return cashField.ParseDecimal(data, out sccsFlag);
        }

        /// <summary>
        /// Requires decimal access on the argument fields.
        /// </summary>
        internal override AccessFlags RequiredFlags { get { return AccessFlags.Decimal; } }

        protected override string SuffixText { get { return ResourceStrings.Get(657); } }

        public override string TypeName { get { return ResourceStrings.Get(11870); } }

        public override string TypeDescription { get { return ResourceStrings.Get(11903); } }

        /// <summary>
        /// C# runs derived field initializers before the base constructor call, so cashField is set
        /// even for calls made during base construction.
        /// </summary>
        private CashFieldType cashField = new CashFieldType();

        public DecimalDifference(FieldRecord first, FieldRecord second) : base(first, second)
        {
        }

        internal DecimalDifference(DataSession session, IEnumerable<GuidPair> pairs, bool skipCheck = false) : base(session, pairs, skipCheck)
        {
        }

        /// <summary>
        /// Traced cases: first 10 and second 3 give 7, formatted by First's link. Missing first
        /// with second 3 gives -3, formatted by Second's link. First 10 with missing second gives
        /// 10. Both missing gives "".
        /// </summary>
        protected override string Evaluate(decimal? first, decimal? second)
        {
            if (!first.HasValue && !second.HasValue)
            {
                return "";
            }
            if (!first.HasValue)
            {
                // Negation of a nullable decimal stays nullable, and second is known to have a
                // value here.
                return Second.CurrentLink.FormatDecimal(-second);
            }
            if (!second.HasValue)
            {
                return First.CurrentLink.FormatDecimal(first);
            }
            return First.CurrentLink.FormatDecimal(first.Value - second.Value);
        }

        /// <summary>
        /// If either side's link is this same instance, the result is true at once. Calling
        /// IsCountable on that link would re-enter this getter without end. Otherwise both sides
        /// must be countable.
        /// </summary>
        internal override bool IsCountable
        {
            get
            {
                if (ReferenceEquals(First.CurrentLink, this))
                {
                    return true;
                }
                if (ReferenceEquals(Second.CurrentLink, this))
                {
                    return true;
                }
                return First.CurrentLink.IsCountable && Second.CurrentLink.IsCountable;
            }
        }

        /// <summary>
        /// The type id and the two role ids are parsed from resource strings at type
        /// initialization. The role ids are the keys under which the two arguments are stored.
        /// </summary>
        internal static readonly Guid DecimalDifferenceTypeId = new Guid(ResourceStrings.Get(10462));
        internal static readonly Guid DecimalLeftTypeId = new Guid(ResourceStrings.Get(10489));
        internal static readonly Guid DecimalRightTypeId = new Guid(ResourceStrings.Get(10276));
    }
}
