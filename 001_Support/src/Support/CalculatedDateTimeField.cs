/*
 * Shows, read-only, the date and time of the latest change on a row, or on one chosen field of
 * that row. An optional Field is kept; CalculateStoredValue asks the row's value history for the
 * latest update time and formats it. Formatting, parsing, comparison, import conversion and
 * control creation are all passed to a private FieldDefinition_DateTime, so the column handles
 * values like a date-time column but reports that it has no editor. The chosen field is persisted
 * as at most one IdPair keyed by DateParameterId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace Support
{

    internal class CalculatedDateTimeField : FieldDefinitionCalculated
    {

        /// <summary>
        /// The watched field, or null when no field was given.
        /// </summary>
        private Field field;

        #region "Field Definition Instance Properties"

        public override Guid FieldDefinitionTypeId
        {
            get
            {
                return DateTypeId;
            }
        }

        /// <summary>
        /// A private date-time definition that does all value handling for this field. It is not
        /// tied to any table field.
        /// </summary>
        private FieldDefinition_DateTime _BaseDateTimeFieldDefinition = new FieldDefinition_DateTime();

        #endregion

        #region "Constructors"

        /// <summary>
        /// Leaves field null.
        /// </summary>
        internal CalculatedDateTimeField()
        {
            //default constructor
        }

        internal CalculatedDateTimeField(Field Field)
        {
            field = Field;
        }

        /// <summary>
        /// Rebuilds from persisted pairs. A pair whose first id is not DateParameterId throws. If
        /// the id repeats, the last pair wins. An empty list leaves field null, and no existence
        /// check is made here.
        /// </summary>
        internal CalculatedDateTimeField(DatabaseContext Controller, IEnumerable<IdPair> Parameters, bool DontCheckParameters = false)
        {
            foreach (IdPair parameter in Parameters)
            {
                if (parameter.FirstId == DateParameterId)
                {
                    field = Controller.FindField(parameter.SecondId);
                }
                else
                {
                    throw new ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
        }

        #endregion

        #region "Field Properties"

        public Field Field
        {
            get { return this.field; }
        }

        /// <summary>
        /// Empty when no field is set, otherwise the single DateParameterId pair.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                List<IdPair> parameters = new List<IdPair>(1);
                if (this.field != null)
                {
                    parameters.Add(new IdPair(DateParameterId, this.field.Id));
                }
                return parameters;
            }
        }

        /// <summary>
        /// Always one property; when no field is set its value is Guid.Empty.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                return new List<FieldDefinitionProperty>(1) {
					new FieldDefinitionProperty(properties_Field_Name, DateParameterId, this.field == null ? Guid.Empty : this.field.Id)
				};
            }
        }

        /// <summary>
        /// Only DateParameterId is accepted; any other id throws.
        /// </summary>
        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == DateParameterId)
            {
                return GetRecordIdentifiers(table, currentParameterValue);
            }
            throw new ApplicationException("unknown ParameterId");
        }

        public override string Description
        {
            get { return "date and time of the last change including the initial creation of the row"; }
        }

        public override string Guide
        {
            get { return "format is YYYY-MM-DD HH:MM:SS and cannot be changed"; }
        }

        internal override bool HasNoEditor
        {
            get { return true; }
        }

        public override TextAlignment FieldTextAlignment
        {
            get { return TextAlignment.Center; }
        }

        /// <summary>
        /// With no field set, the lookup is made with Guid.Empty in place of a field id. Either way
        /// the result goes through the date formatter, not the general value formatter.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory Row, uint callDepth)
        {
            if (field == null)
            {
                return _BaseDateTimeFieldDefinition.FormatDate(Row.GetLatestValueUpdate(Guid.Empty));
            }
            return _BaseDateTimeFieldDefinition.FormatDate(Row.GetLatestValueUpdate(field.Id));
        }

        #endregion

        #region "Field Interaction"

        internal override int CompareValues(string comparisonValue1, string comparisonValue2, uint callDepth)
        {
            return _BaseDateTimeFieldDefinition.CompareValues(comparisonValue1, comparisonValue2, callDepth);
        }

        /// <summary>
        /// Reports defaults as supported regardless of depth, without checking anything.
        /// </summary>
        internal override bool SupportsDefaults(uint unused_callDepth)
        {
            return true;
        }

        internal override bool TryConvertToStorage(object a_ExcelFileValue, out string a_CommittedValue, out string a_ResultMessage, uint callDepth)
        {
            return _BaseDateTimeFieldDefinition.TryConvertToStorage(a_ExcelFileValue, out a_CommittedValue, out a_ResultMessage, callDepth);
        }

        internal override string FormatValue(string CommittedValue, out bool IsValid, uint callDepth)
        {
            return _BaseDateTimeFieldDefinition.FormatValue(CommittedValue, out IsValid, callDepth);
        }

        internal override object ParseObject(string a_CommittedValue, uint callDepth)
        {
            return _BaseDateTimeFieldDefinition.ParseObject(a_CommittedValue, callDepth);
        }

        /// <summary>
        /// The depth counter is not passed on to CreateControlSafely.
        /// </summary>
        internal override IDataEntryControl CreateControl(IControlContainer a_ControlContainer, string a_TableRowFieldId, string a_CommittedValue, uint callDepth)
        {
            return _BaseDateTimeFieldDefinition.CreateControlSafely(a_ControlContainer, a_TableRowFieldId, a_CommittedValue);
        }

        /// <summary>
        /// Aligns values as date-times, matching the delegate definition.
        /// </summary>
        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.DateTime; }
        }

        internal override DateTime? ParseDate(string CommittedValue, out bool IsValid)
        {
            return _BaseDateTimeFieldDefinition.ParseDate(CommittedValue, out IsValid);
        }

        internal override string FormatDate(DateTime? DateTimeValue)
        {
            return _BaseDateTimeFieldDefinition.FormatDate(DateTimeValue);
        }

        #endregion

        /// <summary>
        /// Persisted identifiers for this definition type and its single parameter.
        /// </summary>
        internal static readonly Guid DateTypeId = new Guid("08CA919C-1670-11E6-8B64-3440B57025FF");

        internal static readonly Guid DateParameterId = new Guid("965F9127-C529-4874-907C-011D0F46E882");

    }

}
