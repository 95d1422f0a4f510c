/*
 * Serves as the abstract base for field types whose value is computed from a row rather than typed
 * in. Each subclass implements CalculateStoredValue, which receives the row's value history and a
 * call depth. These fields report themselves as not importable and not stored as text, and text
 * parsing is refused outright. The identifier helpers each forward to one Table query, so
 * subclasses can offer lists of candidate fields or records when a parameter value is chosen.
 */
using System;
using System.Collections.Generic;

using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public abstract class FieldDefinitionCalculated : FieldDefinition
    {
        protected const string DescriptionPrefixCalc = "[Calculated] ";
        protected const string DescriptionPrefixCalcUtility = "[Calculated] Utility: ";
        /// <summary>
        /// ErrorPrefix is visible only to subclasses. The two markers are internal, so other code
        /// in the assembly can match them in calculated text.
        /// </summary>
        protected const string ErrorPrefix = "*ERROR: ";
        internal const string OverflowMarker = "*OVERFLOW";
        internal const string CircularReferenceMarker = "*CIRCULAR REFERENCE";
        /// <summary>
        /// Name of the one source-field property, as the blank indicators name theirs.
        /// </summary>
        protected static readonly string properties_Field_Name = StringTable.GetString(36430);

        internal abstract string CalculateStoredValue(IValueHistory row, uint callDepth);

        public override string DescriptionForImport
        {
            get { return NotSupportedForImport; }
        }

        internal IReadOnlyList<IdentifierListItem> GetIdentifiersByDataType(
            Table table, AccessFlags dueType, Guid currentParameterValue)
        {
            return table.GetFieldsWithFlag(
                dueType, currentParameterValue);
        }

        internal IReadOnlyList<IdentifierListItem> GetIdentifiersForField(Table table, Guid currentParameterValue)
        {
            return table.GetFieldsWithoutFlags(currentParameterValue);
        }

        internal IReadOnlyList<IdentifierListItem> GetIdentifiersForType(
            Table table, Type typeOfFieldDefinition, Guid currentParameterValue)
        {
            return table.GetFieldsOfDefinitionType(
                typeOfFieldDefinition, currentParameterValue);
        }

        internal IReadOnlyList<IdentifierListItem> GetTableIdentifiers(
            Table table, Guid currentParameterValue)
        {
            return table.GetIdentifierList(currentParameterValue, false);
        }

        internal IReadOnlyList<IdentifierListItem> GetRecordIdentifiers(
            Table table, Guid currentParameterValue)
        {
            return table.GetStoredFieldList(currentParameterValue);
        }

        /// <summary>
        /// This is virtual so a subclass can supply a different read-only control. The default
        /// shows the value as text with this type's alignment, fill and hyperlink settings.
        /// </summary>
        internal virtual IDataEntryControl CreateReadOnlyControl(
            IControlContainer controlContainer, string value)
        {
            return controlContainer.CreateReadOnlyTextControl(value, FieldTextAlignment, FieldFillsRemainingSpace, FieldIsHyperlink);
        }

        internal override bool IsStoredAsText
        {
            get { return false; }
        }

        internal override bool TryParseValue(
            string dataObjectValueAsInputText_MAY_BE_EMPTY, out string storedValue, out string errorMessage, bool doConversion)
        {
            // Calculated values come from CalculateStoredValue and are never parsed from input, so
            // any call here throws rather than returning false.
            throw new ApplicationException("Should not be called for a calculated field type.");
        }
    }
}
