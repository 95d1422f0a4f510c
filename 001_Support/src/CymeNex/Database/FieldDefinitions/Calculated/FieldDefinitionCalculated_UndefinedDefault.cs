/*
 * Calculated field that gives every record the same fixed string-table text, shows it centred and
 * treats it as plain text. Data entry and storage conversion use a private text definition.
 */
using System;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public class FieldDefinitionCalculated_UndefinedDefault : FieldDefinitionCalculated
    {
        internal static readonly Guid UndefinedDefaultTypeId = new Guid(StringTable.GetString(61292));

        /// <summary>
        /// Text definition, used only for the data-entry control and storage conversion.
        /// </summary>
        private FieldDefinition_Text _fdText;

        public override Guid FieldDefinitionTypeId => UndefinedDefaultTypeId;

        public FieldDefinitionCalculated_UndefinedDefault()
        {
            _fdText = new FieldDefinition_Text();
        }

        public override string Description => StringTable.GetString(60932);

        public override string Guide => StringTable.GetString(60975);

        public override TextAlignment FieldTextAlignment => TextAlignment.Center;

        /// <summary>
        /// The row is never read, so every record gets the same value.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return StringTable.GetString(61249);
        }
        
        /// <summary>
        /// Stored text is shown as is and always reported valid, without touching the call depth.
        /// </summary>
        internal override string FormatValue(string value, out bool returnValueIsValid, uint callDepth)
        {
            returnValueIsValid = true;
            return value;
        }

        /// <summary>
        /// Parsing returns the same string, so parsed and formatted values match.
        /// </summary>
        internal override object ParseObject(string formattedString, uint callDepth) => formattedString;

        /// <summary>
        /// Ordering uses string.CompareTo, which compares by the current culture.
        /// </summary>
        internal override int CompareValues(string formattedStringValueA, string formattedStringValueB, uint callDepth) => formattedStringValueA.CompareTo(formattedStringValueB);

        internal override IDataEntryControl CreateControl(DataEntry.IControlContainer userInterfaceControlContainer, string dataEntryFormBackupGuid, string initialStoredValue, uint callDepth)
        {
            return _fdText.CreateControlSafely(userInterfaceControlContainer, dataEntryFormBackupGuid, initialStoredValue);
        }

        internal override bool TryConvertToStorage(object sender, out string backupGuid, out string guiDisplayValue, uint callDepth)
        {
            return _fdText.TryConvertToStorage(sender, out backupGuid, out guiDisplayValue, callDepth);
        }
    }
}
