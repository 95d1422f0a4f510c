/*
 * Defines a calculated field whose value is the row's own Id, written as a Guid in "D" form: 32
 * hex digits grouped 8-4-4-4-12 with hyphens. The value is shown and handed to queries exactly as
 * stored. Comparison and conversion from objects defer to a private text definition, and the field
 * is searchable but has no editor.
 */
using System;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
    internal class FieldDefinitionCalculated_RowId : FieldDefinitionCalculated
    {
        internal static readonly Guid RowIdTypeId = new Guid("2a10def1-849d-4203-88ce-541437c95851");

        public FieldDefinitionCalculated_RowId()
        {
        }

        public override Guid FieldDefinitionTypeId
        {
            get { return RowIdTypeId; }
        }

        public override string Description
        {
            get { return "Field ID"; }
        }

        public override string Guide
        {
            get { return "Returns the identifier that uniquely identifies a specified record."; }
        }

        internal override bool HasNoEditor
        {
            get { return true; }
        }

        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Center; }
        }

        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            // The value comes from the row's Id rather than from any field value in the row.
            return row.Id.ToString("D");
        }

        internal override int CompareValues(
            string storedValueA, string storedValueB, uint callDepth = 0)
        {
            // Ordering is whatever the text definition gives for these strings, and callDepth is
            // passed through unchanged.
            return fieldDefinition_Text.CompareValues(
                storedValueA, storedValueB, callDepth);
        }

        internal override bool TryConvertToStorage(
            object dataObjectValue, out string storedValue, out string errorMessage, uint callDepth = 0)
        {
            return fieldDefinition_Text.TryConvertToStorageSafely(dataObjectValue, out storedValue, out errorMessage);
        }

        internal override string FormatValue(string storedValue, out bool isValid, uint callDepth = 0)
        {
            // No parsing is needed, so the stored text is always reported valid and returned as
            // is.
            isValid = true;
            return storedValue;
        }

        internal override object ParseObject(string storedValue, uint callDepth = 0)
        {
            return storedValue;
        }

        internal override IDataEntryControl CreateControl(
            IControlContainer controlContainer, string description, string controlValue_AKA_FieldValueAsString, uint callDepth = 0)
        {
            return controlContainer.CreateTextControl(
                description, FormatChecked(controlValue_AKA_FieldValueAsString), FieldTextAlignment, false, false, false);
        }

        internal override bool SupportsSearch(uint callDepth = 0)
        {
            return true;
        }

        /// <summary>
        /// A private text definition, used only for comparing and converting.
        /// </summary>
        FieldDefinition_Text fieldDefinition_Text = new FieldDefinition_Text();
    }
}
