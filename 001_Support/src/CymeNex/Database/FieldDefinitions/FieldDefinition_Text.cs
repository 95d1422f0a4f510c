namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A piece of text no more than 250 characters long.
    /// </summary>
    public class FieldDefinition_Text : FieldDefinitionStored
    {
        internal static readonly System.Guid TextTypeId = new System.Guid("{c57ed435-4d3f-478a-8877-3e6151b5ea56}");
        
        /// <summary>
        /// The 250-character limit is enforced on entry and used to truncate on import.
        /// </summary>
        private int MaximumLength { get { return 250; } }
        
        /// <summary>
        /// Type id value for <see cref="FieldDefinition_Text"/>.
        /// </summary>
        public override System.Guid FieldDefinitionTypeId { get { return TextTypeId; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FieldDefinition_Text() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="options">The options to use for this <see cref="FieldDefinition"/>.</param>
        public FieldDefinition_Text(FieldDefinitionOptions options) : base(options) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="constructionParameters">The construction parameters to construct from.</param>
        internal FieldDefinition_Text(System.Collections.Generic.IEnumerable<Support.IdPair> constructionParameters) : this(FieldDefinitionOptions.None)
        {
            // Text fields take only option parameters; any other parameter id throws.
            foreach (Support.IdPair fieldDefinitionConstructionParameter in constructionParameters)
            {
                if (!this.ApplyFieldDefinitionOptionInParameter(fieldDefinitionConstructionParameter.FirstId, fieldDefinitionConstructionParameter.SecondId))
                {
                    throw new System.ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
        }

        /// <summary>
        /// A description of this field type.
        /// </summary>
        public override string Description { get { return "a text field no more than " + MaximumLength.ToString() + " characters long"; } }

        /// <summary>
        /// A guide on how to use values for this field type.
        /// </summary>
        public override string Guide { get { return "Names, email addresses, descriptions, comments etc."; } }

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
                    // Unlike the integer and reference types, this text has no leading space.
                    return MustNotBeBlankForImport;
                }
                else
                {
                    return "";
                }
            }
        }
        
        internal override System.Collections.Generic.IReadOnlyList<Support.IdPair> ParameterIdPairs
        {
            get
            {
                System.Collections.Generic.List<Support.IdPair> constructionParameters
                    = new System.Collections.Generic.List<Support.IdPair>(3);

                this.AddOptionParameters(constructionParameters);
                return constructionParameters;
            }
        }

        /// <summary>
        /// The <see cref="FieldDefinitionProperty"/> list indicates any field parameters assigned to this
        /// <see cref="FieldDefinition"/>.
        /// </summary>
        public override System.Collections.Generic.IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                System.Collections.Generic.List<FieldDefinitionProperty> fieldDefinitionProperties
                    = new System.Collections.Generic.List<FieldDefinitionProperty>();
                
                this.CollectOptionProperties(fieldDefinitionProperties, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique | FieldDefinitionOptions.Hyperlink | FieldDefinitionOptions.PreviousValuesDropDown);
                
                return fieldDefinitionProperties;
            }
        }
        
        /// <summary>
        /// The alignment to use for the text of the value of this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment { get { return TextAlignment.Left; } }

        /// <summary>
        /// Returns whether this field is a hyperlink.
        /// </summary>
        public override bool FieldIsHyperlink { get { return this.IsHyperlink; } }

        /// <summary>
        /// Retrieves all currently valid parameter values for the parameter of the
        /// specified id with the specified other properties of this field definition.
        /// </summary>
        /// <param name="table">The table containing this field to look within for appropriate parameter values.</param>
        /// <param name="properties">The collection of properties of this field definition
        /// using the id of the field to assign new parameter values for as a key.
        /// Note the parameter to retrieve parameter values for may already be assigned a valid parameter
        /// value within this collection and may indicate the current value for the field.</param>
        /// <param name="parameterId">The id of the parameter to retrieve valid parameter values for.
        /// This value may not be assigned in the supplied properties collection.</param>
        /// <param name="currentParameterValue">The value of the parameter of this field definition that is
        /// currently in the database.</param>
        public override System.Collections.Generic.IReadOnlyList<IdentifierListItem> GetParameterValueList(CymeNex.Database.Table table, System.Collections.Generic.IEnumerable<FieldDefinitionProperty> properties, System.Guid parameterId, System.Guid currentParameterValue)
        {
            if (parameterId == MandatoryId)
            {
                return ParameterValueList_YesNo;
            }
            
            if (parameterId == UniqueId)
            {
                return ParameterValueList_YesNo;
            }
            
            if (parameterId == HyperlinkId)
            {
                return ParameterValueList_YesNo;
            }
            
            if (parameterId == PreviousValuesDropDownId)
            {
                return ParameterValueList_YesNo;
            }
            
            throw new System.ApplicationException(FieldDefinition.InternalErrorMessage);
        }

        internal override string FormatValue(string value, out bool isValueValid, uint callDepth)
        {
            isValueValid = true;
            return value;
        }
        
        /// <summary>
        /// Upper-cases the value so objects compare without regard to case, matching
        /// CompareValues; an empty string gives null.
        /// </summary>
        internal override object ParseObject(string storedValue, uint callDepth)
        {
            if (storedValue == "")
            {
                return null;
            }
            else
            {
                return storedValue.ToUpper();
            }
        }

        internal override string TestValue(Field field)
        {
            return "";
        }
        
        internal override string GenerateRandomValue(System.Random random, int lengthOverride)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            else
            {
                // Values are exactly lengthOverride characters long, with no check against
                // MaximumLength.
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(lengthOverride);
                
                for (int i = 0; i < lengthOverride; i++)
                {
                    stringBuilder.Append(RandomCharacter(random));
                }
                
                return stringBuilder.ToString();
            }
        }
        
        /// <summary>
        /// Ordering ignores case, which is consistent with the upper-cased objects from
        /// ParseObject.
        /// </summary>
        internal override int CompareValues(string value1, string value2, uint callDepth)
        {
            return string.Compare(value1, value2, true);
        }
        
        internal override bool SupportsSearch(uint callDepth)
        {
            return true;
        }

        private char RandomCharacter(System.Random random)
        {
            string charactersToChooseFrom = @"abcdefghijklmnopqrstuvwxyz,.-;0123456789";
            return charactersToChooseFrom[random.Next(charactersToChooseFrom.Length)];
        }

        internal override Support.IDataEntryControl CreateControl(CymeNex.DataEntry.IControlContainer dataEntryForm, string controlName, string initialEditValue, uint callDepth)
        {
            if ((this.Options & FieldDefinitionOptions.PreviousValuesDropDown) != 0)
            {
                return dataEntryForm.CreateTextDropDownControl(controlName, FormatChecked(initialEditValue), this.IsMandatory, this.IsHyperlink);
            }
            else
            {
                return dataEntryForm.CreateTextControl(controlName, FormatChecked(initialEditValue), this.FieldTextAlignment, false, this.IsMandatory, this.IsHyperlink);
            }
        }
        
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
            
            // Over-long entries are rejected here, while TryParseValue truncates them; length is
            // measured before any trimming.
            if (((string)value).Length > MaximumLength)
            {
                validEditValueOut = "";
                editValueErrorMessageOut = "Maximum length exceeded (" + MaximumLength.ToString() + " characters maximum)";
                return false;
            }
            
            validEditValueOut = (string)value;
            editValueErrorMessageOut = "";
            return true;
        }
        
        internal override bool IsStoredAsText
        {
            get
            {
                return true;
            }
        }
        
        internal override bool TryParseValue(string text, out string validDisplayValueOut, out string displayValueErrorMessageOut, bool isForImport)
        {
            // Markup line breaks and the "\xD7" character are turned into spaces before
            // validation, so the length check counts the text after these replacements.
            text = text.Replace(@"<br>", @" ").Replace("\xD7", @" ");
            
            if (this.IsMandatory && text.Trim() == "")
            {
                validDisplayValueOut = "";
                displayValueErrorMessageOut = CannotBeBlankMessage;
                return false;
            }
            
            if (text.Length > MaximumLength)
            {
                // The cut text is returned with a false result, so a caller can keep the truncated
                // value while still reporting the error.
                validDisplayValueOut = text.Substring(0, MaximumLength);
                displayValueErrorMessageOut = "Text too long, cut to " + MaximumLength.ToString() + " characters";
                return false;
            }
            
            validDisplayValueOut = text;
            displayValueErrorMessageOut = "";
            return true;
        }
    }
}
