/*
 * Base for a calculated field whose stored value is derived from two other fields that hold
 * floating-point values. A subclass supplies the parameter names, the parameter ids and the
 * two-argument CalculateStoredValue. This class binds the two source fields, either directly or
 * from persisted id pairs looked up in the database context, and requires both to be present. For
 * each row it reads and parses their latest values and hands the doubles to the subclass.
 * Formatting, parsing, comparison, editing and storage conversion all go to a private float
 * definition, so the result behaves like a float field.
 */
using System;
using System.Collections.Generic;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated.Base
{
    public abstract class FieldDefinitionCalculated_BASE_Float : FieldDefinitionCalculated
    {
        /// <summary>
        /// Stays null only when the pair-based constructor ran with validation skipped and no pair
        /// for this parameter was supplied.
        /// </summary>
        private Field _floatFieldA;
        private Field _floatFieldB;

        /// <summary>
        /// Implemented by subclasses to turn the two parsed values into the stored string. Each
        /// argument is the nullable result of the source field's own ParseDouble, so
        /// implementations must accept null.
        /// </summary>
        protected abstract string CalculateStoredValue(double? valueA, double? valueB);

        protected abstract string FloatFieldA_Name { get; }

        protected abstract string FloatFieldB_Name { get; }

        protected abstract Guid ParameterId_FloatFieldA { get; }

        protected abstract Guid ParameterId_FloatFieldB { get; }

        /// <summary>
        /// Builds the (parameter id, field id) pairs that are persisted for this definition. An
        /// unbound field is left out, so the list holds zero, one or two pairs. Feeding the same
        /// pairs to the internal constructor rebuilds an equivalent definition.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                var kgpList = new List<IdPair>(1);
                if (_floatFieldA != null) kgpList.Add(new IdPair(ParameterId_FloatFieldA, _floatFieldA.Id));
                if (_floatFieldB != null) kgpList.Add(new IdPair(ParameterId_FloatFieldB, _floatFieldB.Id));
                return kgpList;
            }
        }

        /// <summary>
        /// Both parameters are always listed for editing, and Guid.Empty stands in for a field that
        /// is not yet bound.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties => new List<FieldDefinitionProperty>(1)
        {
            new FieldDefinitionProperty(FloatFieldA_Name, ParameterId_FloatFieldA, _floatFieldA == null ? Guid.Empty : _floatFieldA.Id),
            new FieldDefinitionProperty(FloatFieldB_Name, ParameterId_FloatFieldB, _floatFieldB == null ? Guid.Empty : _floatFieldB.Id),
        };

        /// <summary>
        /// Float definition that the formatting, parsing, comparison, data-entry and double
        /// conversion members below forward to.
        /// </summary>
        private FieldDefinition_Float _fieldDefinitionFloat = new FieldDefinition_Float();

        /// <summary>
        /// Validates at once, so a definition built this way either has both fields set or throws.
        /// </summary>
        public FieldDefinitionCalculated_BASE_Float(Field floatFieldA, Field floatFieldB)
        {
            _floatFieldA = floatFieldA;
            _floatFieldB = floatFieldB;

            Validate();
        }
        
        /// <summary>
        /// Each pair's first id selects the parameter and its second id names the field to look up.
        /// Any other parameter id throws. With skipValidation true, parameters without a pair stay
        /// null and no error is raised.
        /// </summary>
        internal FieldDefinitionCalculated_BASE_Float(DatabaseContext kitBaseDatabase, IEnumerable<IdPair> recordFieldsRelationshipIdAndFieldId, bool skipValidation)
        {
            foreach (var kgv in recordFieldsRelationshipIdAndFieldId)
            {
                if (kgv.FirstId == ParameterId_FloatFieldA) _floatFieldA = kitBaseDatabase.FindField(kgv.SecondId);
                else if (kgv.FirstId == ParameterId_FloatFieldB) _floatFieldB = kitBaseDatabase.FindField(kgv.SecondId);
                else throw new ApplicationException(UnrecognisedConstructionParameterMessage);
            }
            if (!skipValidation) Validate();
        }

        /// <summary>
        /// Field A is checked before field B, so when both are missing only A is named in the
        /// exception.
        /// </summary>
        private void Validate()
        {
            if (_floatFieldA == null) throw new ReportDisabledException(FloatFieldA_Name + StringTable.GetString(60427));
            if (_floatFieldB == null) throw new ReportDisabledException(FloatFieldB_Name + StringTable.GetString(60427));
        }

        public Field FloatFieldA => _floatFieldA;

        public Field FloatFieldB => _floatFieldB;

        public override TextAlignment FieldTextAlignment => TextAlignment.Right;

        /// <summary>
        /// Each source must carry the Float flag. If it does not, an explanatory message string is
        /// returned as the stored value instead of a number. Otherwise the latest stored value of
        /// each source is read at the incremented depth and parsed by that source's own definition,
        /// and the two doubles go to the subclass overload.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            // For example, a text source fails the check, and the message names both the parameter
            // and the chosen field.
            if ((_floatFieldA.FieldDefinition.ValueAlignment & AccessFlags.Float) == 0) return StringTable.GetString(60455) + FloatFieldA_Name + StringTable.GetString(60461) + _floatFieldA.Name + StringTable.GetString(60670);
            if ((_floatFieldB.FieldDefinition.ValueAlignment & AccessFlags.Float) == 0) return StringTable.GetString(60455) + FloatFieldB_Name + StringTable.GetString(60461) + _floatFieldB.Name + StringTable.GetString(60670);

            var val = row.GetStoredValueLatest(_floatFieldA.Id, callDepth);
            bool valueAIsValid;
            var valueA = _floatFieldA.FieldDefinition.ParseDouble(val, out valueAIsValid);
            val = row.GetStoredValueLatest(_floatFieldB.Id, callDepth);
            bool valueBIsValid;
            var valueB = _floatFieldB.FieldDefinition.ParseDouble(val, out valueBIsValid);

            return CalculateStoredValue(valueA, valueB);
        }

        /// <summary>
        /// Both parameters accept only fields whose type carries Float, and the current value is
        /// passed to the helper along with the table. Any other parameter id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == ParameterId_FloatFieldA) return GetIdentifiersByDataType(table, AccessFlags.Float, currentParameterValue);
            else if (parameterId == ParameterId_FloatFieldB) return GetIdentifiersByDataType(table, AccessFlags.Float, currentParameterValue);
            else throw new ApplicationException(StringTable.GetString(45526));
        }
        
        /// <summary>
        /// Every value is reported valid, and formatting is left entirely to the float definition
        /// at the incremented depth.
        /// </summary>
        internal override string FormatValue(string value, out bool returnValueIsValid, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            returnValueIsValid = true;
            return _fieldDefinitionFloat.FormatAtDepth(value, callDepth);
        }

        internal override object ParseObject(string formattedString, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _fieldDefinitionFloat.ParseObject(formattedString, callDepth);
        }

        internal override int CompareValues(string formattedStringValueA, string formattedStringValueB, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _fieldDefinitionFloat.CompareValues(formattedStringValueA, formattedStringValueB, callDepth);
        }

        /// <summary>
        /// Values are combined only while the field is additive; otherwise the combination is
        /// empty.
        /// </summary>
        internal override string NormalizeValue(string s1, string s2)
        {
            if (!IsAdditive) return "";
            else return _fieldDefinitionFloat.NormalizeValue(s1, s2);
        }

        internal override bool SupportsDefaults(uint callDepth) => true;

        internal override IDataEntryControl CreateControl(DataEntry.IControlContainer userInterfaceControlContainer, string dataEntryFormBackupGuid, string initialStoredValue, uint callDepth)
        {
            return _fieldDefinitionFloat.CreateControlSafely(userInterfaceControlContainer, dataEntryFormBackupGuid, initialStoredValue);
        }

        internal override bool TryConvertToStorage(object sender, out string backupGuid, out string guiDisplayValue, uint callDepth)
        {
            return _fieldDefinitionFloat.TryConvertToStorage(sender, out backupGuid, out guiDisplayValue , callDepth);
        }

        /// <summary>
        /// Because the result advertises Float, it can itself be chosen as a source of another
        /// float-based calculated field, where it passes the same flag check.
        /// </summary>
        internal override AccessFlags ValueAlignment => AccessFlags.Float;

        internal override double? ParseDouble(string value, out bool inputValueValid)
        {
            return _fieldDefinitionFloat.ParseDouble(value, out inputValueValid);
        }

        internal override string FormatDouble(double? value)
        {
            return _fieldDefinitionFloat.FormatDouble(value);
        }
    }
}
