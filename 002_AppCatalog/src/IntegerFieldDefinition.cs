/*
 * A whole-number field type backed by int. TryParse reads stored text with int.TryParse's
 * defaults, and FormatInteger writes it with FieldType.Culture without group separators. TryFormat
 * and TryParseValue accept user input with thousands separators in the current culture and then
 * store it in that plain form. ParseInt and FormatInt are the nullable pair used by
 * IntegerTotalFieldDefinition, and AutoNumberFieldDefinition relies on TryParse and FormatInteger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using KitBase2.IO;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{
    class IntegerFieldDefinition : TypedField<int>
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid IntegerFieldId = new Guid("{0FE94145-A25A-4198-95F1-C9B265428B94}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return IntegerFieldId;
            }
        }

        public IntegerFieldDefinition()
            : this(FieldDefinitionOptions.None)
        { }

        public IntegerFieldDefinition(FieldDefinitionOptions options)
            : base(options)
        { }

        internal IntegerFieldDefinition(IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Must be a whole number (1, 2, 3 etc)";
            }
        }

        public override string TypeDisplayName
        {
            get
            {
                if (IsMandatory)
                {
                    return "Must be a whole number (1, 2, 3 etc)";
                }

                return "Must be a whole number (1, 2, 3 etc) or blank";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Must be a whole number (1, 2, 3 etc).";
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Numeric;
            }
        }

        private const string InvalidIntegerText = "Must be a whole number (1, 2, 3 etc)";

        private const string InvalidIntegerOrBlankText = "Must be a whole number (1, 2, 3 etc) or blank";

        private const string InvalidIntegerSentence = "Must be a whole number (1, 2, 3 etc).";

        private const string InvalidIntegerOrBlankSentence = "Must be a whole number (1, 2, 3 etc) or blank.";

        /// <summary>
        /// Whitespace-only text is a valid blank. Text that does not parse is handed back
        /// unchanged, with isValid false.
        /// </summary>
        internal override string ParseText(string value, out bool isValid, uint flags)
        {
            isValid = true;

            if (value.Trim() == "")
            {
                return "";
            }

            int parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;
                return value;
            }

            return parsed.ToString(lz.cgg);
        }

        /// <summary>
        /// Blank or unparseable text gives null, and otherwise a boxed int.
        /// </summary>
        internal override object GetRawValue(string value, uint flags)
        {
            int parsed;

            if (!TryParse(value, out parsed))
            {
                return null;
            }

            return parsed;
        }

        internal override string GetDefaultValue(FieldRecord record)
        {
            return "";
        }

        /// <summary>
        /// About one sample in ten is blank. The rest lie between 0 and 999,999.
        /// </summary>
        internal override string GenerateSample(Random random, int index)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }

            return random.Next(1000000).ToString(FieldType.Culture);
        }

        /// <summary>
        /// The default integer style allows no group separators, so "1,234" fails here even though
        /// TryFormat accepts it. Values outside the int range, such as "3000000000", also fail.
        /// </summary>
        protected override bool TryParse(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        protected override int Compare3(int left, int right, uint flags)
        {
            return left.CompareTo(right);
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string column, string text, uint flags)
        {
            return builder.Query(column, GetText(text), ValueFormat, false, IsMandatory, false);
        }

        /// <summary>
        /// Checks run in order: not a string, mandatory blank, optional blank, then parse. The
        /// mandatory test comes first so that a required field rejects empty input.
        /// </summary>
        internal override bool TryFormat(object input, out string stored, out string error, uint flags)
        {
            if (input == null || input.GetType() != typeof(string))
            {
                stored = "";
                error = "Not a string";

                return false;
            }

            if (IsMandatory && ((string)input).Trim() == "")
            {
                stored = "";
                error = NullText;

                return false;
            }

            if (((string)input).Trim() == "")
            {
                stored = "";
                error = "";

                return true;
            }

            int parsed;

            // AllowThousands lets "1,234" under en-US parse to 1234, which is then stored as
            // "1234".
            if (!int.TryParse((string)input, NumberStyles.Integer | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a whole number (1, 2, 3 etc)";
                }
                else
                {
                    error = "Must be a whole number (1, 2, 3 etc) or blank";
                }

                return false;
            }

            stored = FormatInteger(parsed);
            error = "";

            return true;
        }

        /// <summary>
        /// The default int format has no group separators, so the output can be read back by
        /// TryParse.
        /// </summary>
        internal static string FormatInteger(int value)
        {
            return value.ToString(FieldType.Culture);
        }

        internal override bool ComputeFlag(uint flags)
        {
            return true;
        }

        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Integer;
            }
        }

        /// <summary>
        /// Blank gives null with isValid true, and unparseable text gives null with isValid false.
        /// </summary>
        internal override int? ParseInt(string value, out bool isValid)
        {
            if (value.Trim() == "")
            {
                isValid = true;

                return null;
            }

            int parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;

                return null;
            }

            isValid = true;

            return parsed;
        }

        internal override string FormatInt(int? value)
        {
            if (value == null)
            {
                return "";
            }

            return FormatInteger((int)value);
        }

        internal override bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Applies the same steps as TryFormat without the type check. input must not be null,
        /// because Trim is called on it.
        /// </summary>
        internal override bool TryParseValue(string input, out string stored, out string error, bool strict)
        {
            if (IsMandatory && input.Trim() == "")
            {
                stored = "";
                error = NullText;

                return false;
            }

            if (input.Trim() == "")
            {
                stored = "";
                error = "";

                return true;
            }

            int parsed;

            if (!int.TryParse(input, NumberStyles.Integer | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a whole number (1, 2, 3 etc)";
                }
                else
                {
                    error = "Must be a whole number (1, 2, 3 etc) or blank";
                }

                return false;
            }

            stored = FormatInteger(parsed);
            error = "";

            return true;
        }
    }
}
