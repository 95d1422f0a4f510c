/*
 * A decimal field type backed by double. Stored text is written with FieldType.Culture and read
 * back by TryParse with NumberStyles.Float in that same culture. TryFormat and TryParseValue read
 * user input with double.TryParse's current-culture defaults and then rewrite it in the stored
 * form. ParseDouble and FormatDouble are the nullable pair that DecimalTotalFieldDefinition uses
 * to add values together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using KitBase2.IO;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{
    class DecimalFieldDefinition : TypedField<double>
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid DecimalFieldId = new Guid("{0EB4F824-B1C8-40BC-84C7-F54C605285F0}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return DecimalFieldId;
            }
        }

        public DecimalFieldDefinition()
            : this(FieldDefinitionOptions.None)
        { }

        public DecimalFieldDefinition(FieldDefinitionOptions options)
            : base(options)
        { }

        internal DecimalFieldDefinition(IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Must be a decimal number (e.g. 1.517)";
            }
        }

        public override string TypeDisplayName
        {
            get
            {
                if (IsMandatory)
                {
                    return "Must be a decimal number (e.g. 1.517)";
                }

                return "Must be a decimal number (e.g. 1.517) or blank";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Must be a decimal number (e.g. 1.517).";
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Numeric;
            }
        }

        private const string InvalidDecimalText = "Must be a decimal number (e.g. 1.517)";

        private const string InvalidDecimalOrBlankText = "Must be a decimal number (e.g. 1.517) or blank";

        private const string InvalidDecimalSentence = "Must be a decimal number (e.g. 1.517).";

        private const string InvalidDecimalOrBlankSentence = "Must be a decimal number (e.g. 1.517) or blank.";

        /// <summary>
        /// Whitespace-only text is a valid blank. Text that will not parse is returned as it is,
        /// with isValid false.
        /// </summary>
        internal override string ParseText(string value, out bool isValid, uint flags)
        {
            isValid = true;

            if (value.Trim() == "")
            {
                return "";
            }

            double parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;
                return value;
            }

            return parsed.ToString(lz.cgi);
        }

        /// <summary>
        /// Blank or unparseable text gives null, and otherwise a boxed double.
        /// </summary>
        internal override object GetRawValue(string value, uint flags)
        {
            double parsed;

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
        /// About one sample in ten is blank. The others scale an integer from 0 to 999,999,999 by
        /// 0.0000001, giving values from 0 up to just under 100. For example, 15170000 gives about
        /// 1.517.
        /// </summary>
        internal override string GenerateSample(Random random, int index)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }

            return (random.Next(1000000000) * 0.0000001).ToString(FieldType.Culture);
        }

        /// <summary>
        /// NumberStyles.Float allows surrounding whitespace, a leading sign, a decimal point and an
        /// exponent, but no group separators.
        /// </summary>
        protected override bool TryParse(string value, out double result)
        {
            return double.TryParse(value, NumberStyles.Float, FieldType.Culture, out result);
        }

        protected override int Compare3(double left, double right, uint flags)
        {
            return left.CompareTo(right);
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string column, string text, uint flags)
        {
            return builder.Query(column, GetText(text), ValueFormat, false, IsMandatory, false);
        }

        /// <summary>
        /// Checks run in order: not a string, mandatory blank, optional blank, then parse. The
        /// mandatory test must come before the blank test so that a required field cannot be left
        /// empty.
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

            double parsed;

            // This overload uses the current culture and allows group separators. For example,
            // "1,234.5" under en-US is accepted and stored as "1234.5".
            if (!double.TryParse((string)input, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a decimal number (e.g. 1.517)";
                }
                else
                {
                    error = "Must be a decimal number (e.g. 1.517) or blank";
                }

                return false;
            }

            stored = FormatDecimal(parsed);
            error = "";

            return true;
        }

        /// <summary>
        /// The default double format adds no group separators, so TryParse with NumberStyles.Float
        /// can read the result back.
        /// </summary>
        internal static string FormatDecimal(double value)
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
                return AccessFlags.Decimal;
            }
        }

        /// <summary>
        /// Blank gives null with isValid true, and unparseable text gives null with isValid false,
        /// so callers can tell an empty value from a bad one.
        /// </summary>
        internal override double? ParseDouble(string value, out bool isValid)
        {
            if (value.Trim() == "")
            {
                isValid = true;

                return null;
            }

            double parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;

                return null;
            }

            isValid = true;

            return parsed;
        }

        internal override string FormatDouble(double? value)
        {
            if (value == null)
            {
                return "";
            }

            return FormatDecimal((double)value);
        }

        internal override bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the same steps as TryFormat without the type check. input must not be null, because
        /// Trim is called on it.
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

            double parsed;

            if (!double.TryParse(input, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a decimal number (e.g. 1.517)";
                }
                else
                {
                    error = "Must be a decimal number (e.g. 1.517) or blank";
                }

                return false;
            }

            stored = FormatDecimal(parsed);
            error = "";

            return true;
        }
    }
}
