/*
 * Defines a date-only field type stored as text in one exact format taken from the resource table.
 * Stored text is read with TryParseExact in FieldType.Culture as UTC, through TryParse, ParseText,
 * GetRawValue and ParseDate. User input in TryFormat and TryParseValue is read loosely in the
 * current culture and rejected if it carries a time of day. FormatDate then rewrites it in the
 * exact storage format. TryParseValue also accepts a bare year number as a fallback.
 */
namespace App.Catalog
{

    using System;
    using CymeNex.Database.FieldDefinitions;
    using System.Globalization;

    internal class DateFieldType : TypedField<DateTime>
    {
        /// <summary>
        /// Read from the resource table at class initialisation and used by FieldTypeRegistry as
        /// this type's dictionary key, so it must be unique among registered ids.
        /// </summary>
        internal static readonly Guid DateTypeId = new Guid(ResourceStrings.Get(58133));

        public override Guid TypeId
        {
            get
            {
                return DateTypeId;
            }
        }

        public DateFieldType() : this(FieldDefinitionOptions.None)
        {
        }
        public DateFieldType(FieldDefinitionOptions optionFlags) : base(optionFlags)
        {
        }
        internal DateFieldType(System.Collections.Generic.IEnumerable<GuidPair> options) : base(options)
        {
        }

        public override string TypeName
        {
            get
            {
                return ResourceStrings.Get(57584);
            }
        }

        /// <summary>
        /// One of two resource names is chosen according to whether the mandatory option is set.
        /// </summary>
        public override string TypeDisplayName
        {
            get
            {
                if (base.IsMandatory)
                {
                    return ResourceStrings.Get(57595);
                }
                return ResourceStrings.Get(57374);
            }
        }

        public override string TypeDescription
        {
            get
            {
                return ResourceStrings.Get(57402);
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Small;
            }
        }

        /// <summary>
        /// Blank text is valid and becomes empty, and unparsable text is returned unchanged with
        /// valid false. Parsed dates are rewritten with a format string from the resource table.
        /// Text must not be null, because of the Trim call.
        /// </summary>
        internal override string ParseText(string text, out bool valid, uint flags)
        {
            valid = true;
            if (text.Trim() == "")
            {
                return "";
            }
            DateTime time1;
            if (!this.TryParse(text, out time1))
            {
                valid = false;
                return text;
            }
            return time1.ToString(ResourceStrings.Get(57454));
        }

        /// <summary>
        /// Gives the parsed DateTime boxed, or null when TryParse fails, which blank text also
        /// does.
        /// </summary>
        internal override object GetRawValue(string text, uint flags)
        {
            DateTime time1;
            if (!this.TryParse(text, out time1))
            {
                return null;
            }
            return time1;
        }

        internal override string GetDefaultValue(FieldRecord record)
        {
            return "";
        }

        /// <summary>
        /// One call in ten gives a blank sample. Otherwise a fixed UTC start is moved forward by
        /// Next(730), from 0 to 729 whole days. The result is written in the exact storage format,
        /// so TryParse reads it back.
        /// </summary>
        internal override string GenerateSample(Random random, int index)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            else
            {
                DateTime time2 = new DateTime(1999, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                time2 = time2.AddDays((double)random.Next(730));
                return time2.ToString(ResourceStrings.Get(57452), FieldType.Culture);
            }
        }

        /// <summary>
        /// Accepts only text that matches the resource format exactly in FieldType.Culture.
        /// AssumeUniversal treats zone-less text as UTC, and AdjustToUniversal keeps it there, so
        /// the result has Kind Utc and the same clock fields as the text. On failure result is
        /// DateTime.MinValue.
        /// </summary>
        protected override bool TryParse(string text, out DateTime result)
        {
            DateTime time1;
            if (!DateTime.TryParseExact(text, ResourceStrings.Get(57452), FieldType.Culture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time1))
            {
                result = DateTime.MinValue;
                return false;
            }
            result = time1;
            return true;
        }

