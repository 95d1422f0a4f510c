/*
 * Defines a date-only field whose values are stored as text in the fixed DateFormat pattern and
 * shown in the current culture's short date pattern. User input comes in through
 * TryConvertToStorage or TryParseValue. Both reject blank input on mandatory fields and accept
 * blank otherwise. Both refuse any input with a time of day and write the date with FormatDate.
 * Only TryParseValue also accepts a bare year number. Every read of stored text (display, sorting,
 * searching) goes through TryParseStoredValue. That method accepts only the exact DateFormat
 * pattern, so stored text in any other shape counts as invalid.
 */
using System;
using System.Globalization;
using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition for the System.DateTime data type.
    /// </summary>
    public class FieldDefinition_Date : ParsedFieldDefinition<DateTime>
    { 
        /// <summary>
        /// Storage pattern shared by FormatDate, TryParseStoredValue and GenerateRandomValue.
        /// Changing it would make previously stored values fail to parse.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Read on every access, so it follows the current culture at the moment of formatting
        /// rather than at startup.
        /// </summary>
        internal static string UserDateFormat { get { return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern; } }
        private const string InvalidDateMessage = "Must be a valid date or year";
        private const string InvalidDateOrBlankMessage = "Must be a valid date, year or blank";
        private const string InvalidDateMessageForImport = "Must be a valid date or year.";
        private const string InvalidDateOrBlankMessageForImport = "Must be a valid date, year or blank.";

        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId5; }
        }

        #region *** Constructors ***
        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Date class.
        /// </summary>
        public FieldDefinition_Date() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Date class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinition_Date(FieldDefinitionOptions options) : base(options) { }
        #endregion
        internal FieldDefinition_Date(System.Collections.Generic.IEnumerable<IdPair> parameters) : base(parameters) { }
        


        #region *** Implementation of FieldDefinition ***

        /// <summary>
        /// Gets the string used to describe this kind of FieldDefinition
        /// </summary>
        public override string Description
        {
            get { return "Date"; }
        }

        public override string DescriptionForImport
        {
            // Note that the "Compulsory" wording is returned when the field is mandatory.
            get { return IsMandatory ? "Date . Compulsory" : "Date"; }
        }

        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get { return "Enter a valid date or year."; }
        }
        
        
        /// <summary>
        /// Gets the text alignment of the text in this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Center; }
        }

        /// <summary>
        /// Gets a string for viewing the given value.
        /// </summary>
        /// <param name="storedValue">The non-null value to convert into a string.</param>
        internal override string FormatValue(string storedValue, out bool isValid, uint callDepth)
        {
            isValid = true;
            if (storedValue.Trim() == "")
            {
                return "";
            }
            DateTime dtParsed;
            // Stored text that does not match the storage pattern is returned unchanged with
            // isValid false instead of throwing.
            if (!TryParseStoredValue(storedValue, out dtParsed))
            {
                isValid = false;
                return storedValue;
            }
            return dtParsed.ToString(UserDateFormat);
        }

        /// <summary>
        /// Gets the text manipulated into a data type, or null if the text was invalid and yield the value to use when searching or graphing.
        /// </summary>
        /// <param name="storedValue">The value to convert.</param>
        /// <param name="iff">The iff number.</param>
        internal override object ParseObject(string storedValue, uint iff)
        {
            DateTime dtParsed;
            if (!TryParseStoredValue(storedValue, out dtParsed))
            {
                return null;
            }
            return dtParsed;
        }
        #endregion

        #region *** Implementation of FieldDefinitionStored ***
        internal override string TestValue(Field field)
        {
            return "";
        }

        /// <summary>
        /// One call in ten returns blank. Otherwise it adds 0 to 729 days to the fixed base date
        /// and writes the result in the storage pattern, so generated values always parse back.
        /// </summary>
        internal override string GenerateRandomValue(Random random, int iff)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            var dateBase = new DateTime(1999, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dateBase = dateBase.AddDays(random.Next(365*2));
            return dateBase.ToString(DateFormat, StorageCulture);
        }
        protected override bool TryParseStoredValue(string value, out System.DateTime dOut)
        {
            DateTime iParsed;
            // Requires the exact DateFormat pattern. Assuming and adjusting to universal time
            // leaves a midnight value unshifted, with Kind set to Utc. On failure dOut is
            // DateTime.MinValue.
            if (!System.DateTime.TryParseExact(value, DateFormat, StorageCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out iParsed))
            {
                dOut = DateTime.MinValue;
                return false;
            }
            dOut = iParsed;
            return true;
        }
        protected override int CompareParsedValues(System.DateTime x, System.DateTime y, uint callDepth)
        {
            return x.CompareTo(y);
        }
        internal override IDataEntryControl CreateControl(IControlContainer container, string id, string requestedUserText, uint iff)
        {
            return container.CreateDateControl(id, FormatChecked(requestedUserText), IsMandatory);
        }

        /// <summary>
        /// Accepts only a string; any other type, or null, fails with the internal error message.
        /// Unlike TryParseValue, there is no bare-year fallback here.
        /// </summary>
        internal override bool TryConvertToStorage(object value, out string storedValue, out string report, uint iff)
        {
            if (value == null || value.GetType() != typeof(String))
            {
                storedValue = "";
                report = InternalErrorMessage;
                return false;
            }
            if (IsMandatory && ((string)value).Trim() == "")
            {
                storedValue = "";
                report = CannotBeBlankMessage;
                return false;
            }
            if (((string)value).Trim() == "")
            {
                storedValue = "";
                report = "";
                return true;
            }
            DateTime newValueParsed;

            // Parses with the current culture. Text with no time part yields midnight, which
            // passes the time-of-day check below.
            if (!DateTime.TryParse((string) value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal,
                out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? "Must be a valid date or year" : "Must be a valid date, year or blank";
                return false;
            }

            // Any non-zero time is refused rather than dropped. For example, a date followed by
            // 14:30 fails here, while the same date alone is stored.
            if (newValueParsed.TimeOfDay.TotalMilliseconds != 0)
            {
                storedValue = "";
                report = "Time of day in this date must not be specified.";
                return false;
            }
            storedValue = FormatDate(newValueParsed);
            report = "";
            return true;
        }

        internal static string FormatDate(DateTime value)
        {
            return value.ToString(DateFormat, StorageCulture);
        }


        internal override bool SupportsDefaults(uint iff)
        {
            return true;
        }
        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.Date; }
        }

        /// <summary>
        /// Blank text is a valid empty value (null with storedValueValid true). Text that does not
        /// match the storage pattern is null with storedValueValid false, so callers can tell empty
        /// from invalid.
        /// </summary>
        internal override DateTime? ParseDateTime(string searchText, out bool storedValueValid)
        {
            if (searchText.Trim() == "")
            {
                storedValueValid = true;
                return null;
            }
            DateTime dtResult;
            if (!TryParseStoredValue(searchText, out dtResult))
            {
                storedValueValid = false;
                return null;
            }
            storedValueValid = true;
            return dtResult;
        }
        internal override string FormatDateTime(DateTime? o)
        {
            if (o.HasValue)
            {
                return FormatDate(o.Value);
            }
            return "";
        }

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

        /// <summary>
        /// Takes a plain string, so there is no type check, unlike TryConvertToStorage.
        /// </summary>
        internal override bool TryParseValue(string value, out string storedValue, out string report, bool serverSide)
        {
            if (IsMandatory && value.Trim() == "")
            {
                storedValue = "";
                report = CannotBeBlankMessage;
                return false;
            }
            if (value.Trim() == "")
            {
                storedValue = "";
                report = "";
                return true;
            }
            DateTime newValueParsed;
            if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out newValueParsed))
            {
                // Reached only when the general date parse fails. A whole number from 1 to 9999
                // becomes January 1 of that year. For example, 2015 is stored as that year's first
                // day in the storage pattern. A number outside that range, such as 0 or 10000,
                // falls through to the error.
                int year;
                if (int.TryParse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out year) && year >= 1 && year <= 9999)
                {
                    storedValue = FormatDate(new DateTime(year, 1, 1));
                    report = "";
                    return true;
                }
                storedValue = "";
                // The error text is read from StringTable, with a different entry for mandatory
                // fields.
                report = IsMandatory ? StringTable.GetString(43579) : StringTable.GetString(43741);
                return false;
            }
            if (newValueParsed.TimeOfDay.TotalMilliseconds != 0)
            {
                storedValue = "";
                report = "Time of day in this date must not be specified.";
                return false;
            }
            storedValue = FormatDate(newValueParsed);
            report = "";
            return true;
        }
        #endregion

        /// <summary>
        /// The identifier text comes from StringTable and is read when the class's static fields
        /// are first initialized.
        /// </summary>
        internal static readonly Guid FieldDefinitionTypeId5 = new Guid(StringTable.GetString(43768));
    }
}
