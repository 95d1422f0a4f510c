namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A 32-bit integer number that cannot be added to by concatenation.
    /// </summary>
    public class FieldDefinition_IntegerNonAdditive : Support.ParsedFieldDefinition<int>
    {
        internal static readonly System.Guid NonAdditiveIntegerTypeId = new System.Guid("{63810e7a-5126-4b70-8acc-b99e1391d73c}");
        
        private const string ValueIncorrectFormatMandatory
            = "Must be a whole number (1, 2, 3 etc)";

        private const string ValueIncorrectFormatMandatoryCombinedIfAppropriate
            = "Must be a whole number (1, 2, 3 etc) or blank";

        private const string StoredValueIncorrectFormatMandatory
            = "Must be a whole number (1, 2, 3 etc).";

        private const string StoredValueIncorrectFormatMandatoryCombinedIfAppropriate
            = "Must be a whole number (1, 2, 3 etc) or blank.";

        /// <summary>
        /// Type id value for <see cref="FieldDefinition_IntegerNonAdditive"/>.
        /// </summary>
        public override System.Guid FieldDefinitionTypeId { get { return NonAdditiveIntegerTypeId; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FieldDefinition_IntegerNonAdditive() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="options">The options to use for this <see cref="FieldDefinition"/>.</param>
        public FieldDefinition_IntegerNonAdditive(FieldDefinitionOptions options) : base(options) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="constructionParameters">The construction parameters to construct from.</param>
        internal FieldDefinition_IntegerNonAdditive(System.Collections.Generic.IEnumerable<Support.IdPair> constructionParameters) : base(constructionParameters) { }

        /// <summary>
        /// A description of this field type.
        /// </summary>
        public override string Description
        {
            get { return "a whole number that cannot be added to by concatenation"; }
        }

        /// <summary>
        /// A description of this field type as it would be used during import, or an empty string
        /// if the field type is not supported for import or does not need a description.
        /// </summary>
        public override string DescriptionForImport
        {
            get
            {
                if (this.IsMandatory)
                {
                    return " " + ValueIncorrectFormatMandatory;
                }
                else
                {
                    return " " + ValueIncorrectFormatMandatoryCombinedIfAppropriate;
                }
            }
        }

        /// <summary>
        /// A guide on how to use values for this field type.
        /// </summary>
        public override string Guide
        {
            get { return "Whole numbers of any size."; }
        }

        /// <summary>
        /// The alignment to use for the text of the value of this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment { get { return TextAlignment.Right; } }
        
        /// <summary>
        /// Blank or whitespace-only input counts as valid and formats to an empty string;
        /// unparseable input comes back unchanged with isValueValid set to false, so the caller can
        /// still show what was stored.
        /// </summary>
        internal override string FormatValue(string value, out bool isValueValid, uint callDepth)
        {
            isValueValid = true;
            
            if (value.Trim() == "")
            {
                // Skip validation if nothing has been entered
                return "";
            }
            
            int integerValue;
            if (!TryParseStoredValue(value, out integerValue))
            {
                isValueValid = false;
                return value;
            }
            else
            {
                // The display format string comes from the string table, so grouping and layout
                // follow that entry rather than the storage culture.
                return integerValue.ToString(Support.StringTable.GetString(42007));
            }
        }
        
        /// <summary>
        /// Returns a boxed int, or null for blank or invalid stored values, so callers must handle
        /// null.
        /// </summary>
        internal override object ParseObject(string storedValue, uint callDepth)
        {
            int integerValue;
            if (!TryParseStoredValue(storedValue, out integerValue))
            {
                return null;
            }
            else
            {
                return integerValue;
            }
        }

        /// <summary>
        /// Plain integers have no natural next value, so example rows start blank.
        /// </summary>
        internal override string TestValue(Field field)
        {
            return "";
        }
        
        /// <summary>
        /// About one value in ten is blank, which exercises the empty-value paths; the others fall
        /// in 0 to 999999.
        /// </summary>
        internal override string GenerateRandomValue(System.Random random, int lengthOverride)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            else
            {
                return random.Next(1000000).ToString(FieldDefinition.StorageCulture);
            }
        }
        
        /// <summary>
        /// Returns an out value that is the value of the specified stored value of this <see cref="FieldDefinition"/>.
        /// The return value indicates whether the input was a valid stored value or not.
        /// </summary>
        /// <param name="value">The stored value to convert to a value.</param>
        /// <param name="iOut">The out value on return set to the value of the stored value.</param>
        /// <returns>True if the input stored value was valid, false otherwise.</returns>
        protected override bool TryParseStoredValue(string value, out int iOut)
        {
            // Parses with the current culture and default integer style, while
            // IntegerToStoredValue writes with the storage culture; stored values are expected to
            // be plain digits with an optional sign.
            return int.TryParse(value, out iOut);
        }
        
        /// <summary>
        /// Compares the two stored values and returns a value which indicates their relative sort order.
        /// </summary>
        /// <param name="x">The first stored value to compare.</param>
        /// <param name="y">The second stored value to compare.</param>
        /// <param name="callDepth">The current call depth, used to check if an infinite recursion condition has been reached.</param>
        /// <returns>A 32-bit signed integer that indicates the relative sort order.</returns>
        protected override int CompareParsedValues(int x, int y, uint callDepth)
        {
            return x.CompareTo(y);
        }

        internal override Support.IDataEntryControl CreateControl(CymeNex.DataEntry.IControlContainer dataEntryForm, string controlName, string initialEditValue, uint callDepth)
        {
            return dataEntryForm.CreateTextControl(controlName, FormatChecked(initialEditValue), this.FieldTextAlignment, false, this.IsMandatory, false);
        }
        
        /// <summary>
        /// Converts entered text to a stored value; the value must be a string, and a blank entry
        /// is rejected only when the field is mandatory.
        /// </summary>
        internal override bool TryConvertToStorage(object value, out string validEditValueOut, out string editValueErrorMessageOut, uint callDepth)
        {
            if ((value == null) || (value.GetType() != typeof(string)))
            {
                validEditValueOut = "";
                editValueErrorMessageOut = InternalErrorMessage;
                return false;
            }
            
            if (this.IsMandatory && ((string)value).Trim() == "")
            {
                validEditValueOut = "";
                editValueErrorMessageOut = CannotBeBlankMessage;
                return false;
            }
            
            if (((string)value).Trim() == "")
            {
                validEditValueOut = "";
                editValueErrorMessageOut = "";
                return true;
            }
            
            int integerOut;
            // Entered text may have surrounding spaces, a sign and thousands separators of the
            // current culture, so "1,234" becomes the stored value "1234" where the comma is the
            // group separator.
            if (!int.TryParse((string)value, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.CurrentInfo, out integerOut))
            {
                validEditValueOut = "";
                // The message mentions "or blank" only when blank is actually allowed.
                if (IsMandatory == false)
                {
                    editValueErrorMessageOut = ValueIncorrectFormatMandatoryCombinedIfAppropriate;
                }
                else
                {
                    editValueErrorMessageOut = ValueIncorrectFormatMandatory;
                }
                
                return false;
            }
            
            // Stored values are always re-written in the storage culture, so they stay independent
            // of the user's locale.
            validEditValueOut = Database.FieldDefinitions.FieldDefinition_IntegerNonAdditive.IntegerToStoredValue(integerOut);
            editValueErrorMessageOut = "";
            return true;
        }

        /// <summary>
        /// Single point for writing integers in stored form; parsing and generation elsewhere
        /// depend on this format.
        /// </summary>
        internal static string IntegerToStoredValue(int value)
        {
            return value.ToString(FieldDefinition.StorageCulture);
        }
        
        internal override bool SupportsDefaults(uint callDepth)
        {
            return true;
        }

        internal override Support.AccessFlags ValueAlignment
        {
            get
            {
                return Support.AccessFlags.Right;
            }
        }

        /// <summary>
        /// Blank counts as valid with no value (null); isValidOut is false only for non-blank text
        /// that does not parse.
        /// </summary>
        internal override int? ParseInteger(string storedValue, out bool isValidOut)
        {
            if (storedValue.Trim() == "")
            {
                isValidOut = true;
                return null;
            }
            
            int iOut;
            if (!TryParseStoredValue(storedValue, out iOut))
            {
                isValidOut = false;
                return null;
            }
            else
            {
                isValidOut = true;
                return iOut;
            }
        }

        /// <summary>
        /// Inverse of ParseInteger: null becomes the empty stored value.
        /// </summary>
        internal override string FormatInteger(int? value)
        {
            if (!value.HasValue)
            {
                return "";
            }
            else
            {
                return IntegerToStoredValue(value.Value);
            }
        }

        internal override bool IsStoredAsText
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Import and display parsing follows the same rules as TryConvertToStorage, so both accept
        /// the same text.
        /// </summary>
        internal override bool TryParseValue(string text, out string validDisplayValueOut, out string displayValueErrorMessageOut, bool isForImport)
        {
            if (this.IsMandatory && text.Trim() == "")
            {
                validDisplayValueOut = "";
                displayValueErrorMessageOut = CannotBeBlankMessage;
                return false;
            }
            
            if (text.Trim() == "")
            {
                validDisplayValueOut = "";
                displayValueErrorMessageOut = "";
                return true;
            }
            
            int integerOut;
            if (!int.TryParse(text, System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowThousands, System.Globalization.NumberFormatInfo.CurrentInfo, out integerOut))
            {
                validDisplayValueOut = "";
                if (this.IsMandatory == false)
                {
                    displayValueErrorMessageOut = ValueIncorrectFormatMandatoryCombinedIfAppropriate;
                }
                else
                {
                    displayValueErrorMessageOut = ValueIncorrectFormatMandatory;
                }
                
                return false;
            }
            
            string newStoredValue = IntegerToStoredValue(integerOut);
            validDisplayValueOut = newStoredValue;
            displayValueErrorMessageOut = "";
            return true;
        }
    }
}
