/*
 * Calculated field that stores the year of a date-bearing source field as an integer. The single
 * source is bound either directly or from persisted id pairs. On each calculation the source's
 * latest value is parsed with ParseDateTime, and the year is formatted by a private non-additive
 * integer definition. The same integer definition also parses, compares and edits the result.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
    internal class YearOfDateCalculated : FieldDefinitionCalculated
    {
        /// <summary>
        /// Both ids are parsed from string-table entries when the type is initialised; an entry
        /// that is not a GUID makes initialisation throw.
        /// </summary>
        internal static readonly Guid YearTypeId = new Guid(StringTable.GetString(60485));
        internal static readonly Guid SourceParameterId = new Guid(StringTable.GetString(60512));

        private Field _sourceField;

        public override Guid FieldDefinitionTypeId => YearTypeId;

        public override string Description => StringTable.GetString(61239);

        public override string Guide => StringTable.GetString(61229);

        /// <summary>
        /// Holds at most one pair, and none while no source is bound.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                var kgpList = new List<IdPair>(1);
                if (_sourceField != null) kgpList.Add(new IdPair(SourceParameterId, _sourceField.Id));
                return kgpList;
            }
        }

        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties => new List<FieldDefinitionProperty>(1)
        {
            new FieldDefinitionProperty(StringTable.GetString(61434), SourceParameterId, _sourceField == null ? Guid.Empty : _sourceField.Id),
        };

        /// <summary>
        /// Years are formatted, parsed and compared as non-additive integers.
        /// </summary>
        private FieldDefinition_IntegerNonAdditive _intFieldDefinition = new FieldDefinition_IntegerNonAdditive();

        public YearOfDateCalculated(Field sourceField)
        {
            _sourceField = sourceField;
            Validate();
        }

        /// <summary>
        /// Every pair must name the source parameter, or construction throws. skipValidation
        /// defaults to false.
        /// </summary>
        internal YearOfDateCalculated(DatabaseContext kitBaseDatabase, IEnumerable<IdPair> recordFieldsRelationshipIdAndFieldId, bool skipValidation = false)
        {
            foreach (var kgv in recordFieldsRelationshipIdAndFieldId)
            {
                if (kgv.FirstId == SourceParameterId) _sourceField = kitBaseDatabase.FindField(kgv.SecondId);
                else throw new ApplicationException(UnrecognisedConstructionParameterMessage);
            }
            if (!skipValidation) Validate();
        }

        private void Validate()
        {
            if (_sourceField == null) throw new ReportDisabledException(StringTable.GetString(61423));
        }

        public Field SourceField => _sourceField;

        public override TextAlignment FieldTextAlignment => TextAlignment.Center;

        /// <summary>
        /// The source must carry the Date flag. Otherwise, and also when its value does not parse,
        /// a message naming the field is returned as the value.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if ((_sourceField.FieldDefinition.ValueAlignment & AccessFlags.Date) == 0) return StringTable.GetString(61313) + _sourceField.Name + StringTable.GetString(61370);
            var val = row.GetStoredValueLatest(_sourceField.Id, callDepth);
            bool isValid;
            var n = _sourceField.FieldDefinition.ParseDateTime(val, out isValid) ;
            // Validity is checked before null, so an invalid value yields the message even when
            // the parse also produced null.
            if (!isValid) return StringTable.GetString(61313) + _sourceField.Name + StringTable.GetString(60501);
            if (n == null) return "";

            // Only the Year component of the parsed DateTime is kept, and it is formatted by the
            // integer definition.
            return _intFieldDefinition.FormatInteger(n.Value.Year);
        }

        /// <summary>
        /// Only Date-flagged fields are offered as the source, and any other parameter id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == SourceParameterId) return GetIdentifiersByDataType(table, AccessFlags.Date, currentParameterValue);
            else throw new ApplicationException(StringTable.GetString(45526));
        }

        /// <summary>
        /// The stored year string is already in integer format, so it is returned unchanged and
        /// reported valid.
        /// </summary>
        internal override string FormatValue(string value, out bool returnValueIsValid, uint callDepth)
        {
            returnValueIsValid = true;
            return value;
        }

        internal override object ParseObject(string formattedString, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            return _intFieldDefinition.ParseObject(formattedString, callDepth);
        }

        internal override int CompareValues(string formattedStringValueA, string formattedStringValueB, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            return _intFieldDefinition.CompareValues(formattedStringValueA, formattedStringValueB, callDepth);
        }

        internal override bool SupportsDefaults(uint callDepth) => true;

        internal override IDataEntryControl CreateControl(IControlContainer userInterfaceControlContainer, string dataEntryFormBackupGuid, string initialStoredValue, uint callDepth)
        {
            return _intFieldDefinition.CreateControlSafely(userInterfaceControlContainer, dataEntryFormBackupGuid, initialStoredValue);
        }

        internal override bool TryConvertToStorage(object sender, out string backupGuid, out string guiDisplayValue, uint callDepth)
        {
            return _intFieldDefinition.TryConvertToStorage(sender, out backupGuid, out guiDisplayValue, callDepth);
        }
    }
}
