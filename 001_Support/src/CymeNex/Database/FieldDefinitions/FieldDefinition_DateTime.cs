using System;
using System.Globalization;
using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition for the System.DateTime data type.
    /// </summary>
    public class FieldDefinition_DateTime : ParsedFieldDefinition<DateTime>
    {
        /// <summary>
        /// Round-trip sortable pattern, yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        private const string DateTimeFormat = "s";
        private const string InvalidDateTimeMessage = "Must be a valid date/time";
        private const string InvalidDateTimeOrBlankMessage = "Must be a valid date/time or blank";
        private const string InvalidDateTimeMessageForImport = "Must be a valid date/time.";
        private const string InvalidDateTimeOrBlankMessageForImport = "Must be a valid date/time or blank.";

        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId2; }
        }

        #region *** Constructors ***

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_DateTime class.
        /// </summary>
        public FieldDefinition_DateTime() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_DateTime class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinition_DateTime(FieldDefinitionOptions options) : base(options) { }
        #endregion
        internal FieldDefinition_DateTime(System.Collections.Generic.IEnumerable<IdPair> parameters) : base(parameters) { }


        #region *** Implementation of FieldDefinition ***
        /// <summary>
        /// Gets the string used to describe this kind of FieldDefinition
        /// </summary>
        public override string Description
        {
            get { return "Date - Time"; }
        }

        public override string DescriptionForImport
        {
            // Note that the "Compulsory" wording is returned when the field is mandatory.
            get { return IsMandatory ? "Date - Time . Compulsory" : "Date, Time"; }
        }

        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get { return "Enter a valid date and time."; }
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
            // isValid starts true and is cleared only when the stored text cannot be parsed and is
            // shown as it is.
            isValid = true;
            if (storedValue.Trim() == "")
            {
                return "";
            }
            DateTime dtParsed;
            if (!TryParseStoredValue(storedValue, out dtParsed))
            {
                isValid = false;
                return storedValue;
            }
            // Values are stored in UTC and shown in local time, so the displayed time depends on
            // the viewer's time zone.
            dtParsed = dtParsed.ToLocalTime();
            // Uses the date pattern of the date field so date and date-time columns show dates the
            // same way.
            return dtParsed.ToString(FieldDefinition_Date.UserDateFormat) + " " + dtParsed.ToString("HH:mm:ss");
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
        internal override string GenerateRandomValue(Random random, int iff)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            // The random time is picked first and then whole days are added, so values range over
            // about two years from 1999-01-01 with any time of day.
            var dtBase = new DateTime(1999, 1, 1, random.Next(24), random.Next(60), random.Next(60), DateTimeKind.Utc);
            dtBase = dtBase.AddDays(random.Next(365 * 2));
            return dtBase.ToString(DateTimeFormat, StorageCulture);
        }
        /// <summary>
        /// AssumeUniversal with AdjustToUniversal returns a UTC value, which matches the UTC
        /// storage format exactly.
        /// </summary>
        protected override bool TryParseStoredValue(string value, out DateTime iOut)
        {
            return DateTime.TryParseExact(value, DateTimeFormat, StorageCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out iOut);
        }
        protected override int CompareParsedValues(DateTime x, DateTime y, uint callDepth)
        {
            return x.CompareTo(y);
        }
        internal override IDataEntryControl CreateControl(IControlContainer container, string id, string requestedUserText, uint iff)
        {
            return container.CreateDateTimeControl(id, FormatChecked(requestedUserText), IsMandatory);
        }
        
        internal override bool TryConvertToStorage(object value, out string storedValue, out string report, uint iff)
        {
            // Only a string is accepted; a null or any other type fails with the generic
            // invalid-input message.
            if (value == null || value.GetType() != typeof(String))
            {
                storedValue = "";
                report = InternalErrorMessage;
                return false;
            }
            // The mandatory check comes before the blank-passes check; if the two were swapped, a
            // mandatory field would accept blanks.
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

            // User text is read in the current culture as local time and then turned into UTC, so
            // 10:00 typed in UTC+2 is stored as 08:00.
            if (!DateTime.TryParse((string) value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal,
                out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? "Must be a valid date/time" : "Must be a valid date/time or blank";
                return false;
            }

            
            newValueParsed = newValueParsed.ToUniversalTime();
            storedValue = FormatDateTime(newValueParsed);
            report = "";
            return true;
        }

        internal static string FormatDateTime(DateTime value)
        {
            return value.ToString(DateTimeFormat, StorageCulture);
        }

        internal override bool SupportsDefaults(uint iff)
        {
            return true;
        }
        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.DateTime; }
        }
        /// <summary>
        /// Reads only the stored UTC format, not user text; blank gives null yet still counts as
        /// valid.
        /// </summary>
        internal override DateTime? ParseDate(string searchText, out bool storedValueValid)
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
        internal override string FormatDate(DateTime? o)
        {
            if (o.HasValue)
            {
                return FormatDateTime(o.Value);
            }
            return "";
        }

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

        /// <summary>
        /// Same rules as TryConvertToStorage but starts from a string, which must not be null
        /// because Trim is called on it.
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
                storedValue = "";
                report = IsMandatory ? InvalidDateTimeMessage : InvalidDateTimeOrBlankMessage;
                return false;
            }
            newValueParsed = newValueParsed.ToUniversalTime();
            storedValue = FormatDateTime(newValueParsed);
            report = "";
            return true;
        }
        #endregion

        /// <summary>
        /// The type id is read from the string table when the class is first used.
        /// </summary>
        internal static readonly Guid FieldDefinitionTypeId2 = new Guid(StringTable.GetString(43125));
    }
}
