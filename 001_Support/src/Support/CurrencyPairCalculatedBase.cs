/*
 * Generic base for a calculated field derived from a currency field and a second field whose value
 * converts to TFieldB. Subclasses supply the names, parameter ids, the type flags and type name
 * for field B, the conversion of B's stored string and the final two-argument calculation. This
 * class binds and validates both fields, checks their types each time a value is calculated, reads
 * and converts the row's latest values and passes them on. Display, parsing, comparison, editing
 * and decimal conversion go to a private currency definition, so every result is a currency value.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
    public abstract class CurrencyPairCalculatedBase<TFieldB> : FieldDefinitionCalculated where TFieldB : struct
    {
        private Field _currencyFieldA;
        private Field _fieldB;

        /// <summary>
        /// Receives A as parsed by its own definition and B as converted by the subclass; either
        /// may be null.
        /// </summary>
        protected abstract string CalculateStoredValue(decimal? valueA, TFieldB? valueB);

        protected abstract string CurrencyFieldA_Name { get; }

        protected abstract string FieldB_Name { get; }

        protected abstract Guid ParameterId_CurrencyFieldA { get; }

        protected abstract Guid ParameterId_FieldB { get; }

        /// <summary>
        /// TFieldB is constrained to a value type, so TFieldB? is a Nullable&lt;TFieldB&gt; and the
        /// conversion can return null for an empty or unusable value.
        /// </summary>
        protected abstract TFieldB? ConvertStoredValueToFieldBType(string storedValue, out bool isValid);

        /// <summary>
        /// Field B's ValueAlignment must share at least one bit with these flags. The same flags
        /// filter the fields offered for B.
        /// </summary>
        internal abstract AccessFlags FieldBFlags { get; }

        /// <summary>
        /// Inserted into the message returned when field B has the wrong type.
        /// </summary>
        protected abstract string FieldBTypeName { get; }

        /// <summary>
        /// Persisted (parameter id, field id) pairs; an unbound field is left out, so the list
        /// holds zero to two entries.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                var kgpList = new List<IdPair>(1);
                if (_currencyFieldA != null) kgpList.Add(new IdPair(ParameterId_CurrencyFieldA, _currencyFieldA.Id));
                if (_fieldB != null) kgpList.Add(new IdPair(ParameterId_FieldB, _fieldB.Id));
                return kgpList;
            }
        }

        /// <summary>
        /// Both parameters are always listed, with Guid.Empty for an unbound field.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties => new List<FieldDefinitionProperty>(1)
        {
            new FieldDefinitionProperty(CurrencyFieldA_Name, ParameterId_CurrencyFieldA, _currencyFieldA == null ? Guid.Empty : _currencyFieldA.Id),
            new FieldDefinitionProperty(FieldB_Name, ParameterId_FieldB, _fieldB == null ? Guid.Empty : _fieldB.Id),
        };

        /// <summary>
        /// Currency definition that formatting, parsing, comparison, editing and decimal conversion
        /// forward to.
        /// </summary>
        private FieldDefinition_Currency _fieldDefinitionCurrency = new FieldDefinition_Currency();

        public CurrencyPairCalculatedBase(Field currencyFieldA, Field fieldB)
        {
			_currencyFieldA = currencyFieldA;
			_fieldB = fieldB;
            Validate();
        }
        
        /// <summary>
        /// Each pair's first id picks the parameter and its second id the field. An unknown
        /// parameter id throws, and with skipValidation true, absent pairs leave fields null.
        /// </summary>
        internal CurrencyPairCalculatedBase(DatabaseContext kitBaseDatabase, IEnumerable<IdPair> recordFieldsRelationshipIdAndFieldId, bool skipValidation)
        {
            foreach (var kgv in recordFieldsRelationshipIdAndFieldId)
            {
                if (kgv.FirstId == ParameterId_CurrencyFieldA) _currencyFieldA = kitBaseDatabase.FindField(kgv.SecondId);
                else if (kgv.FirstId == ParameterId_FieldB) _fieldB = kitBaseDatabase.FindField(kgv.SecondId);
                else throw new ApplicationException(UnrecognisedConstructionParameterMessage);
            }
            if (!skipValidation) Validate();
        }

        /// <summary>
        /// Field A is checked before field B, so only the first missing field is named.
        /// </summary>
        private void Validate()
        {
            if (_currencyFieldA == null) throw new ReportDisabledException(CurrencyFieldA_Name + StringTable.GetString(60427));
            if (_fieldB == null) throw new ReportDisabledException(FieldB_Name + StringTable.GetString(60427));
        }

        public Field CurrencyFieldA => _currencyFieldA;

        public Field FieldB => _fieldB;

        public override TextAlignment FieldTextAlignment => TextAlignment.Right;

        /// <summary>
        /// A must carry Currency and B must match FieldBFlags; otherwise a message naming the
        /// parameter and field is returned as the value. A is parsed with its own definition's
        /// ParseDecimal, while B goes through the subclass conversion instead of B's definition.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if ((_currencyFieldA.FieldDefinition.ValueAlignment & AccessFlags.Currency) == 0) return StringTable.GetString(60455) + CurrencyFieldA_Name + StringTable.GetString(60461) + _currencyFieldA.Name + StringTable.GetString(60457);
            // The test passes when any flag bit is shared. For example, if FieldBFlags were Float
            // combined with Currency, a field of either type would be accepted.
            if ((_fieldB.FieldDefinition.ValueAlignment & FieldBFlags) == 0) return StringTable.GetString(60455) + FieldB_Name + StringTable.GetString(60461) + _fieldB.Name + StringTable.GetString(60608) + FieldBTypeName + StringTable.GetString(60660);

            var val = row.GetStoredValueLatest(_currencyFieldA.Id, callDepth);
            bool valueAIsValid;
            var valueA = _currencyFieldA.FieldDefinition.ParseDecimal(val, out valueAIsValid);
            val = row.GetStoredValueLatest(_fieldB.Id, callDepth);
            bool valueBIsValid;
            var valueB = ConvertStoredValueToFieldBType(val, out valueBIsValid);

            return CalculateStoredValue(valueA, valueB);
        }

        /// <summary>
        /// Field A's choices are limited to currency fields and field B's to fields matching
        /// FieldBFlags. Any other parameter id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == ParameterId_CurrencyFieldA) return GetIdentifiersByDataType(table, AccessFlags.Currency, currentParameterValue);
            else if (parameterId == ParameterId_FieldB) return GetIdentifiersByDataType(table, FieldBFlags, currentParameterValue);
            else throw new ApplicationException(StringTable.GetString(45526));
        }
        
        /// <summary>
        /// Every value is reported valid and formatted by the currency definition at the
        /// incremented depth.
        /// </summary>
        internal override string FormatValue(string value, out bool returnValueIsValid, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            returnValueIsValid = true;
            return _fieldDefinitionCurrency.FormatAtDepth(value, callDepth);
        }

        internal override object ParseObject(string formattedString, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            return _fieldDefinitionCurrency.ParseObject(formattedString, callDepth);
        }

        internal override int CompareValues(string formattedStringValueA, string formattedStringValueB, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return _fieldDefinitionCurrency.CompareValues(formattedStringValueA, formattedStringValueB, callDepth);
        }

        /// <summary>
        /// Values are combined only while the field is additive; otherwise the combination is
        /// empty.
        /// </summary>
        internal override string NormalizeValue(string s1, string s2)
        {
            if (!IsAdditive) return "";
            else return _fieldDefinitionCurrency.NormalizeValue(s1, s2);
        }

        internal override bool SupportsDefaults(uint callDepth) => true;

        internal override IDataEntryControl CreateControl(IControlContainer userInterfaceControlContainer, string dataEntryFormBackupGuid, string initialStoredValue, uint callDepth)
        {
            return _fieldDefinitionCurrency.CreateControlSafely(userInterfaceControlContainer, dataEntryFormBackupGuid, initialStoredValue);
        }

        internal override bool TryConvertToStorage(object sender, out string backupGuid, out string guiDisplayValue, uint callDepth)
        {
            return _fieldDefinitionCurrency.TryConvertToStorage(sender, out backupGuid, out guiDisplayValue, callDepth);
        }

        /// <summary>
        /// Because the result advertises Currency, it qualifies as field A of another definition
        /// derived from this base.
        /// </summary>
        internal override AccessFlags ValueAlignment => AccessFlags.Currency;

        internal override decimal? ParseDecimal(string value, out bool inputValueValid)
        {
            return _fieldDefinitionCurrency.ParseDecimal(value, out inputValueValid);
        }

        internal override string FormatDecimal(decimal? value)
        {
            return _fieldDefinitionCurrency.FormatDecimal(value);
        }
    }
}
