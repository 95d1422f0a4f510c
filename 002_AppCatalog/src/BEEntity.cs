/*
 * Defines a field type whose values are Guid keys of entries in another Record, called the owner
 * table. It can show one field of that record as the value's text and use another field for
 * sorting and raw values. The three references are set by the public constructors or rebuilt from
 * Guid pairs by the session constructor, and Pairs writes them back under the same ids. Display,
 * raw-value and comparison methods first check a key with _table.HasItem and read it with GetItem.
 * They then hand the chosen field's latest value to that field's CurrentLink, and fall back to the
 * bare key when a field is unset or the entry is missing. GetListItems builds the choice list for
 * the query methods, and TryParseValue can add entries to the owner table during import.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
    {
    /// <summary>
    /// The key type is Guid, so TypedField&lt;Guid&gt;.Compare2 parses both stored strings with
    /// TryParse below and calls Compare3 only when both parse.
    /// </summary>
    internal
    class
    ListReferenceField
        :
        TypedField<Guid>
        {
        private const string NO_PREVIOUS_VALUES_DD = "N";

        #region Class members
        /// <summary>
        /// These ids are shared by Pairs, Arguments and GetLinkedItems, and the session constructor
        /// matches incoming pairs against them to tell the three references apart.
        /// </summary>
        internal static readonly Guid ListFieldId = new Guid(ResourceStrings.dgw(61632));
        internal static readonly Guid OwnerFieldId = new Guid(ResourceStrings.dgw(61675));
        internal static readonly Guid DisplayFieldId = new Guid(ResourceStrings.dgw(61462));
        internal static readonly Guid StoredFieldId = new Guid(ResourceStrings.dgw(61489));
        #endregion Class members

        /// <summary>
        /// This is the owner record whose entries the keys refer to. VerifyParameters throws when
        /// it is null, and most methods below dereference it without a further check.
        /// </summary>
        private Record _table = null;
        /// <summary>
        /// This is the owner record's field whose value is shown for a key. When it is null, keys
        /// are shown as Guid text and ConvertValue compares against the key.
        /// </summary>
        private FieldRecord _displayField = null;
        /// <summary>
        /// This is the owner record's field used for sorting and raw values. When it is null,
        /// Compare3, GetListItems and GetRawValue fall back to _displayField.
        /// </summary>
        private FieldRecord _storedField = null;

        /// <summary>
        /// The index is built lazily by GetCachedIds and dropped by OnValueChanged, so it never
        /// outlives a value change.
        /// </summary>
        private ReferenceIndex _referenceIndex = null;

        public
        override
        Guid TypeId
            {
            get { return ListFieldId; }
            }

        public
        override
        string TypeName
            {
            get { return ResourceStrings.dgw(64461); }
            }

        public
        override
        string TypeDisplayName
            {
            get
                {
                // Only mandatory fields get a label here; optional fields show an empty string.
                return (IsMandatory ? ResourceStrings.dgw(64474) : "");
                }
            }

        public
        override
        string TypeDescription
            {
            get { return ResourceStrings.dgw(64269); }
            }

        internal
        override
        IReadOnlyList<GuidPair> Pairs
            {
            get
                {
                // Only references that are set are written. A field with no display or stored
                // field serialises just the owner pair plus the base option pairs.
                List<GuidPair> _raw_options = new List<GuidPair>(3);

                // The owner pair is added first, and the order matters: the session constructor
                // resolves the display and stored ids through _table, so the owner pair must come
                // before them.
                if (_table != null)
                    _raw_options.Add(new GuidPair(OwnerFieldId, _table.Id));
                if (_displayField != null)
                    _raw_options.Add(new GuidPair(DisplayFieldId, _displayField.ItemId));
                if (_storedField != null)
                    _raw_options.Add(new GuidPair(StoredFieldId, _storedField.ItemId));

                AppendOptionPairs(_raw_options);

                return _raw_options;
                }
            }

        public
        override
        IReadOnlyList<FieldOptionDescriptor> Arguments
            {
            get
                {
                // Unlike Pairs, this always lists all three references, with Guid.Empty for an
                // unset one, so an editor always sees three slots.
                List<FieldOptionDescriptor> _options = new List<FieldOptionDescriptor>(3);

                _options.Add(new FieldOptionDescriptor(ResourceStrings.dgw(63179), OwnerFieldId, (_table == null) ? Guid.Empty : _table.Id));
                _options.Add(new FieldOptionDescriptor(ResourceStrings.dgw(63194), DisplayFieldId, (_displayField == null) ? Guid.Empty : _displayField.ItemId));
                _options.Add(new FieldOptionDescriptor(ResourceStrings.dgw(63212), StoredFieldId, (_storedField == null) ? Guid.Empty : _storedField.ItemId));

                // Of the base options, only Mandatory and Unique are offered for this type.
                AppendOptionDescriptors(_options, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique);

                return _options;
                }
            }

        /// <summary>
        /// Stores the references as given and validates them at once, so an instance built this way
        /// has a non-null table.
        /// </summary>
        public
        ListReferenceField(Record table, FieldRecord display_field, FieldRecord stored_field, FieldDefinitionOptions options)
            :
            base(options)
            {
            _table = table;
            _displayField = display_field;
            _storedField = stored_field;

            VerifyParameters();
            }

        /// <summary>
        /// Same as the main constructor, with no base options.
        /// </summary>
        public
        ListReferenceField(Record table, FieldRecord display_field, FieldRecord stored_field)
            :
            this(table, display_field, stored_field, FieldDefinitionOptions.None)
            {
            //  .
            }

        /// <summary>
        /// Rebuilds the field from serialised pairs. Each pair is matched against the three
        /// reference ids first; any other id goes to TryApplyOption, and an unknown id throws with
        /// FallbackText. Passing do_not_verify skips VerifyParameters, so that caller can get an
        /// instance with a null table.
        /// </summary>
        internal
        ListReferenceField(DataSession ds, IEnumerable<GuidPair> raw_options, bool do_not_verify = false)
            :
            base(FieldDefinitionOptions.None)
            {
            foreach (var curr_option in raw_options)
                {
                // The display and stored ids are resolved with _table.GetField, so the owner pair
                // must appear earlier in raw_options than either of them.
                if (curr_option.First == OwnerFieldId)
                    _table = ds.GetRecord(curr_option.Second);
                else if (curr_option.First == DisplayFieldId)
                    _displayField = _table.GetField(curr_option.Second);
                else if (curr_option.First == StoredFieldId)
                    _storedField = _table.GetField(curr_option.Second);
                else if (TryApplyOption(curr_option.First, curr_option.Second) == false)
                    throw new ApplicationException(FallbackText);
                }

            if (do_not_verify == false)
                VerifyParameters();
            }

        /// <summary>
        /// Only the table is checked directly here. The display and stored references are each
        /// looked up again in Table by their id, and the result of each lookup is discarded.
        /// </summary>
        private void VerifyParameters()
            {
            //  Check for referenced master content table.
            if (_table == null)
                throw new UnlicensedException(ResourceStrings.dgw(63217));

            //  Check for referenced value field of master content table.
            if (_displayField != null)
                Table.GetField(_displayField.ItemId);

            //  Check for referenced stored field of master content table.
            if (_storedField != null)
                Table.GetField(_storedField.ItemId);
            }

        /// <summary>
        /// Gets the referenced table.
        /// </summary>
        public Record Table
            {
            get { return _table; }
            }

        internal FieldRecord DisplayField
            {
            get { return _displayField; }
            }

        internal FieldRecord StoredField
            {
            get { return _storedField; }
            }

        /// <summary>
        /// Computes the GUID option value compatible with the formats used by this type.
        /// </summary>
        public static string FormatOptionalGuid(Guid? v)
            {
            // A null value becomes an empty string, which is the blank text that TryParseGuid and
            // ParseText treat as no value.
            return (v.HasValue ? FormatGuid(v.Value) : "");
            }

        /// <summary>
        /// Computes the GUID option value compatible with the formats used by this type.
        /// </summary>
        public static string FormatGuid(Guid v)
            {
            // Uses the same format text as TryParse and GenerateSample, so keys written here parse
            // back through TryParse.
            return v.ToString(ResourceStrings.dgw(33238), FieldType.Culture);
            }

        /// <summary>
        /// Gets the entry of the referenced table for the given key.
        /// </summary>
        public RecordEntry GetRecord(string v)
            {
            // There are two distinct failures. Text that is not a key in the expected format is
            // reported with the text appended. Blank text parses as valid but yields no key, and
            // gets its own message.
            bool WasValid;
            Guid? _key = TryParseGuid(v, out WasValid);

            if (WasValid == false)
                throw new ApplicationException(ResourceStrings.dgw(63005) + v);

            if (_key.HasValue == false)
                throw new ApplicationException(ResourceStrings.dgw(63033));

            return _table.GetItem(_key.Value);
            }

        /// <summary>
        /// There are three outcomes. Blank or whitespace input gives null with WasValid true; text
        /// that TryParse rejects gives null with WasValid false; anything else gives the key.
        /// Callers must read WasValid to tell blank from bad input, since both return null, and a
        /// null str throws on Trim.
        /// </summary>
        public Guid? TryParseGuid(string str, out bool WasValid)
            {
            if (str.Trim() == "")
                {
                //  This handles blank inputs.
                WasValid = true;
                return null;
                }

            Guid _output;

            if (TryParse(str, out _output) == false)
                {
                //  This handles invalid inputs.
                WasValid = false;
                return null;
                }

            WasValid = true;
            return _output;
            }

        public
        override
        SortDirection ValueFormat
            {
            get { return SortDirection.Left; }
            }

        public
        override
        IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid option_id, Guid parent_id)
            {
            // Supplies the choices for one option in the field editor. The owner option lists the
            // records under parent_id, and the display and stored options list the fields of the
            // owner currently chosen among options.
            DataSession _this_ds = record.Database;

            if (option_id == OwnerFieldId)
                return _this_ds.ListRecordsFor(parent_id);

            Record _this_master = null;

            // The loop scans every descriptor instead of stopping at the first match, so when
            // several owner descriptors are set the last one wins. An owner value of Guid.Empty
            // counts as not chosen.
            foreach (var _curr_candidate in options)
                {
                if (_curr_candidate.OptionId == OwnerFieldId && _curr_candidate.ValueId != Guid.Empty)
                    _this_master = _this_ds.GetRecord(_curr_candidate.ValueId);
                }

            if (option_id == DisplayFieldId
                ||
                option_id == StoredFieldId)
                {
                // When no owner has been chosen yet, the field choices are an empty list rather
                // than an error.
                if (_this_master != null)
                    return _this_master.BuildFieldList(parent_id, true);

                return new List<IdentifiedName>();
                }

            // Mandatory and Unique share the base choice list; any other option id falls through
            // to the throw below.
            if (option_id == OptionedFieldType.MandatoryId)
                return base.OptionChoices;
            if (option_id == OptionedFieldType.UniqueId)
                return base.OptionChoices;

            throw new ApplicationException(ResourceStrings.dgw(58595));
            }

        internal
        override
        string ParseText(string _value, out bool _do_ignore, uint filter_bits)
            {
            // filter_bits is passed by ref, so the bits handed to the display field further down
            // are the ones left after this check.
            FieldType.CheckDepth(ref filter_bits);

            // _do_ignore stays true on every path except one: text that is not a key, which is
            // returned unchanged with _do_ignore false.
            _do_ignore = true;

            if (_value.Trim() == "")
                return "";

            Guid _key;

            if (TryParse(_value, out _key) == false)
                {
                //  If it does not appear to be a GUID, return the value unchanged.
                _do_ignore = false;
                return _value;
                }

            //  If the display field is unspecified, return the GUID.
            if (_displayField == null)
                return _key.ToString(ResourceStrings.dgw(63065));
            //  If the referenced entry does not exist, return the GUID.
            if (_table.HasItem(_key) == false)
                return _key.ToString(ResourceStrings.dgw(63065));

            // Reads the latest stored value of the entry's display field under the filter bits.
            // The display field's own type then produces the final text, so the result follows
            // whatever type that field has.
            string _actual_value = _table.GetItem(_key).Values[_displayField.ItemId].GetStoredValueLatest(filter_bits);

            //  Hand the actual value string to the display field, for further processing.
            return _displayField.CurrentLink.GetDisplayTextAt(_actual_value, filter_bits);
            }

        internal
        override
        object GetRawValue(string _str, uint filter_bits)
            {
            // Text that does not parse as a key gives null, and so does a key whose entry is
            // absent from the table.
            FieldType.CheckDepth(ref filter_bits);

            Guid _key;
            if (TryParse(_str, out _key) == false)
                return null;

            string _str_returned_to_value;

            // Without a stored field, the display field's value is used instead; with neither
            // field set, the Guid itself is returned, boxed.
            if (_storedField == null)
                {
                //  If neither field is defined, return the GUID itself.
                if (_displayField == null)
                    return _key;

                if (_table.HasItem(_key) == false)
                    return null;

                // This display path reads GetStoredValueLatest with filter_bits, while the
                // stored-field path below reads StoredValueLatest without them.
                _str_returned_to_value = _table.GetItem(_key).Values[_displayField.ItemId].GetStoredValueLatest(filter_bits);
                return _displayField.CurrentLink.GetRawValue(_str_returned_to_value, filter_bits);
                }

            //  If the GUID is unresolved, return null to default.
            if (_table.HasItem(_key) == false)
                return null;

            //  Otherwise, hand the stored field's value to the stored field.
            string _stored_value = _table.GetItem(_key).Values[_storedField.ItemId].StoredValueLatest;
            return _storedField.CurrentLink.GetRawValue(_stored_value, filter_bits);
            }

        internal
        override
        string GetDefaultValue(FieldRecord _fd)
            {
            // An empty string means no entry is chosen.
            return "";
            }

        internal
        override
        string GenerateSample(Random _rnd, int _len)
            {
            // About one call in ten yields an empty value. _len plays no part here: the sample is
            // either an existing entry's key or empty.
            if (_rnd.Next(10) == 0)
                return "";

            // Collects every entry's Id2 first so that one can be picked uniformly. An empty table
            // gives an empty sample.
            List<Guid> _GUIDs = new List<Guid>();
            foreach (var _curr_entry in _table.Items)
                _GUIDs.Add(_curr_entry.Id2);

            if (_GUIDs.Count == 0)
                return "";

            int _index = _rnd.Next(_GUIDs.Count);

            // The picked key is looked up again before formatting. The format text matches
            // FormatGuid, but no culture argument is passed here.
            return _table.GetItem(_GUIDs[_index]).Id2.ToString(ResourceStrings.dgw(33238));
            }

        protected
        override
        bool TryParse(string _str, out Guid _output)
            {
            // Parses exactly with the single format used by FormatGuid, so Guid text in any other
            // layout is rejected here.
            return Guid.TryParseExact(_str, ResourceStrings.dgw(33238), out _output);
            }

        /// <summary>
        /// The order is as follows. A key with an entry sorts after a key without one. Two keys
        /// with entries compare by their stored, or else display, field values through that field's
        /// Compare2. Two keys without entries, or a field with neither reference, compare in Guid
        /// order.
        /// </summary>
        protected
        override
        int Compare3(Guid key1, Guid key2, uint filter_bits)
            {
            FieldType.CheckDepth(ref filter_bits);

            //  Spot the field which should be used for sorting.
            FieldRecord _fd = _storedField;
            if (_fd == null)
                _fd = _displayField;

            //  Default if no stored or display field is specified.
            if (_fd == null)
                return key1.CompareTo(key2);

            bool _key1_is_resolved = _table.HasItem(key1);
            bool _key2_is_resolved = _table.HasItem(key2);

            if (_key1_is_resolved)
                {
                if (_key2_is_resolved)
                    {
                    // For example, if the sort field is a ShortTextField, entries holding "apple"
                    // and "Banana" compare case-insensitively, so "apple" sorts first.
                    return _fd.CurrentLink.Compare2(_table.GetItem(key1).Values[_fd.ItemId].StoredValueLatest, _table.GetItem(key2).Values[_fd.ItemId].StoredValueLatest, filter_bits);
                    }
                else
                    //  key1 is resolved, key2 is not.
                    return  1;
                }
            else
                {
                if (_key2_is_resolved)
                    //  key2 is resolved, key1 is not.
                    return -1;
                else
                    //  Neither key1 nor key2 are resolved.
                    return key1.CompareTo(key2);
                }
            }

        /// <summary>
        /// Without a display field, the filter compares against _Alias with a suffix text appended.
        /// Otherwise the trimmed text is matched against the choice list from GetListItems.
        /// </summary>
        internal
        override
        IBindableView ConvertValue(IQueryBuilder _query, string _Alias, string _value, uint filter_bits)
            {
            //  If no display field is specified, compare against the GUID value.
            if (_displayField == null)
                return _query.Compare(_Alias + ResourceStrings.dgw(63079), GetText(_value), base.IsMandatory);

            _value = _value.Trim();

            return _query.Match(_Alias, _value, GetListItems(_value), base.IsMandatory);
            }

        /// <summary>
        /// Makes the same split as ConvertValue, but the display path passes _first, _second and
        /// _flag on to MatchExtended. The other path calls ConvertTo with the untrimmed value.
        /// </summary>
        internal
        IBindableView BuildSearchFilter(IQueryBuilder _query, string _Alias, string _value, string _first, string _second, bool _flag)
            {
            //  If no display field is specified, use the plain conversion.
            if (_displayField == null)
                return ConvertTo(_query, _Alias, _value);

            _value = _value.Trim();

            return _query.MatchExtended(_Alias, _value, GetListItems(_value), base.IsMandatory, _first, _second, _flag);
            }

        /// <summary>
        /// Builds the choice list in four steps. First it makes one item per entry whose Flag is
        /// false, holding the key, display text and sort text, and sorts them. Then it puts a blank
        /// item on top. Next it adds the given value if no item's stored text equals its
        /// lower-cased form. Finally it adds suffixes to repeated display texts.
        /// </summary>
        public
        IReadOnlyList<ValueListItem> GetListItems(string _value)
            {
            List<ValueListItem> _items = new List<ValueListItem>();

            FieldRecord _sort_field = _storedField;
            if (_sort_field == null)
                _sort_field = _displayField;

            bool _value_is_listed;

            foreach (var _curr_entry in _table.Items)
                {
                // Flagged entries are left out of the choices. TryParseValue adds a false flag to
                // such an entry when imported text matches it.
                if (!_curr_entry.Flag)
                    {
                    string _key = FormatGuid(_curr_entry.Id2);
                    string _display;
                    string _stored;

                    // The display text falls back to the key's default ToString form, not the
                    // FormatGuid form used for _key above.
                    if (_displayField != null)
                        _display = _curr_entry.Values[_displayField.ItemId].DisplayValueLatest;
                    else
                        _display = _curr_entry.Id2.ToString();

                    if (_sort_field != null)
                        _stored = _curr_entry.Values[_sort_field.ItemId].StoredValueLatest;
                    else
                        _stored = _curr_entry.Id2.ToString();

                    _items.Add(new ValueListItem(_key, _display, _stored));
                    }
                }

            // The sort field is cast to IComparer<ValueListItem>. Without a sort field, items sort
            // by stored text with string.CompareTo, which is culture-sensitive.
            if (_sort_field != null)
                _items.Sort((IComparer<ValueListItem>)_sort_field);
            else
                _items.Sort(new StoredValueComparer());

            // The blank choice is inserted after sorting, so it always stays at index 0.
            _items.Insert(0, new ValueListItem("", "", ""));

            _value_is_listed = false;
            // Each item's stored text is compared with the lower-cased value. For example, the
            // value "abc" matches an item stored as "abc" but not one stored as "ABC". The blank
            // item matches an empty value.
            foreach (var _curr_item in _items)
                {
                if (_curr_item.StoredValue == _value.ToLower())
                    _value_is_listed = true;
                }

            // An unlisted value goes in at index 1, just after the blank item, with an empty
            // stored text, so the duplicate step below never gives it a suffix.
            if (!_value_is_listed)
                _items.Insert(1, new ValueListItem(_value, GetDisplayText(_value), ""));

            //  Make duplicate display values distinguishable.
            foreach (var _curr_item in _items)
                {
                // An item gets its stored text appended between two suffix texts when its original
                // display text occurs more than once, after trimming, and its stored text is
                // non-empty. Because every item triggers a full count, the cost grows with the
                // square of the item count.
                if (CountDisplayValue(_items, _curr_item.DisplayValueOriginal) > 1u && _curr_item.StoredValue != "")
                    _curr_item.DisplayValue = _curr_item.DisplayValueOriginal + ResourceStrings.dgw(60488) + _curr_item.StoredValue + ResourceStrings.dgw(36198);
                }

            return _items;
            }

        /// <summary>
        /// Counts the items whose trimmed DisplayValueOriginal equals the trimmed text,
        /// case-sensitively. The item being checked counts itself, which is why GetListItems tests
        /// for more than one.
        /// </summary>
        private
        uint CountDisplayValue(List<ValueListItem> _items, string _display_value)
            {
            uint _count = 0u;

            foreach (var _curr_item in _items)
                {
                if (_display_value.Trim() == _curr_item.DisplayValueOriginal.Trim())
                    _count++;
                }

            return _count;
            }

        internal
        override
        void OnValueChanged()
            {
            // Any value change drops the cached index, and GetCachedIds rebuilds it on next use.
            _referenceIndex = null;
            }

        public
        IReadOnlyList<Guid> GetCachedIds(FieldRecord _fd, Guid _parent)
            {
            // The FieldRecord's current type must be this very instance, since the cached index is
            // held per instance.
            if (!ReferenceEquals(_fd.CurrentLink, this))
                throw new ApplicationException(ResourceStrings.dgw(63073));

            // The index is built from _fd on first use and reused until OnValueChanged clears it.
            if (_referenceIndex == null)
                _referenceIndex = new ReferenceIndex(_fd);

            return _referenceIndex.GetChildren(_parent);
            }

        /// <summary>
        /// Only string candidates are accepted. Blank text is an error for mandatory fields and an
        /// empty export otherwise. Non-blank text must be a Guid naming an existing entry.
        /// Guid.TryParse here accepts any standard Guid layout, and the output is rewritten with
        /// FormatGuid, so a braced key, for example, comes out in this type's format.
        /// </summary>
        internal
        override
        bool TryFormat(object _candidate, out string _ExportValue, out string _msg, uint filter_bits)
            {
            //  Check for null values inserted.
            if (_candidate == null || _candidate.GetType() != typeof(string))
                {
                _ExportValue = "";
                _msg = ResourceStrings.dgw(57719);

                return false;
                }

            //  Check for mandatory field where only spaces are written.
            if (base.IsMandatory && ((string)_candidate).Trim() == "")
                {
                _ExportValue = "";
                _msg = NullText;

                return false;
                }

            if (((string)_candidate).Trim() == "")
                {
                _ExportValue = "";
                _msg = "";

                return true;
                }

            Guid _key;
            if (!Guid.TryParse((string)_candidate, out _key))
                {
                _ExportValue = "";
                _msg = ResourceStrings.dgw(61880);

                return false;
                }

            // The message ends with the table's DisplayName, so it says which table lacks the key.
            if (!_table.HasItem(_key))
                {
                _ExportValue = "";
                _msg = ResourceStrings.dgw(61929) + _table.DisplayName;

                return false;
                }

            //  All is fine.
            _ExportValue = FormatGuid(_key);
            _msg = "";
            return true;
            }

        internal
        override
        bool __n8cd7613cbba05ca501511efb(uint filter_bits)
            {
            FieldType.CheckDepth(ref filter_bits);

            // Returns true when there is no display field; otherwise the display field's own type
            // decides.
            return _displayField == null || _displayField.CurrentLink.__n8cd7613cbba05ca501511efb(filter_bits);
            }

        internal
        override
        bool ComputeFlag(uint filter_bits)
            {
            FieldType.CheckDepth(ref filter_bits);

            // Returns false when there is no display field, the opposite default to the method
            // above; otherwise the display field's type decides.
            return _displayField != null && _displayField.CurrentLink.ComputeFlag(filter_bits);
            }

        /// <summary>
        /// Text import is allowed only with a table and a display field that is a ShortTextField,
        /// both mandatory and unique. FindRecordByText and TryParseValue depend on these
        /// conditions.
        /// </summary>
        internal
        override
        bool IsEditable
            {
            get
                {
                if (Table == null)
                    return false;
                if (DisplayField == null)
                    return false;

                ShortTextField _text_type = DisplayField.CurrentLink as ShortTextField;
                if (_text_type == null)
                    return false;
                if (!_text_type.IsMandatory)
                    return false;
                if (!_text_type.IsUnique)
                    return false;

                return true;
                }
            }

        /// <summary>
        /// Turns imported text into a key, reusing or creating an owner entry as needed. It throws
        /// when IsEditable is false, so callers must check that first.
        /// </summary>
        internal
        override
        bool TryParseValue(string _import, out string _output, out string _msg, bool _attempt_to_guess_value)
            {
            if (!IsEditable)
                throw new ApplicationException(ResourceStrings.dgw(61732));

            // Line breaks become spaces before trimming, so multi-line input can match a
            // single-line display value.
            _import = _import.Replace('\r', ' ').Replace('\n', ' ').Trim();
            _msg = "";

            if (_import == "")
                {
                // A blank mandatory value is replaced by a fixed text plus a message, then goes
                // through the same lookup, so it still yields a key. A blank optional value yields
                // an empty key.
                if (base.IsMandatory)
                    {
                    _import = ResourceStrings.dgw(61571);
                    _msg = ResourceStrings.dgw(61589);
                    }
                else
                    {
                    _output = "";
                    return true;
                    }
                }

            string _parsed;
            string _parse_msg;
            // The display field's sample type normalises the text with guessing on. Only the
            // parsed text and the message from this call are used, and a message set earlier takes
            // precedence.
            DisplayField.SampleLink.TryParseValue(_import, out _parsed, out _parse_msg, true);

            if (_msg == "")
                _msg = _parse_msg;

            // In guess mode nothing is looked up or created, and the output is empty.
            if (_attempt_to_guess_value)
                {
                _output = "";
                return true;
                }

            // The lookup compares trimmed, upper-cased edit text, so "abc " and "ABC" find the
            // same entry.
            RecordEntry _entry = FindRecordByText(_parsed);

            if (_entry == null)
                {
                //  Add a new entry for a value not yet listed.
                _entry = Table.EnsureItem(Guid.NewGuid());
                // A new entry gets a fresh key, and its display value is recorded with a fresh id
                // and the current UTC time.
                _entry.AddValue(DisplayField, Guid.NewGuid(), DateTime.UtcNow, _parsed);
                }
            else if (_entry.Flag)
                {
                // A flagged entry that matches the text is reused after a false flag is added, so
                // flagged entries hidden by GetListItems are still found here.
                _entry.AddFlag(Guid.NewGuid(), DateTime.UtcNow, false);
                }

            // The key is returned in FormatGuid form, which both TryParse and TryFormat accept.
            _output = FormatGuid(_entry.Id2);
            return true;
            }

        internal
        RecordEntry FindRecordByText(string _text)
            {
            // Performs a linear scan and returns the first entry whose latest edit value matches.
            // Both sides are upper-cased, so the match ignores case.
            _text = _text.ToUpper().Trim();

            foreach (var _curr_entry in Table.Items)
                {
                string _curr_text = _curr_entry.Values[DisplayField.ItemId].EditValueLatest.ToUpper().Trim();

                if (_text == _curr_text)
                    return _curr_entry;
                }

            return null;
            }

        /// <summary>
        /// Orders items by plain string comparison of StoredValue. GetListItems uses it only when
        /// there is neither a stored nor a display field.
        /// </summary>
        private
        class
        StoredValueComparer
            :
            IComparer<ValueListItem>
            {
            public int Compare(ValueListItem x, ValueListItem y)
                {
                return x.StoredValue.CompareTo(y.StoredValue);
                }
            }
        }
    }
