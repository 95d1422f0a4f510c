/*
 * Defines a multi-line text field type with a 65536-character limit and the Mandatory option only.
 * Its behaviour follows ShortTextField: values display as stored, raw values are upper-cased,
 * comparison ignores case, TryFormat rejects overlong text and TryParseValue returns it cut to the
 * limit with an error. It differs in four ways: it marks itself multi-value, passes true as the
 * fourth Query argument, always passes false for the hyperlink flag and applies no text
 * replacement on import.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
    {
    /// <summary>
    /// Represents a long text datatype with manual input.
    /// </summary>
    internal class LongTextField : OptionedFieldType
        {
        /// <summary>
        /// CharacterLimit.
        /// </summary>
        private int MaxLength { get { return 65536; } }

        /// <summary>
        /// Constructors of this type.
        /// </summary>
        public LongTextField()
            :
            this(FieldDefinitionOptions.None)
            {
            //  .
            }
        public LongTextField(FieldDefinitionOptions options)
            :
            base(options)
            {
            //  .
            }

        /// <summary>
        /// Constructor for serialization/deserialization.
        /// </summary>
        /// <param name="raw_options"></param>
        internal LongTextField(IEnumerable<GuidPair> raw_options)
            :
            this(FieldDefinitionOptions.None)
            {
            // Unknown option ids throw with FallbackText; only base options are recognised.
            foreach (var curr_option in raw_options)
                if (TryApplyOption(curr_option.First, curr_option.Second) == false)
                    throw new ApplicationException(FallbackText);
            }

        public override Guid TypeId { get { return LongTextFieldId; } }

        public override string TypeName { get { return ResourceStrings.dgw(3575); } }
        /// <summary>
        /// Mandatory fields show FalseText as their label; others show an empty string.
        /// </summary>
        public override string TypeDisplayName { get { return IsMandatory ? FalseText : ""; } }
        public override string TypeDescription { get { return ResourceStrings.dgw(3578); } }

        internal override IReadOnlyList<GuidPair> Pairs
            {
            get
                {
                //  Create and add base options.
                List<GuidPair> _raw_options = new List<GuidPair>(3);
                // Only the base option pairs are stored, because this type has no references of
                // its own.
                AppendOptionPairs(_raw_options);

                return _raw_options;
                }
            }

        public override IReadOnlyList<FieldOptionDescriptor> Arguments
            {
            get
                {
                List<FieldOptionDescriptor> _options = new List<FieldOptionDescriptor>();
                // Mandatory is the only option offered, and GetLinkedItems accepts only its id.
                AppendOptionDescriptors(_options, FieldDefinitionOptions.Mandatory);

                return _options;
                }
            }

        public override SortDirection ValueFormat { get { return SortDirection.Left; } }

        /// <summary>
        /// The type marks itself multi-value, unlike ShortTextField.
        /// </summary>
        public override bool IsMultiValue { get { return true; } }

        public
        override
        IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> options, Guid option_id, Guid parent_id)
            {
            if (option_id == OptionedFieldType.MandatoryId)
                return base.OptionChoices;

            throw new ApplicationException(ResourceStrings.dgw(58595));
            }

        internal
        override
        string ParseText(string _value, out bool _do_ignore, uint filter_bits)
            {
            _do_ignore = true;

            return _value;
            }

        internal
        override
        object GetRawValue(string _str, uint filter_bits)
            {
            // Empty text gives null and other text is upper-cased, so raw values ignore case.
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
            // One call in ten gives an empty sample. Otherwise _len random characters are taken
            // from the same text that ShortTextField uses.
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
            // The comparison ignores case; filter_bits is not consulted.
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
            return ResourceStrings.dgw(62345)[_rnd.Next(ResourceStrings.dgw(62345).Length)];
            }

        internal override IBindableView ConvertValue(IQueryBuilder _query, string _Alias, string _value, uint filter_bits)
            {
            // Passes true as the fourth Query argument. The last argument is always false, since
            // this type offers no hyperlink option.
            return _query.Query(_Alias, GetText(_value), ValueFormat, true, IsMandatory, false);
            }

        /// <summary>
        /// Only strings pass. Blank text fails only for mandatory fields, and text longer than
        /// MaxLength is rejected rather than cut.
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

        /// <summary>
        /// Any text within the limit is accepted unchanged, including blank text for optional
        /// fields.
        /// </summary>
        internal override bool TryParseValue(string _import, out string _output, out string _msg, bool _attempt_to_guess_value)
            {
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
                // For example, 70000 characters of input give the first 65536 as output, together
                // with false and a length message.
                _output = _import.Substring(0, MaxLength);
                _msg = ResourceStrings.dgw(62409) + MaxLength.ToString() + ResourceStrings.dgw(62448);

                return false;
                }

            _output = _import;
            _msg = "";
            return true;
            }

        /// <summary>
        /// Built from a ResourceStrings text when the type is initialised, and read through TypeId.
        /// </summary>
        internal static readonly Guid LongTextFieldId = new Guid(ResourceStrings.dgw(3236));
        }
    }
