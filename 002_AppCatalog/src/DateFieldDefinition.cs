/*
 * A date/time field type that stores values in UTC, using the sortable "s" pattern in
 * FieldType.Culture. TryFormat and TryParseValue read user input in the current culture, treat it
 * as local time, convert it to UTC and write the sortable form. TryParse is the single reader of
 * that stored form, and ParseText, GetRawValue and ParseTimestamp all go through it. ParseText
 * turns stored text back into local time for display. In TryFormat and TryParseValue, blank input
 * is accepted unless the field is mandatory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CymeNex.Database.FieldDefinitions;

namespace App.Catalog
{
    class DateFieldDefinition : TypedField<DateTime>
    {

        /// <summary>
        /// The GUID associated with this field type.
        /// </summary>
        internal readonly static Guid DateFieldId = new Guid("{8EF2B51A-06E0-425F-B9EA-BEE2B88F6CF4}");

        /// <summary>
        /// Gets this field defintion's type identifier.
        /// </summary>
        public override Guid TypeId
        {
            get
            {
                return DateFieldId;
            }
        }

        /// <summary>
        /// The format string for parsing 'DateTime' values to and from strings.
        /// </summary>
        private const string SortableFormat = "s";

        public DateFieldDefinition()
            : this(FieldDefinitionOptions.None)
        { }

        public DateFieldDefinition(FieldDefinitionOptions options)
            : base(options)
        { }

        internal DateFieldDefinition(IEnumerable<GuidPair> pairs)
            : base(pairs)
        { }

        public override string TypeName
        {
            get
            {
                return "Must be a valid date/time";
            }
        }

        /// <summary>
        /// The wording depends on IsMandatory, because only an optional field may be left blank.
        /// </summary>
        public override string TypeDisplayName
        {
            get
            {
                if (IsMandatory)
                {
                    return "Must be a valid date/time";
                }

                return "Must be a valid date/time or blank";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "Must be a valid date/time.";
            }
        }

        public override SortDirection ValueFormat
        {
            get
            {
                return SortDirection.Chronological;
            }
        }

        private const string InvalidDateText = "Must be a valid date/time";

        private const string InvalidDateOrBlankText = "Must be a valid date/time or blank";

        private const string InvalidDateSentence = "Must be a valid date/time.";

        private const string InvalidDateOrBlankSentence = "Must be a valid date/time or blank.";

        /// <summary>
        /// Whitespace-only text counts as a valid blank. Stored text that does not match the
        /// sortable pattern is returned unchanged with isValid false. A valid value is shown in
        /// local time with a 12-hour clock and the current culture's AM/PM designator. For example,
        /// "2000-03-05T14:07:09" on a UTC+1 machine gives "2000-03-05 03:07:09 PM".
        /// </summary>
        internal override string ParseText(string value, out bool isValid, uint flags)
        {
            isValid = true;

            if (value.Trim() == "")
            {
                return "";
            }

            DateTime parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;
                return value;
            }

            // TryParse yields a UTC value, so this shifts it into the machine's local zone before
            // display.
            parsed = parsed.ToLocalTime();

            return parsed.ToString("yyyy-MM-dd") + " " + parsed.ToString("hh:mm:ss tt");
        }

        /// <summary>
        /// Returns a boxed UTC DateTime, or null when the text does not parse, and that includes
        /// blank text.
        /// </summary>
        internal override object GetRawValue(string value, uint flags)
        {
            DateTime parsed;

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
        /// About one call in ten (random.Next(10) == 0) returns a blank sample.
        /// </summary>
        internal override string GenerateSample(Random random, int index)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }

            // dates fall in 1999 and 2000, with random hours, minutes and seconds
            DateTime sample = new DateTime(1999, 1, 1, random.Next(24), random.Next(60), random.Next(60), DateTimeKind.Utc);
            // The day offset runs from 0 to 729, and 2000 is a leap year, so the latest possible
            // sample falls on 30 December 2000.
            sample = sample.AddDays(random.Next(2 * 365)); // years 1999 and 2000

            return sample.ToString(SortableFormat, FieldType.Culture);
        }

        /// <summary>
        /// Only text in the exact sortable layout is accepted, so input like "03/05/2000" fails
        /// here. AssumeUniversal reads the text as UTC, and AdjustToUniversal keeps the result's
        /// kind as UTC.
        /// </summary>
        protected override bool TryParse(string value, out DateTime result)
        {
            return DateTime.TryParseExact(value, SortableFormat, FieldType.Culture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result);
        }

        /// <summary>
        /// Both values come from TryParse in UTC, so a plain comparison gives chronological order.
        /// </summary>
        protected override int Compare3(DateTime left, DateTime right, uint flags)
        {
            return left.CompareTo(right);
        }

        internal override IBindableView ConvertValue(IQueryBuilder builder, string column, string text, uint flags)
        {
            return builder.Lookup(column, GetText(text), IsMandatory);
        }

        /// <summary>
        /// The checks run in this order: a non-string gives "Not a string", a mandatory blank gives
        /// NullText, and an optional blank succeeds with an empty stored value. Anything else is
        /// parsed in the current culture. For example, "5/3/2000 3:07:09 PM" under en-US on a UTC+1
        /// machine is stored as "2000-05-03T14:07:09".
        /// </summary>
        internal override bool TryFormat(object input, out string stored, out string error, uint flags)
        {
            if (input == null || input.GetType() != typeof(string))
            {
                stored = "";
                error = "Not a string";

                return false;
            }

            // The mandatory test has to come before the plain blank test, or a blank mandatory
            // value would be accepted.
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

            DateTime parsed;

            if (!DateTime.TryParse((string)input, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a valid date/time";
                }
                else
                {
                    error = "Must be a valid date/time or blank";
                }

                return false;
            }

            // Converting to UTC makes the stored text match what TryParse reads back as universal
            // time.
            parsed = parsed.ToUniversalTime();

            stored = FormatDate(parsed);
            error = "";

            return true;
        }

        /// <summary>
        /// Callers pass UTC values, and the "s" pattern carries no offset, so readers of the stored
        /// text treat it as UTC.
        /// </summary>
        internal static string FormatDate(DateTime value)
        {
            return value.ToString(SortableFormat, FieldType.Culture);
        }

        internal override bool ComputeFlag(uint flags)
        {
            return true;
        }

        internal override AccessFlags FieldFlags
        {
            get
            {
                return AccessFlags.Date;
            }
        }

        /// <summary>
        /// Both blank and unparseable text return null, and isValid tells the two apart: true for
        /// blank, false for bad text.
        /// </summary>
        internal override DateTime? ParseTimestamp(string value, out bool isValid)
        {
            if (value.Trim() == "")
            {
                isValid = true;

                return null;
            }

            DateTime parsed;

            if (!TryParse(value, out parsed))
            {
                isValid = false;

                return null;
            }

            isValid = true;

            return parsed;
        }

        internal override string FormatTimestamp(DateTime? value)
        {
            if (value != null)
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
        /// Runs the same checks as TryFormat except the type check. Trim is called on input, so
        /// input must not be null.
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

            DateTime parsed;

            if (!DateTime.TryParse(input, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out parsed))
            {
                stored = "";

                if (IsMandatory)
                {
                    error = "Must be a valid date/time";
                }
                else
                {
                    error = "Must be a valid date/time or blank";
                }

                return false;
            }

            parsed = parsed.ToUniversalTime();

            stored = FormatDate(parsed);
            error = "";

            return true;
        }
    }
}
