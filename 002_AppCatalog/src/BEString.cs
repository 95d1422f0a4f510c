/*
 * Defines a single-line text field type with a 250-character limit. It offers the Mandatory,
 * Unique, Hyperlink and PreviousValuesDropDown options, compares values case-insensitively and
 * upper-cases raw values. Overlong text is handled in two ways: TryFormat rejects it, while
 * TryParseValue returns it cut to the limit together with an error. ListReferenceField.IsEditable
 * accepts text imports only when its display field is this type, mandatory and unique.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
    {
    internal
    class
    ShortTextField
        :
        OptionedFieldType
        {
        /// <summary>
        /// The type id is built from a ResourceStrings text when the type is initialised.
        /// </summary>
        internal
        static
        readonly
        Guid
        TextFieldId = new Guid(ResourceStrings.dgw(62242));

        /// <summary>
        /// This is the limit applied by TryFormat and TryParseValue; both measure string Length,
        /// which counts UTF-16 code units.
        /// </summary>
        private  int MaxLength { get { return 250; } }

        public
        ShortTextField()
            :
            this(FieldDefinitionOptions.None)
            {
            //  .
            }

        public
        ShortTextField(FieldDefinitionOptions options)
            :
            base(options)
            {
            //  .
            }

        internal
        ShortTextField(IEnumerable<GuidPair> raw_options)
            :
            this(FieldDefinitionOptions.None)
            {
            // Every stored pair must be a base option; an unknown id throws with FallbackText.
            foreach (var curr_option in raw_options)
                if (TryApplyOption(curr_option.First, curr_option.Second) == false)
                    throw new ApplicationException(FallbackText);
            }

        public
        override
        Guid TypeId { get { return TextFieldId; } }

        public override string TypeName { get { return ResourceStrings.dgw(61532); } }
        public override string TypeDescription { get { return ResourceStrings.dgw(61543); } }
        /// <summary>
        /// Mandatory fields show FalseText as their label; others show an empty string.
        /// </summary>
        public override string TypeDisplayName { get { return IsMandatory ? FalseText : ""; } }

        internal
        override
        IReadOnlyList<GuidPair> Pairs
            {
            get
                {
                //  Create and add base options.
                List<GuidPair> _raw_options = new List<GuidPair>(3);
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
                List<FieldOptionDescriptor> _options = new List<FieldOptionDescriptor>();

                AppendOptionDescriptors(_options, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique | FieldDefinitionOptions.Hyperlink | FieldDefinitionOptions.PreviousValuesDropDown);

                return _options;
                }
            }

        public override SortDirection ValueFormat { get { return SortDirection.Left; } }

        /// <summary>
        /// Hyperlink fields count as calculated.
        /// </summary>
        public override bool IsCalculated { get { return IsHyperlink; } }

        public
        override
        IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid option_id, Guid parent_id)
            {
            // Each of the four offered options uses the base choice list; any other id throws.
            if (option_id == OptionedFieldType.MandatoryId)
                return base.OptionChoices;
            if (option_id == OptionedFieldType.UniqueId)
                return base.OptionChoices;
            if (option_id == OptionedFieldType.HyperlinkId)
                return base.OptionChoices;
            if (option_id == OptionedFieldType.PreviousValuesDropDownId)
                return base.OptionChoices;

            throw new ApplicationException(ResourceStrings.dgw(58595));
            }

        internal
        override
        string ParseText(string _value, out bool _do_ignore, uint filter_bits)
            {
            // The stored text is returned unchanged as its own display text.
            _do_ignore = true;

            return _value;
            }


        internal
        override
        object GetRawValue(string _str, uint filter_bits)
            {
            // Empty text gives null and other text is upper-cased, so "Abc" and "ABC" have equal
            // raw values.
            if (_str == "")
                return null;

            return _str.ToUpper();
            }

        internal
        override
        string GetDefaultValue(FieldRecord _fd)
            {
            return "";
            }

        internal
        override
        string GenerateSample(Random _rnd, int _len)
            {
            // One call in ten gives an empty sample. Otherwise _len characters are drawn at random
            // from the text of ResourceStrings.dgw(62345).
            if (_rnd.Next(10) == 0)
                return "";

            var _out = new StringBuilder(_len);
            for (var _i = 0; _i < _len; _i++)
                _out.Append(GetRandomChar(_rnd));

            return _out.ToString();
            }

        internal
        override
        int Compare2(string key1, string key2, uint filter_bits)
            {
            // The comparison ignores case, and the filter bits are not used.
            return String.Compare(key1, key2, true);
            }

        internal
        override
        bool __n8cd7613cbba05ca501511efb(uint filter_bits)
            {
            return true;
            }

        private
        char GetRandomChar(Random _rnd)
            {
            // The text is fetched twice per character: once for its length and once for indexing.
            return ResourceStrings.dgw(62345)[_rnd.Next(ResourceStrings.dgw(62345).Length)];
            }

        internal
        override
        IBindableView ConvertValue(IQueryBuilder _query, string _Alias, string _value, uint filter_bits)
            {
            // With PreviousValuesDropDown set, the value becomes a Filter view; otherwise it
            // becomes a Query view whose fourth argument is false, where LongTextField passes
            // true.
            if ((Options & FieldDefinitionOptions.PreviousValuesDropDown) != 0)
                return _query.Filter(_Alias, GetText(_value), IsMandatory, IsHyperlink);
            else
                return _query.Query(_Alias, GetText(_value), ValueFormat, false, IsMandatory, IsHyperlink);
            }

        /// <summary>
        /// Only string candidates are accepted. Unlike TryParseValue, overlong text is rejected
        /// here with an empty export instead of being cut.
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

            //  Check for text given to mandatory field where only spaces are written.
            if (IsMandatory && ((string)_candidate).Trim() == "")
                {
                _ExportValue = "";
                _msg = NullText;

                return false;
                }

            //  Check for maximum length violation.
            if (((string)_candidate).Length > MaxLength)
                {
                _ExportValue = "";
                _msg = ResourceStrings.dgw(62409) + MaxLength.ToString() + ResourceStrings.dgw(62424);

                return false;
                }

            //  All is fine.
            _ExportValue = (string)_candidate;
            _msg = "";
            return true;
            }


        internal override bool IsEditable { get { return true; } }

        internal override bool TryParseValue(string _import, out string _output, out string _msg, bool _attempt_to_guess_value)
            {
            // Two resource texts are replaced by a third before any check, so the mandatory and
            // length checks see the replaced text.
            _import = _import.Replace(ResourceStrings.dgw(35217), ResourceStrings.dgw(34402)).Replace(ResourceStrings.dgw(62450), ResourceStrings.dgw(34402));

            //  Check for mandatory field where only spaces are written.
            if (IsMandatory && _import.Trim() == "")
                {
                _output = "";
                _msg = NullText;

                return false;
                }

            //  Check for maximum length violation.
            if (_import.Length > MaxLength)
                {
                // For example, 300 characters of input give the first 250 as output, together with
                // false and a message, so a caller that keeps this output stores truncated text.
                _output = _import.Substring(0, MaxLength);
                _msg = ResourceStrings.dgw(62409) + MaxLength.ToString() + ResourceStrings.dgw(62448);

                return false;
                }

            _output = _import;
            _msg = "";
            return true;
            }
        }
    }
