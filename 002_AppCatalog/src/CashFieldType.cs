/*
 * Defines a decimal field type that turns user text into a decimal and writes it back as text.
 * User input comes in through TryParseValue or TryFormat. TryParseValue first strips currency
 * symbols. Both check the mandatory flag before parsing, then rewrite the number with
 * FormatDecimal in FieldType.Culture. Stored text is read back through TryParse, ParseText,
 * GetRawValue and ParseDecimal, all of which parse with NumberStyles.Number in FieldType.Culture.
 * Combine adds two stored texts and treats a blank or unparsable side as missing.
 */
namespace App.Catalog
{

    using System;
    using CymeNex.Database.FieldDefinitions;
    using System.Globalization;

    internal class CashFieldType : TypedField<decimal>
    {
        /// <summary>
        /// Read from the resource table when the class is initialised. FieldTypeRegistry uses it as
        /// the dictionary key for this type's factory, so it must differ from every other
        /// registered id, or the registry's Dictionary.Add throws.
        /// </summary>
        internal static readonly Guid CashTypeId = new Guid(ResourceStrings.Get(57557));

        public override Guid TypeId
        {
            get
            {
                return CashTypeId;
            }
        }

        public CashFieldType() : this(FieldDefinitionOptions.None)
        {
        }
        public CashFieldType(FieldDefinitionOptions optionFlags) : base(optionFlags)
        {
        }
        internal CashFieldType(System.Collections.Generic.IEnumerable<GuidPair> options) : base(options)
        {
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(57854);
            }
        }

        /// <summary>
        /// The name shown depends on the mandatory option, so the same type shows one of two
        /// resource strings according to how its options were applied.
        /// </summary>
        public override string TypeDisplayName
        {
            get
            {
                if (base.IsMandatory)
                {
                    return ResourceStrings.Get(57608);
                }
                return ResourceStrings.Get(57645);
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(57673);
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Big;
            }
        }

        /// <summary>
        /// Normalises stored text. Blank or whitespace-only text is valid and becomes empty.
        /// Unparsable text comes back unchanged with valid set to false. A parsed number is
        /// rewritten with a format string from the resource table. Text must not be null, because
        /// Trim is called on it first.
        /// </summary>
        internal override string ParseText(string text, out bool valid, uint flags)
        {
            valid = true;
            if (text.Trim() == "")
            {
                return "";
            }
            decimal num1;
            if (!this.TryParse(text, out num1))
            {
                valid = false;
                return text;
            }
            return num1.ToString(ResourceStrings.Get(57706));
        }

        /// <summary>
        /// Returns the parsed value boxed as decimal, or null when TryParse fails. Blank text also
        /// fails, so here an empty field and bad input both give null.
        /// </summary>
        internal override object GetRawValue(string text, uint flags)
        {
            decimal num1;
            if (!this.TryParse(text, out num1))
            {
                return null;
            }
            return num1;
        }

        internal override string GetDefaultValue(FieldRecord record)
        {
            return "";
        }

