/*
 * Implements a yes/no field stored as text, where "1" means checked and an empty string means
 * unchecked. Each member maps that pair to another form: "Yes" or blank for display, 1 or null for
 * queries, a check box control for editing, and back again from bools or typed text. Any stored
 * text other than "1" is treated as unchecked throughout.
 */
using System;

using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    public class FieldDefinition_CheckBox : FieldDefinitionStored
    {
        internal static readonly Guid CheckBoxTypeId = new Guid("855E6741-1C4E-4161-A421-BC17295B9F5A");

        public FieldDefinition_CheckBox()
            : base(FieldDefinitionOptions.None)
        {
        }

        public override Guid FieldDefinitionTypeId
        {
            get { return CheckBoxTypeId; }
        }

        public override string Description
        {
            get { return "Check box"; }
        }

        public override string DescriptionForImport
        {
            get { return "Yes or no"; }
        }

        public override string Guide
        {
            get { return "Allows you to record whether or not something is true."; }
        }

        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Center; }
        }

        /// <summary>
        /// dbTrue is the only stored form of true. valueInDataGrid is empty and serves as both the
        /// stored and the displayed form of false.
        /// </summary>
        const string dbTrue = "1";
        const string TrueDescription = "Yes";
        const int valueIn_SQLQuery = 1;
        const string valueInDataGrid = "";

        /// <summary>
        /// Input is never reported invalid. Any text that is not exactly "1", such as "0" or "x",
        /// displays as blank.
        /// </summary>
        internal override string FormatValue(string storedValue, out bool isValid, uint callDepth = 0)
        {
            isValid = true;
            if (storedValue == dbTrue)
            {
                return TrueDescription;
            }
            else
            {
                return valueInDataGrid;
            }
        }

        /// <summary>
        /// Queries see the integer 1 for checked and null for everything else.
        /// </summary>
        internal override object ParseObject(string storedValue, uint callDepth = 0)
        {
            if (storedValue == dbTrue)
            {
                return valueIn_SQLQuery;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The test value is the unchecked form, which is blank.
        /// </summary>
        internal override string TestValue(Field field)
        {
            return valueInDataGrid;
        }

        /// <summary>
        /// Next(2) gives 0 or 1, so roughly half the values are checked. The index argument is not
        /// used.
        /// </summary>
        internal override string GenerateRandomValue(Random rng, int index)
        {
            if (rng.Next(2) == 0)
            {
                return dbTrue;
            }

            return valueInDataGrid;
        }

        internal override int CompareValues(
            string storedValueA, string storedValueB, uint callDepth = 0)
        {
            // Normalising both sides first makes "0", "x" and "" compare equal. string.Compare
            // then puts unchecked ("") before checked ("1").
            if (storedValueA != dbTrue)
            {
                storedValueA = valueInDataGrid;
            }

            if (storedValueB != dbTrue)
            {
                storedValueB = valueInDataGrid;
            }

            return string.Compare(storedValueA, storedValueB);
        }

        internal override IDataEntryControl CreateControl(
            IControlContainer controlContainer, string description, string controlValue_AKA_FieldValueAsString, uint callDepth = 0)
        {
            // The box is checked only when the value is exactly "1", matching IsTrue.
            return controlContainer.CreateCheckBoxControl(description, controlValue_AKA_FieldValueAsString == dbTrue);
        }

        internal override bool TryConvertToStorage(object dataObjectValue, out string storedValue, out string errorMessage, uint callDepth = 0)
        {
            // Only a boxed bool is accepted. Null and every other type, even the int 1 or the
            // string "true", are rejected with an empty stored value.
            if ((dataObjectValue == null) || (dataObjectValue.GetType() != typeof(bool)))
            {
                storedValue = "";
                errorMessage = "Invalid value.";
                return false;
            }
            else
            {
                bool actualBool = (bool)dataObjectValue;
                storedValue = StoredValueFromBool(actualBool);
                errorMessage = "";
                return true;
            }
        }

        /// <summary>
        /// False is stored as an empty string, never as "0", so a check of IsTrue on a false
        /// box returns false.
        /// </summary>
        internal static string StoredValueFromBool(bool boolValue)
        {
            if (boolValue)
            {
                return dbTrue;
            }
            else
            {
                return "";
            }
        }

        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.CheckBox; }
        }

        /// <summary>
        /// The match is exact, so " 1" or "01" read as false.
        /// </summary>
        internal override bool IsTrue(string storedValue)
        {
            return storedValue == dbTrue;
        }

        /// <summary>
        /// This shares StoredValueFromBool, so false becomes blank here as it does elsewhere.
        /// </summary>
        internal override string FormatBoolean(bool boolValue)
        {
            return StoredValueFromBool(boolValue);
        }

        internal override bool IsStoredAsText
        {
            get { return true; }
        }

        internal override bool TryParseValue(
            string dataObjectValueAsInputText_MAY_BE_EMPTY, out string storedValue, out string errorMessage, bool doConversion)
        {
            // Input is trimmed and lower-cased before matching, so " TRUE " is accepted. A null
            // argument throws at Trim.
            dataObjectValueAsInputText_MAY_BE_EMPTY = dataObjectValueAsInputText_MAY_BE_EMPTY.Trim().ToLower();

            if ((dataObjectValueAsInputText_MAY_BE_EMPTY == "true") ||
                (dataObjectValueAsInputText_MAY_BE_EMPTY == "yes") ||
                (dataObjectValueAsInputText_MAY_BE_EMPTY == TrueDescription))
            {
                storedValue = dbTrue;
                errorMessage = "";
                return true;
            }
            else if ((dataObjectValueAsInputText_MAY_BE_EMPTY == "false") ||
                     (dataObjectValueAsInputText_MAY_BE_EMPTY == "no") ||
                     (dataObjectValueAsInputText_MAY_BE_EMPTY == valueInDataGrid) ||
                     (dataObjectValueAsInputText_MAY_BE_EMPTY == ""))
            {
                storedValue = valueInDataGrid;
                errorMessage = "";
                return true;
            }

            // Any other text that parses as an int is decided by zero versus non-zero: "5" and
            // "-2" store "1", while "0" and "-0" store blank.
            int temp_int = 0;

            if (int.TryParse(dataObjectValueAsInputText_MAY_BE_EMPTY, out temp_int))
            {
                if (temp_int != 0)
                {
                    storedValue = dbTrue;
                    errorMessage = "";
                    return true;
                }
                else
                {
                    storedValue = valueInDataGrid;
                    errorMessage = "";
                    return true;
                }
            }

            // Anything else, such as "maybe" or "1.0", fails with an empty stored value.
            storedValue = "";
            errorMessage = "Illegal Yes or No value.";
            return false;
        }
    }
}