        /// <summary>
        /// The mode argument is ignored, and CompareTo compares ticks without regard to Kind.
        /// </summary>
        protected override int Compare3(DateTime first, DateTime second, uint mode)
        {
            return first.CompareTo(second);
        }

        /// <summary>
        /// Unlike the cash type, this calls builder.Search, passing the GetText form of the value
        /// and the mandatory flag.
        /// </summary>
        internal override IBindableView ConvertValue(IQueryBuilder builder, string fieldName, string value, uint flags)
        {
            return builder.Search(fieldName, this.GetText(value), base.IsMandatory);
        }

        /// <summary>
        /// Same gates as the cash type. Only an exact string is accepted, blank fails when
        /// mandatory, and blank is otherwise accepted as empty.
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
            DateTime time1;
            // Loose parse in the current culture. AssumeLocal keeps the clock fields of zone-less
            // text, so FormatDate writes the date as typed.
            if (!DateTime.TryParse(((string)value), CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out time1))
            {
                formatted = "";
                if (this.IsMandatory)
                {
                    error = ResourceStrings.Get(57457);
                }
                else
                {
                    error = ResourceStrings.Get(58251);
                }
                return false;
            }
            // Any time other than midnight is refused, so a valid date with 10:30 fails with a
            // resource error, while an explicit 00:00 passes.
            if ((time1.TimeOfDay.TotalMilliseconds != 0))
            {
                formatted = "";
                error = ResourceStrings.Get(58284);
                return false;
            }
            formatted = FormatDate(time1);
            error = "";
            return true;
        }

        /// <summary>
        /// Writes in the same exact format TryParse reads, so the output round-trips through
        /// TryParse.
        /// </summary>
        internal static string FormatDate(DateTime a)
        {
            return a.ToString(ResourceStrings.Get(57452), FieldType.Culture);
        }

        internal override bool ComputeFlag(uint flags)
        {
            return true;
        }

        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Left;
            }
        }

        /// <summary>
        /// Blank gives null with valid true; unparsable gives null with valid false.
        /// </summary>
        internal override DateTime? ParseDate(string text, out bool valid)
        {
            if (text.Trim() == "")
            {
                valid = true;
                return null;
            }
            DateTime time1;
            if (!this.TryParse(text, out time1))
            {
                valid = false;
                return null;
            }
            valid = true;
            return time1;
        }

        internal override string FormatDate(DateTime? value)
        {
            if (value.HasValue)
            {
                return FormatDate(value.Value);
            }
            return "";
        }

        internal override bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Unlike the cash type, nothing is stripped before the checks. The mandatory test precedes
        /// the blank test, and strict is unused.
        /// </summary>
        internal override bool TryParseValue(string input, out string formatted, out string error, bool strict)
        {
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
            DateTime time1;
            if (!DateTime.TryParse(input, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out time1))
            {
                int num1;
                // When the general parse fails, a whole number from 1 to 9999 is taken as January
                // 1 of that year, so input 250 becomes January 1 of year 250. The range check
                // keeps the DateTime constructor from throwing on years it cannot hold. These
                // failure messages come from different resource keys than TryFormat's.
                if (int.TryParse(input, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out num1) && num1 >= 1 && num1 <= 9999)
                {
                    formatted = FormatDate(new DateTime(num1, 1, 1));
                    error = "";
                    return true;
                }
                formatted = "";
                if (this.IsMandatory)
                {
                    error = ResourceStrings.Get(58312);
                }
                else
                {
                    error = ResourceStrings.Get(58346);
                }
                return false;
            }
            // As in TryFormat, a date carrying any time of day is rejected.
            if ((time1.TimeOfDay.TotalMilliseconds != 0))
            {
                formatted = "";
                error = ResourceStrings.Get(58284);
                return false;
            }
            formatted = FormatDate(time1);
            error = "";
            return true;
        }
    }
}