        /// <summary>
        /// About one call in ten (Next(10) returning 0) gives a blank sample. Otherwise an integer
        /// from 0 to 99,999,999 is scaled by 0.01m, so 12345678 becomes 123456.78 and 5 becomes
        /// 0.05. The result keeps two decimal places from the 0.01m factor when written in
        /// FieldType.Culture.
        /// </summary>
        internal override string GenerateSample(Random random, int index)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            return ((decimal)random.Next(100000000) * 0.01m).ToString(FieldType.Culture);
        }

        /// <summary>
        /// NumberStyles.Number allows surrounding white space, a leading or trailing sign, a
        /// decimal point and group separators, but no currency symbol or exponent. The separators
        /// are those of FieldType.Culture.
        /// </summary>
        protected override bool TryParse(string text, out decimal result)
        {
            return decimal.TryParse(text, NumberStyles.Number, FieldType.Culture, out result);
        }

        /// <summary>
        /// The mode argument plays no part; values compare numerically.
        /// </summary>
        protected override int Compare3(decimal first, decimal second, uint mode)
        {
            return first.CompareTo(second);
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string fieldName, string value, uint flags)
        {
            return builder.Query(fieldName, this.GetText(value), this.ValueFormat, false, this.IsMandatory, false);
        }

        /// <summary>
        /// Accepts only a value whose runtime type is exactly string; anything else, null included,
        /// fails with a resource error. The mandatory test runs before the blank test, so blank
        /// input fails for a mandatory field but succeeds with empty output for an optional one.
        /// </summary>
        internal override bool TryFormat(object value, out string formatted, out string error, uint flags)
        {
            if (((value == null) || (value.GetType() != typeof(string))))
            {
                formatted = "";
                error = ResourceStrings.Get(57719);
                return false;
            }
            if ((this.IsMandatory && (((string)value).Trim() == "")))
            {
                formatted = "";
                error = NullText;
                return false;
            }
            if ((((string)value).Trim() == ""))
            {
                formatted = "";
                error = "";
                return true;
            }
            decimal num1;
            // This parse uses the current culture's number settings, whereas TryParse uses
            // FieldType.Culture. FormatDecimal then writes the number in FieldType.Culture, so
            // what is stored can differ in separators from what was typed.
            if (!decimal.TryParse(((string)value), out num1))
            {
                formatted = "";
                if (this.IsMandatory)
                {
                    error = ResourceStrings.Get(57480);
                }
                else
                {
                    error = ResourceStrings.Get(57516);
                }
                return false;
            }
            formatted = FormatDecimal(num1);
            error = "";
            return true;
        }

        /// <summary>
        /// Uses FieldType.Culture's general format, which keeps the decimal's own scale, so 3.750m
        /// is written with three fractional digits.
        /// </summary>
        internal static string FormatDecimal(decimal a)
        {
            return a.ToString(FieldType.Culture);
        }

        internal override bool IsCountable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adds two stored texts, each read through ParseDecimal. If both sides are valid, a null
        /// side is skipped: 1.5 with blank gives 1.5, 1.5 with 2.25 gives 3.75, and two blanks give
        /// empty text. If the first side is invalid, the second side's parse is returned (empty if
        /// it is blank or invalid too). If only the second side is invalid, the first is returned.
        /// A sum beyond decimal's range throws OverflowException.
        /// </summary>
        internal override string Combine(string first, string second)
        {
            bool flag;
            decimal? num1 = this.ParseDecimal(first, out flag);
            bool flag2;
            decimal? num2 = this.ParseDecimal(second, out flag2);
            if (flag)
            {
                if (flag2)
                {
                    if (!num1.HasValue)
                    {
                        return this.FormatDecimal(num2);
                    }
                    if (!num2.HasValue)
                    {
                        return this.FormatDecimal(num1);
                    }
                    return this.FormatDecimal(num1.Value + num2.Value);
                }
                return this.FormatDecimal(num1);
            }
            return this.FormatDecimal(num2);
        }

        internal override bool ComputeFlag(uint flags)
        {
            return true;
        }

        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Middle;
            }
        }

        /// <summary>
        /// Blank text gives null with valid true, and unparsable text gives null with valid false.
        /// The valid flag is the only thing that separates an empty field from bad input.
        /// </summary>
        internal override decimal? ParseDecimal(string text, out bool valid)
        {
            if (text.Trim() == "")
            {
                valid = true;
                return null;
            }
            decimal num1;
            if (!this.TryParse(text, out num1))
            {
                valid = false;
                return null;
            }
            valid = true;
            return num1;
        }

        /// <summary>
        /// Null becomes empty text, the reverse of ParseDecimal's blank case.
        /// </summary>
        internal override string FormatDecimal(decimal? value)
        {
            if (!value.HasValue)
            {
                return "";
            }
            return FormatDecimal(value.Value);
        }

        internal override bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Removes every occurrence of a fixed resource string and of the current culture's
        /// currency symbol before any check, so the blank and mandatory tests see only what
        /// remains. With a current symbol of $, "$1,234.50" becomes "1,234.50", parses as 1234.50
        /// and is written back in FieldType.Culture. The strict argument is not used, and input
        /// must not be null.
        /// </summary>
        internal override bool TryParseValue(string input, out string formatted, out string error, bool strict)
        {
            input = input.Replace(ResourceStrings.Get(57559), "");
            input = input.Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, "");
            if ((this.IsMandatory && (input.Trim() == "")))
            {
                formatted = "";
                error = NullText;
                return false;
            }
            if ((input.Trim() == ""))
            {
                formatted = "";
                error = "";
                return true;
            }
            decimal num1;
            if (!decimal.TryParse(input, out num1))
            {
                formatted = "";
                if (this.IsMandatory)
                {
                    error = ResourceStrings.Get(57480);
                }
                else
                {
                    error = ResourceStrings.Get(57516);
                }
                return false;
            }
            formatted = FormatDecimal(num1);
            error = "";
            return true;
        }
    }
}
