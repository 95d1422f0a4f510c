/*
 * Defines a yes/no field type stored as text, where one resource text stands for true and the
 * empty string for false. Display, raw value, comparison, query, export and import all map their
 * input onto these two stored forms. As a result, any stored text other than the true text reads
 * as false.
 */
using System;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
    {
    internal class BooleanField : OptionedFieldType
        {
        private const string TRUE_VALUE = "1";
        private const string TRUE_TEXT = "Yes";
        private const int TRUE_NUMBER = 1;
        private const string FALSE_VALUE = "";

        public override Guid TypeId { get { return BooleanFieldId; } }
        internal static readonly Guid BooleanFieldId = new Guid(ResourceStrings.dgw(3532));

        public BooleanField()
            :
            base(FieldDefinitionOptions.None)
            {
            //  .
            }


        public override string TypeName { get { return ResourceStrings.dgw(62285); } }
        public override string TypeDisplayName { get { return ResourceStrings.dgw(62298); } }
        public override string TypeDescription { get { return ResourceStrings.dgw(62124); } }
        public override SortDirection ValueFormat { get { return SortDirection.Center; } }

        internal override string ParseText(string _value, out bool _do_ignore, uint filter_bits)
            {
            _do_ignore = true;
            // The true text maps to a separate display text; anything else, including unexpected
            // text, shows as empty.
            if (_value == ResourceStrings.dgw(33727))
                return ResourceStrings.dgw(56839);
            return "";
            }

        internal override object GetRawValue(string _str, uint filter_bits)
            {
            // True gives the boxed integer 1 and false gives null, so a false raw value looks the
            // same as a missing one.
            if (_str == ResourceStrings.dgw(33727))
                return 1;
            return null;
            }

        internal override string GetDefaultValue(FieldRecord _fd)
            {
            return "";
            }

        internal override string GenerateSample(Random _rnd, int _len)
            {
            // Returns true or false with equal odds; _len is not used.
            return (_rnd.Next(2) == 0 ? ResourceStrings.dgw(33727) : "");
            }

        internal override int Compare2(string key1, string key2, uint filter_bits)
            {
            // Both keys are normalised first, so any non-true text counts as false. The empty
            // string, meaning false, then sorts before the true text.
            if (key1 != ResourceStrings.dgw(33727))
                key1 = "";
            if (key2 != ResourceStrings.dgw(33727))
                key2 = "";

            return string.Compare(key1, key2);
            }

        internal
        override
        IBindableView ConvertValue(IQueryBuilder _query, string _Alias, string _value, uint filter_bits)
            {
            // The query selects on a bool that is true only for the exact true text.
            return _query.Select(_Alias, _value == ResourceStrings.dgw(33727));
            }

        /// <summary>
        /// Export accepts only boxed bool values; null or any other type, including the text forms,
        /// fails with a message.
        /// </summary>
        internal
        override
        bool TryFormat(object _candidate, out string _ExportValue, out string _msg, uint filter_bits)
            {
            //  Check for null values inserted.
            if (_candidate == null || _candidate.GetType() != typeof(bool))
                {
                _ExportValue = "";
                _msg = ResourceStrings.dgw(62015);

                return false;
                }

            //  All is fine.
            _ExportValue = BoolToText((bool)_candidate);
            _msg = "";
            return true;
            }

        /// <summary>
        /// TryFormat and FormatBool both use this method, so both write the same two stored forms.
        /// </summary>
        internal static string BoolToText(bool _value)
            {
            return (_value) ? ResourceStrings.dgw(33727) : "";
            }

        internal override AccessFlags FieldFlags { get { return AccessFlags.Boolean; } }

        internal override bool __nae8aeff2a6485ebee034a547(string _codeRef)
            {
            return _codeRef == ResourceStrings.dgw(33727);
            }

        internal override string FormatBool(bool _value)
            {
            return BoolToText(_value);
            }


        internal override bool IsEditable { get { return true; } }
        internal override bool TryParseValue(string _import, out string _output, out string _msg, bool _attempt_to_guess_value)
            {
            // Input is trimmed and lower-cased before it is compared with the accepted true and
            // false texts.
            _import = _import.Trim().ToLower();

            //  It is TRUE.
            if (_import == ResourceStrings.dgw(62047) || _import == ResourceStrings.dgw(62043) || _import == ResourceStrings.dgw(50003))
                {
                _output = ResourceStrings.dgw(33727);
                _msg = "";

                return true;
                }
            //  It is FALSE.
            else if (_import == ResourceStrings.dgw(62041) || _import == ResourceStrings.dgw(62054) || _import == ResourceStrings.dgw(50014) || _import == "")
                {
                _output = "";
                _msg = "";

                return true;
                }

            //  Try to parse it as an integer.
            else
                {
                int _intValue = 0;


                // Any other text is tried as an integer. 0 gives false, and any other integer,
                // such as "2" or "-1", gives true.
                if (int.TryParse(_import, out _intValue))
                    {
                    if (_intValue == 0)
                        {
                        _output = "";
                        _msg = "";
                        }
                    else
                        {
                        _output = ResourceStrings.dgw(33727);
                        _msg = "";
                        }

                    return true;
                    }

                //  It cannot be parsed as boolean value.
                else
                    {
                    // Only text that is neither a known word nor an integer fails, and it gets an
                    // empty output.
                    _output = "";
                    _msg = ResourceStrings.dgw(62052);

                    return false;
                    }
                }
            }
        }
    }
