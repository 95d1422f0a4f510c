/*
 * Shows in one table the value of a field held in another table, reached by following a reference
 * field in the current row. Two fields are kept: referenceField, in this table, which must hold a
 * FieldDefinition_Reference, and referencedTableField, in the target table. CalculateStoredValue
 * reads the reference, resolves it to a target row and returns that row's latest stored value for
 * the target field, or a message text when resolving fails. Almost all other behaviour, such as
 * formatting, parsing, comparing, searching, defaults, controls and import, is forwarded to the
 * target field's definition. Members taking callDepth increment it before forwarding, so chains of
 * calculated fields count toward the depth limit.
 */
using System;
using System.Collections.Generic;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace Support
{

    internal class CalculatedReferenceField : FieldDefinitionCalculated
    {
        /// <summary>
        /// What the Format* members give with no referenced field, as FieldDefinition's own do.
        /// </summary>
        private static readonly string StaticMinimimumStoredValue = StringTable.GetString(45373);

        #region "Field Definition Instance Properties"

        public override Guid FieldDefinitionTypeId
        {
            get { return TypeIdentifier; }
        }

        public override string Description
        {
            get { return "field from another table by following a reference field"; }
        }

        public override string Guide
        {
            get { return "uses two parameters, the first is a field from the current table which contains references to another table; the second is the field within the referenced table which needs displaying"; }
        }

        /// <summary>
        /// Holds zero, one or two pairs, one for each field that is set, with the reference pair
        /// first. The capacity of 1 is only the initial size.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                List<IdPair> parameters = new List<IdPair>(1);
                if (referenceField != null)
                {
                    parameters.Add(new IdPair(ReferenceParameterId, referenceField.Id));
                }
                if (referencedTableField != null)
                {
                    parameters.Add(new IdPair(ReferencedParameterId, referencedTableField.Id));
                }
                return parameters;
            }
        }

        /// <summary>
        /// Always returns two properties. An unset field is shown as Guid.Empty, so the editor can
        /// list both parameters before either is chosen.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                return new List<FieldDefinitionProperty>(1) {
					new FieldDefinitionProperty(ParameterDescription_ReferenceField, ReferenceParameterId, referenceField == null ? Guid.Empty : referenceField.Id),
					new FieldDefinitionProperty(ParameterDescription_ReferencedTableField, ReferencedParameterId, referencedTableField == null ? Guid.Empty : referencedTableField.Id)
				};
            }
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Checks both fields at once and throws ReportDisabledException if either is null.
        /// </summary>
        public CalculatedReferenceField(Field ReferenceField, Field ReferencedTableField)
        {
            referenceField = ReferenceField;
            referencedTableField = ReferencedTableField;
            CheckFieldsExist();
        }

        /// <summary>
        /// Matches each persisted pair by its first id. An unknown id throws, and a repeated id
        /// keeps the last field found. With DontCheckParameters set, the null check is skipped, so
        /// the members below may see either field as null.
        /// </summary>
        internal CalculatedReferenceField(DatabaseContext Controller, IEnumerable<IdPair> Parameters, bool DontCheckParameters = false)
        {
            foreach (IdPair parameter in Parameters)
            {
                if (parameter.FirstId == ReferenceParameterId)
                {
                    referenceField = Controller.FindField(parameter.SecondId);
                }
                else if (parameter.FirstId == ReferencedParameterId)
                {
                    referencedTableField = Controller.FindField(parameter.SecondId);
                }
                else
                {
                    throw new ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
            if (DontCheckParameters == false)
            {
                CheckFieldsExist();
            }
        }

        /// <summary>
        /// The reference field is checked first, so when both are missing only "Reference Field" is
        /// reported.
        /// </summary>
        private void CheckFieldsExist()
        {
            if (referenceField == null)
            {
                throw new ReportDisabledException("Reference Field");
            }
            if (referencedTableField == null)
            {
                throw new ReportDisabledException("Referenced Table Field");
            }
        }

        #endregion

        #region "Field Properties"

        public Field ReferenceField
        {
            get { return referenceField; }
        }

        public Field ReferencedField
        {
            get { return referencedTableField; }
        }

        /// <summary>
        /// The display properties below mirror the target field and fall back to fixed values when
        /// it is unset.
        /// </summary>
        public override TextAlignment FieldTextAlignment
        {
            get
            {
                if (referencedTableField == null)
                {
                    return TextAlignment.Left;
                }
                return referencedTableField.FieldTextAlignment;
            }
        }

        public override bool FieldFillsRemainingSpace
        {
            get
            {
                if (referencedTableField == null)
                {
                    return false;
                }
                return referencedTableField.FieldFillsRemainingSpace;
            }
        }

        public override bool FieldIsHyperlink
        {
            get
            {
                if (referencedTableField == null)
                {
                    return false;
                }
                return referencedTableField.FieldIsHyperlink;
            }
        }

        /// <summary>
        /// Trace: the reference text is turned into a target row id. If that row exists, its latest
        /// stored value for the target field is returned unformatted, and formatting happens later
        /// through FormatValue. An empty reference gives "". Failures give readable message texts
        /// rather than exceptions.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            // The exact type is compared, so a subclass of FieldDefinition_Reference is rejected
            // here, although GetParameterValueList accepts it through "as".
            if (referenceField.FieldDefinition.GetType() != typeof(FieldDefinition_Reference))
            {
                return "cannot display value because field \"" + referenceField.Name + "\" is not of type \"reference\"";
            }
            string rawReferenceValue = row.GetStoredValueLatest(referenceField.Id, callDepth);
            bool referenceIsValid;
            Guid? nullableReferencedTableRowId = ((FieldDefinition_Reference)referenceField.FieldDefinition).StoredValueToReferencedTableRowId(rawReferenceValue, out referenceIsValid);
            // Validity is tested before the null check, so an invalid reference gives the message
            // and never the empty result.
            if (referenceIsValid == false)
            {
                return "cannot display value because the reference is not valid";
            }
            if (nullableReferencedTableRowId.HasValue == false)
            {
                return "";
            }
            // Existence is checked first so that GetTableRow is only called for a row that is
            // still present.
            if (referencedTableField.ParentTable.DoesTableRowExist(nullableReferencedTableRowId.Value) == false)
            {
                return "cannot display value because the referenced record has been deleted";
            }
            // callDepth is passed on, so a target field that is itself calculated counts toward
            // the same limit.
            return referencedTableField.ParentTable.GetTableRow(nullableReferencedTableRowId.Value).GetStoredValueLatest(referencedTableField.Id, callDepth);
        }

        /// <summary>
        /// The first parameter lists this table's reference-type fields. The second lists fields of
        /// the table that the chosen reference points to. It is empty while the reference field is
        /// unset, is not a reference, or has no target table. Any other parameter id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == ReferenceParameterId)
            {
                return GetIdentifiersForType(table, typeof(FieldDefinition_Reference), currentParameterValue);
            }
            if (parameterId == ReferencedParameterId)
            {
                if (referenceField == null)
                {
                    return new List<IdentifierListItem>();
                }
                FieldDefinition_Reference FieldDefinitionReferenceField = referenceField.FieldDefinition as FieldDefinition_Reference;
                if (FieldDefinitionReferenceField == null)
                {
                    return new List<IdentifierListItem>();
                }
                if (FieldDefinitionReferenceField.ReferencedTable == null)
                {
                    return new List<IdentifierListItem>();
                }
                return GetTableIdentifiers(FieldDefinitionReferenceField.ReferencedTable, currentParameterValue);
            }
            throw new ApplicationException("unknown ParameterID");
        }

        #endregion

        #region "Field Interaction"

        /// <summary>
        /// A committed value starting with "***" is returned unchanged and marked valid. Every
        /// other value is formatted by the target field's definition.
        /// </summary>
        internal override string FormatValue(string CommittedValue, out bool IsValid, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if (CommittedValue.StartsWith("***"))
            {
                IsValid = true;
                return CommittedValue; //treat error messages as valid
            }
            return referencedTableField.FieldDefinition.FormatValue(CommittedValue, out IsValid, callDepth);
        }

        /// <summary>
        /// Gives an empty string when no target field is set; otherwise normalising is left to the
        /// target definition.
        /// </summary>
        internal override string NormalizeValue(string ProposedValue, string CommittedValue)
        {
            //don't check the validity of the value here because we cannot pass it the callDepth
            if (referencedTableField == null)
            {
                return "";
            }
            return referencedTableField.FieldDefinition.NormalizeValue(ProposedValue, CommittedValue);
        }

        /// <summary>
        /// Values starting with "***" are exported as null; the rest are parsed by the target
        /// definition.
        /// </summary>
        internal override object ParseObject(string CommittedValue, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if (CommittedValue.StartsWith("***"))
            {
                return null; //cannot export error messages to excel
            }
            return referencedTableField.FieldDefinition.ParseObject(CommittedValue, callDepth);
        }

        /// <summary>
        /// Ordering follows the target field's own comparison, so sorting matches the target table.
        /// </summary>
        internal override int CompareValues(string comparisonField1, string comparisonField2, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return referencedTableField.FieldDefinition.CompareValues(comparisonField1, comparisonField2, callDepth);
        }

        /// <summary>
        /// Search is off when no target field is set.
        /// </summary>
        internal override bool SupportsSearch(uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if (referencedTableField == null)
            {
                return false;
            }
            return referencedTableField.FieldDefinition.SupportsSearch(callDepth);
        }

        /// <summary>
        /// Defaults are off when no target field is set.
        /// </summary>
        internal override bool SupportsDefaults(uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            if (referencedTableField == null)
            {
                return false;
            }
            return referencedTableField.FieldDefinition.SupportsDefaults(callDepth);
        }

        /// <summary>
        /// The control is the one the target field's definition would create for the same committed
        /// value.
        /// </summary>
        internal override IDataEntryControl CreateControl(IControlContainer controlContainer, string tableRowFieldId, string committedValue, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return referencedTableField.FieldDefinition.CreateControl(controlContainer, tableRowFieldId, committedValue, callDepth);
        }

        /// <summary>
        /// Import conversion uses the target field's rules, so imported text must suit the target
        /// field's type.
        /// </summary>
        internal override bool TryConvertToStorage(object ExcelFileValue, out string CommittedValue, out string ResultMessage, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return referencedTableField.FieldDefinition.TryConvertToStorage(ExcelFileValue, out CommittedValue, out ResultMessage, callDepth);
        }

        /// <summary>
        /// AccessFlags.None when no target field is set.
        /// </summary>
        internal override AccessFlags ValueAlignment
        {
            get
            {
                if (referencedTableField == null)
                {
                    return AccessFlags.None;
                }
                return referencedTableField.FieldDefinition.ValueAlignment;
            }
        }

        /// <summary>
        /// Without a target field no value counts as true.
        /// </summary>
        internal override bool IsTrue(string storedValue)
        {
            if (referencedTableField == null)
            {
                return false; //no field to match
            }
            return referencedTableField.FieldDefinition.IsTrue(storedValue);
        }

        /// <summary>
        /// The Format members below return StaticMinimimumStoredValue when no target field is set.
        /// The Parse members return null and report the text as not valid; otherwise each forwards
        /// to the target definition.
        /// </summary>
        internal override string FormatBoolean(bool GreaterOrLesser)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatBoolean(GreaterOrLesser);
        }

        internal override int? ParseInteger(string StoredValue, out bool StoredValueIsValidFormat)
        {
            if (referencedTableField == null)
            {
                StoredValueIsValidFormat = false;
                return null;
            }
            return referencedTableField.FieldDefinition.ParseInteger(StoredValue, out StoredValueIsValidFormat);
        }

        internal override string FormatInteger(int? IntegerValue)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatInteger(IntegerValue);
        }

        internal override double? ParseDouble(string StoredValue, out bool StoredValueIsValidFormat)
        {
            if (referencedTableField == null)
            {
                StoredValueIsValidFormat = false;
                return null;
            }
            return referencedTableField.FieldDefinition.ParseDouble(StoredValue, out StoredValueIsValidFormat);
        }

        internal override string FormatDouble(double? DoubleValue)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatDouble(DoubleValue);
        }

        internal override decimal? ParseDecimal(string StoredValue, out bool StoredValueIsValidFormat)
        {
            if (referencedTableField == null)
            {
                StoredValueIsValidFormat = false;
                return null;
            }
            return referencedTableField.FieldDefinition.ParseDecimal(StoredValue, out StoredValueIsValidFormat);
        }

        internal override string FormatDecimal(decimal? CurrencyValue)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatDecimal(CurrencyValue);
        }

        internal override DateTime? ParseDateTime(string StoredValue, out bool StoredValueIsValidFormat)
        {
            if (referencedTableField == null)
            {
                StoredValueIsValidFormat = false;
                return null;
            }
            return referencedTableField.FieldDefinition.ParseDateTime(StoredValue, out StoredValueIsValidFormat);
        }

        internal override string FormatDateTime(DateTime? DateValue)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatDateTime(DateValue);
        }

        internal override DateTime? ParseDate(string CommittedValue, out bool IsValid)
        {
            if (referencedTableField == null)
            {
                IsValid = false;
                return null;
            }
            return referencedTableField.FieldDefinition.ParseDate(CommittedValue, out IsValid);
        }

        internal override string FormatDate(DateTime? DateTimeValue)
        {
            if (referencedTableField == null)
            {
                return StaticMinimimumStoredValue;
            }
            return referencedTableField.FieldDefinition.FormatDate(DateTimeValue);
        }

        /// <summary>
        /// Additive only when the target field's definition is, and false while it is unset.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                if (referencedTableField == null)
                {
                    return false;
                }
                return referencedTableField.FieldDefinition.IsAdditive;
            }
        }

        #endregion

        /// <summary>
        /// Persisted identifiers for this definition type and its two parameters; the constructor
        /// matches the first id of each pair against the two parameter ids.
        /// </summary>
        internal static readonly Guid TypeIdentifier = new Guid("EBA57EDA-9918-47A9-95EC-E0EA6B3217F6");

        internal static readonly Guid ReferenceParameterId = new Guid("795F9127-C529-4874-907C-011D0F46E882");
        internal static readonly Guid ReferencedParameterId = new Guid("5EC7F808-9CAD-4AC2-AC85-BEE40353617B");

        /// <summary>
        /// Display names for the two parameters; the same texts name the missing field in
        /// CheckFieldsExist.
        /// </summary>
        private const string ParameterDescription_ReferenceField = "Reference Field";
        private const string ParameterDescription_ReferencedTableField = "Referenced Table Field";
        /// <summary>
        /// The reference field in this table and the field read from the referenced table. Either
        /// may be null when construction skipped the check.
        /// </summary>
        private Field referenceField;
        private Field referencedTableField;

    }

}
