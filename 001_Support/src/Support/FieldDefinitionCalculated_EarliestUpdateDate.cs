/*
 * Defines a calculated date field whose value, for each row, is the earliest update time recorded
 * in that row's value history for one chosen field, formatted as a date. The chosen field comes
 * either from a constructor or from a single parameter pair resolved through the database, and
 * ParameterIdPairs writes it back out. Comparing, converting, formatting, parsing and building a
 * control are all handed to a private FieldDefinition_DateTime, so the field sorts and shows like
 * a stored DateTime field.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
    internal class FieldDefinitionCalculated_EarliestUpdateDate : FieldDefinitionCalculated
    {
        internal static readonly Guid EarliestUpdateTypeId = new Guid("94F9B58B-ACBB-48b0-A88F-DEB896E86603");
        internal static readonly Guid DateFieldParameterId = new Guid("a6fac08e-fc3b-4215-8b69-abb42fcfe0b4");

        /// <summary>
        /// dateTimeField stays null, so CalculateStoredValue queries the history with Guid.Empty.
        /// </summary>
        internal FieldDefinitionCalculated_EarliestUpdateDate()
        {
        }

        internal FieldDefinitionCalculated_EarliestUpdateDate(Field dateTimeField)
        {
            this.dateTimeField = dateTimeField;
        }

        /// <summary>
        /// Only the date-field parameter is accepted. Any other id throws, and when the id appears
        /// twice the later pair wins.
        /// </summary>
        internal FieldDefinitionCalculated_EarliestUpdateDate(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
        {
            foreach (IdPair idPair in parameters)
            {
                if (idPair.FirstId == DateFieldParameterId)
                {
                    dateTimeField = parentDatabase.FindField(idPair.SecondId);
                }
                else
                {
                    throw new ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
        }

        public Field Field
        {
            get { return dateTimeField; }
        }

        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                // No pair is written while the field is unset, so a reload through the parameter
                // constructor also leaves it unset.
                List<IdPair> results = new List<IdPair>(1);

                if (dateTimeField != null)
                {
                    results.Add(new IdPair(DateFieldParameterId, dateTimeField.Id));
                }

                return results;
            }
        }

        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                // There is one property, holding Guid.Empty while no field is chosen.
                return new List<FieldDefinitionProperty>(1)
                {
                    new FieldDefinitionProperty(
                        "DateTime field:", DateFieldParameterId, dateTimeField == null ? Guid.Empty : dateTimeField.Id)
                };
            }
        }

        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(
            Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == DateFieldParameterId)
            {
                // Candidates come from the table's stored-field list via GetRecordIdentifiers.
                return GetRecordIdentifiers(table, currentParameterValue);
            }
            else
            {
                throw new ApplicationException("Parameter not available.");
            }
        }

        public override Guid FieldDefinitionTypeId
        {
            get { return EarliestUpdateTypeId; }
        }

        public override string Description
        {
            get { return "DateTime field value"; }
        }

        public override string Guide
        {
            get { return "Returns the value entered for a specified DateTime field in the same database."; }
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
            // The value is read from the row's update history through GetEarliestValueUpdate, not
            // from the chosen field's current content, and is then run through FormatDate.
            if (dateTimeField == null)
            {
                return dateTime.FormatDate(row.GetEarliestValueUpdate(Guid.Empty));
            }

            return dateTime.FormatDate(row.GetEarliestValueUpdate(dateTimeField.Id));
        }

        internal override int CompareValues(
            string storedValueA, string storedValueB, uint callDepth = 0)
        {
            return dateTime.CompareValues(storedValueA, storedValueB, callDepth);
        }

        internal override bool SupportsDefaults(uint callDepth = 0)
        {
            return true;
        }

        internal override bool TryConvertToStorage(
            object dataObjectValue, out string storedValue, out string errorMessage, uint callDepth = 0)
        {
            // Conversion and the parse and format members below all defer to the DateTime
            // definition, so the stored text has the same form as a DateTime field's.
            return dateTime.TryConvertToStorage(dataObjectValue, out storedValue, out errorMessage, callDepth);
        }

        internal override string FormatValue(string storedValue, out bool isValid, uint callDepth = 0)
        {
            return dateTime.FormatValue(storedValue, out isValid, callDepth);
        }

        internal override object ParseObject(string storedValue, uint callDepth = 0)
        {
            return dateTime.ParseObject(storedValue, callDepth);
        }

        internal override IDataEntryControl CreateControl(
            IControlContainer controlContainer, string description, string controlValue_AKA_FieldValueAsString, uint callDepth = 0)
        {
            return dateTime.CreateControlSafely(controlContainer, description, controlValue_AKA_FieldValueAsString);
        }

        internal override AccessFlags ValueAlignment
        {
            get { return AccessFlags.DateTime; }
        }

        internal override Nullable<DateTime> ParseDate(string storedValue, out bool isValid)
        {
            return dateTime.ParseDate(storedValue, out isValid);
        }

        internal override string FormatDate(Nullable<DateTime> dateTimeValue)
        {
            return dateTime.FormatDate(dateTimeValue);
        }

        /// <summary>
        /// This is null until a field is chosen. Members that read its Id check for null first.
        /// </summary>
        private Field dateTimeField = null;
        /// <summary>
        /// One DateTime definition per instance, used for all date conversion, comparison and
        /// control creation.
        /// </summary>
        private FieldDefinition_DateTime dateTime = new FieldDefinition_DateTime();
    }
}
