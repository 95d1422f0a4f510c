using System;
using System.Globalization;
using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition for storage of monetary values! (uses System.Decimal as the underlying data type.)
    /// </summary>
    public class FieldDefinition_Currency : ParsedFieldDefinition<decimal>
    {
        /// <summary>
        /// The import messages differ from the entry messages only by a trailing full stop.
        /// </summary>
        private const string InvalidCashValueMessage = "Must be a valid cash value";
        private const string InvalidCashValueOrBlankMessage = "Must be a valid cash value or blank";
        private const string InvalidCashValueMessageForImport = "Must be a valid cash value.";
        private const string InvalidCashValueOrBlankMessageForImport = "Must be a valid cash value or blank.";

        #region *** Constructors ***

        internal static readonly Guid FieldDefinitionTypeId4 = new Guid("a3aaa4c5-cf31-4e2a-9a74-e9643339f444");
        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId4; }
        }


        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Currency class.
        /// </summary>
        public FieldDefinition_Currency()
            : this(FieldDefinitionOptions.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Currency class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinition_Currency(FieldDefinitionOptions options) : base(options) { }

        #endregion
        internal FieldDefinition_Currency(System.Collections.Generic.IEnumerable<IdPair> parameters) : base(parameters) { }


        #region *** Implementation of FieldDefinition ***

        /// <summary>
        /// Gets the description of this FieldDefinition kind.
        /// </summary>
        public override string Description
        {
            get { return "Cash Value"; }
        }

        public override string DescriptionForImport
        {
            // As with the date and number types, "Compulsory" is returned when the field is
            // mandatory.
            get { return IsMandatory ? "Cash Value . Compulsory" : "Cash Value"; }
        }

        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get { return "Enter a valid dollar amount."; }
        }

        /// <summary>
        /// Gets the text alignment of the text in this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Right; }
        }

        /// <summary>
        /// Returns the appropriate test display for the field.
        /// </summary>
        internal override string FormatValue(string storedValue, out bool ignoreHtml, uint callDepth)
        {
            ignoreHtml = true;
            if (storedValue.Trim() == "")
            {
                return "";
            }
            decimal d;
            if (!TryParseStoredValue(storedValue, out d))
            {
                ignoreHtml = false;
                return storedValue;
            }
            return d.ToString("C");
        }

        /// <summary>
        /// Gets the text manipulated into a data type, or null if the text was invalid. When searching and sorting a Field with this FieldDefinition, this is the value that is used in comparisons.
        /// </summary>
        /// <param name="storedValue">The value to convert.</param>
        internal override object ParseObject(string storedValue, uint callDepth)
        {
            decimal d;
            if (!TryParseStoredValue(storedValue, out d))
            {
                return null;
            }
            return d;
        }
        #endregion

        #region *** Tests ***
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
            // Whole cents from 0.00 up to 999,999.99; the decimal multiply keeps them exact.
            return (random.Next(100000000)*0.01m).ToString(StorageCulture);
        }
        #endregion

        #region *** Implementation of ParsedFieldDefinition<decimal> ***
        /// <summary>
        /// Stored amounts use the storage culture with thousands separators allowed, independent of
        /// the user's locale.
        /// </summary>
        protected override bool TryParseStoredValue(string value, out decimal dOut)
        {
            return decimal.TryParse(value, NumberStyles.Number, StorageCulture, out dOut);
        }
        protected override int CompareParsedValues(decimal x, decimal y, uint callDepth)
        {
            return x.CompareTo(y);
        }
        #endregion

        internal override IDataEntryControl CreateControl(IControlContainer container, string id, string requestedUserText, uint iff)
        {
            return container.CreateTextControl(id, FormatChecked(requestedUserText), FieldTextAlignment, false, IsMandatory, false);
        }
        
        /// <summary>
        /// When implemented in a derived class, used to convert human readable text into a format computer friendly. Returns true if the user text is considered valid.
        /// </summary>
        /// <param name="value">The text supplied by the user.</param>
        /// <param name="storedValue">When successful, the text to save into the database.</param>
        /// <param name="report">The message to display to the user if this text is considered invalid.</param>
        /// <param name="iff">The iff number.</param>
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
            decimal newValueParsed;
            // Parses in the current culture but stores in the storage culture, so a local decimal
            // comma becomes the storage form.
            if (!decimal.TryParse((string)value, out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? InvalidCashValueMessage : InvalidCashValueOrBlankMessage;
                return false;
            }
            storedValue = FormatDecimal(newValueParsed);
            report = "";
            return true;
        }

        internal static string FormatDecimal(decimal value)
        {
            return value.ToString(StorageCulture);
        }

        internal override bool IsAdditive
        {
            get { return true; }
        }

        /// <summary>
        /// Adds the two stored amounts when both read as valid; a blank side yields the other, and
        /// if either side is invalid only the valid side is kept (the right side when neither is
        /// valid).
        /// </summary>
        internal override string NormalizeValue(string left, string right)
        {
            var leftValue = ParseDecimal(left, out bool dstrueLeft);
            var rightValue = ParseDecimal(right, out bool dstrueRight);
            if (dstrueLeft)
            {
                if (dstrueRight)
                {
                    if (!leftValue.HasValue)
                    {
                        return FormatDecimal(rightValue);
                    }
                    if (!rightValue.HasValue)
                    {
                        return FormatDecimal(leftValue);
                    }
                    return FormatDecimal(leftValue.Value + rightValue.Value);
                }

                return FormatDecimal(leftValue);
            }

            return FormatDecimal(rightValue);
        }

        internal override bool SupportsDefaults(uint iff)
        {
            return true;
        }

        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.Currency; }
        }

        /// <summary>
        /// Blank text gives null but counts as valid; invalid text gives null and is marked
        /// invalid.
        /// </summary>
        internal override decimal? ParseDecimal(string searchText, out bool storedValueValid)
        {
            if (searchText.Trim() == "")
            {
                storedValueValid = true;
                return null;
            }
            decimal dResult;

            if (!TryParseStoredValue(searchText, out dResult))
            {
                storedValueValid = false;
                return null;
            }
            storedValueValid = true;
            return dResult;
        }
        internal override string FormatDecimal(decimal? o)
        {
            if (o == null) return "";
            return FormatDecimal(o.Value);
        }

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

        internal override bool TryParseValue(string value, out string storedValue, out string report, bool serverSide)
        {
            // Local group separators and the local currency symbol are removed before parsing, so
            // "$1,234.50" becomes 1234.50 where commas group digits; a decimal comma is kept.
            value = value.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "");
            value = value.Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, "");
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
            decimal newValueParsed;
            if (!decimal.TryParse(value, out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? InvalidCashValueMessage : InvalidCashValueOrBlankMessage;
                return false;
            }
            storedValue = FormatDecimal(newValueParsed);
            report = "";
            return true;
        }
    }
}
