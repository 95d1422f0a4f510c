using System;
using System.Globalization;
using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition class for floating point numbers (System.Double).
    /// </summary>
    public class FieldDefinition_FloatNonAdditive : ParsedFieldDefinition<double>
    {
        /// <summary>
        /// Display format; stored text uses the storage culture instead.
        /// </summary>
        private const string FastFormat = "G";
        private const string InvalidNumberMessage = "Must be a decimal number (e.g. 1.517)";
        private const string InvalidNumberOrBlankMessage = "Must be a decimal number (e.g. 1.517) or blank";
        private const string InvalidNumberMessageForImport = "Must be a decimal number (e.g. 1.517).";
        private const string InvalidNumberOrBlankMessageForImport = "Must be a decimal number (e.g. 1.517) or blank.";

        internal static readonly Guid FieldDefinitionTypeId6 = new Guid("5E87EBF8-B7CB-4A65-8A4B-6740053E17B1");
        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId6; }
        }

        #region *** Constructors ***
        /// <summary>
        /// Initializes a new instance of the FieldDefinition_FloatNonAdditive class.
        /// </summary>
        public FieldDefinition_FloatNonAdditive() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_FloatNonAdditive class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinition_FloatNonAdditive(FieldDefinitionOptions options) : base(options) { }
        #endregion
        internal FieldDefinition_FloatNonAdditive(System.Collections.Generic.IEnumerable<IdPair> parameters) : base(parameters) { }

        #region *** Implementation of FieldDefinition ***
        /// <summary>
        /// Gets the description of this FieldDefinition kind.
        /// </summary>
        public override string Description
        {
            get { return "Non-Additive Number with Decimals"; }
        }

        public override string DescriptionForImport
        {
            // Note that the "Compulsory" wording is returned when the field is mandatory.
            get { return IsMandatory ? "Number with Decimals . Compulsory" : "Number with Decimals"; }
        }

        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get { return "Enter a floating point number (decimal number is fine)."; }
        }
        
        /// <summary>
        /// Gets the text alignment of the text in this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Right; }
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
            double dParsed;
            if (!TryParseStoredValue(storedValue, out dParsed))
            {
                isValid = false;
                return storedValue;
            }
            // FastFormat is used only for display; stored text keeps the full storage culture
            // form.
            return dParsed.ToString(FastFormat);
        }

        /// <summary>
        /// Gets the text manipulated into a data type, or null if the text was invalid and yield the value to use when searching or graphing.
        /// </summary>
        /// <param name="storedValue">The value to convert.</param>
        /// <param name="iff">The iff number.</param>
        internal override object ParseObject(string storedValue, uint iff)
        {
            double dParsed;
            if (!TryParseStoredValue(storedValue, out dParsed))
            {
                return null;
            }
            return dParsed;
        }
        #endregion

        #region *** Tests ***
        internal override string TestValue(Field field)
        {
            return "";
        }
        #endregion

        #region *** Implementation of FieldDefinitionStored ***
        internal override string GenerateRandomValue(Random random, int iff)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            // Values lie from 0 to just under 100 in steps of 1e-7; double rounding may add extra
            // digits to the stored text.
            return (random.Next(1000000000)*0.0000001).ToString(StorageCulture);
        }
        #endregion

        #region *** Implementation of ParsedFieldDefinition<double> ***
        protected override bool TryParseStoredValue(string value, out double dOut)
        {
            // NumberStyles.Float allows exponents but not thousands separators, so stored text
            // must not contain group separators.
            return double.TryParse(value, NumberStyles.Float, StorageCulture, out dOut);
        }
        protected override int CompareParsedValues(double x, double y, uint callDepth)
        {
            return x.CompareTo(y);
        }
        #endregion

        internal override IDataEntryControl CreateControl(IControlContainer container, string id, string requestedUserText, uint iff)
        {
            return container.CreateTextControl(id, FormatChecked(requestedUserText), FieldTextAlignment, false, IsMandatory, false);
        }
        
        #region *** Implementation of FieldDefinitionStored ***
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
            double newValueParsed;
            // Parses in the current culture, then stores in the storage culture, so what is saved
            // does not depend on the user's locale.
            if (!double.TryParse((string)value, out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? InvalidNumberMessage : InvalidNumberOrBlankMessage;
                return false;
            }
            storedValue = FormatFloat(newValueParsed);
            report = "";
            return true;
        }

        internal static string FormatFloat(double value)
        {
            return value.ToString(StorageCulture);
        }



        internal override bool SupportsDefaults(uint iff)
        {
            return true;
        }

        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.Float; }
        }

        internal override double? ParseDouble(string searchText, out bool storedValueValid)
        {
            if (searchText.Trim() == "")
            {
                storedValueValid = true;
                return null;
            }
            double dResult;
            if (!TryParseStoredValue(searchText, out dResult))
            {
                storedValueValid = false;
                return null;
            }
            storedValueValid = true;
            return dResult;
        }
        internal override string FormatDouble(double? o)
        {
            return o == null ? "" : FormatFloat(o.Value);
        }
        #endregion

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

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
            double newValueParsed;
            // Unlike the currency type, no separators or symbols are removed before parsing.
            if (!double.TryParse(value, out newValueParsed))
            {
                storedValue = "";
                report = IsMandatory ? InvalidNumberMessage : InvalidNumberOrBlankMessage;
                return false;
            }
            storedValue = FormatFloat(newValueParsed);
            report = "";
            return true;
        }
    }
}
