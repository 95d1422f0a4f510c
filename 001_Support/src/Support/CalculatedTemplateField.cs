/*
 * Produces text from another field's latest stored value, with {FieldName} placeholders filled in
 * from the same row. The source field is kept in field; CalculateStoredValue reads it and then
 * replaces, case-insensitively, each "{Name}" naming a field of the source's table with that
 * field's stored value. Comparing, import conversion, formatting and export are passed to a
 * private FieldDefinition_Text. The display control is a text control built from FormatChecked and
 * this field's alignment, fill and hyperlink settings, which mirror the source field. The source
 * is persisted as at most one IdPair keyed by SourceParameterId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace Support
{

    internal class CalculatedTemplateField : FieldDefinitionCalculated
    {

        /// <summary>
        /// The field whose stored value serves as the template. It is null only when construction
        /// skipped the check.
        /// </summary>
        private Field field;
        private const string SourceFieldName = "Source Field";

        #region "Field Definition Instance Properties"

        public override Guid FieldDefinitionTypeId
        {
            get { return TemplateTypeId; }
        }

        private FieldDefinition_Text _TextFieldDefinition = new FieldDefinition_Text();

        /// <summary>
        /// Throws ReportDisabledException at once if the source field is null.
        /// </summary>
        internal CalculatedTemplateField(Field Field)
        {
            field = Field;
            CheckFieldsExist();
        }

        /// <summary>
        /// An unknown parameter id throws, and a repeated SourceParameterId keeps the last field
        /// found. DontCheckParameters skips the null check, leaving field possibly null.
        /// </summary>
        internal CalculatedTemplateField(DatabaseContext Controller, IEnumerable<IdPair> Parameters, bool DontCheckParameters = false)
        {
            foreach (IdPair parameter in Parameters)
            {
                if (parameter.FirstId == SourceParameterId)
                {
                    field = Controller.FindField(parameter.SecondId);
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

        private void CheckFieldsExist()
        {
            if (field == null)
            {
                throw new ReportDisabledException("Source Field");
            }
        }

        #endregion

        #region "Field Properties"

        public Field SourceField
        {
            get { return this.field; }
        }

        /// <summary>
        /// Empty when no source is set, otherwise one pair.
        /// </summary>
        internal override IReadOnlyList<IdPair> ParameterIdPairs
        {
            get
            {
                List<IdPair> parameters = new List<IdPair>(1);
                if (this.field != null)
                {
                    parameters.Add(new IdPair(SourceParameterId, this.field.Id));
                }
                return parameters;
            }
        }

        /// <summary>
        /// Always one property; an unset source shows as Guid.Empty.
        /// </summary>
        public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                return new List<FieldDefinitionProperty>(1) {
					new FieldDefinitionProperty(properties_Field_Name, SourceParameterId, this.field == null ? Guid.Empty : this.field.Id)
				};
            }
        }

        public override string Description
        {
            get { return "copies the value from another field"; }
        }

        public override string Guide
        {
            get { return "the value copied from another field may also contain calculated values"; }
        }

        public override TextAlignment FieldTextAlignment
        {
            get
            {
                if (this.field == null)
                {
                    return TextAlignment.Left;
                }
                return this.field.FieldTextAlignment;
            }
        }

        public override bool FieldFillsRemainingSpace
        {
            get
            {
                if (this.field == null)
                {
                    return false;
                }
                return this.field.FieldFillsRemainingSpace;
            }
        }

        public override bool FieldIsHyperlink
        {
            get
            {
                if (this.field == null)
                {
                    return false;
                }
                return this.field.FieldIsHyperlink;
            }
        }

        /// <summary>
        /// Example: source value "Hello {name}" with a field Name holding "Ann" gives "Hello Ann".
        /// Fields are visited in GetTableFields order, so a replacement that itself contains
        /// "{Other}" is expanded only if Other comes later in that order.
        /// </summary>
        internal override string CalculateStoredValue(IValueHistory TableRow, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);

            string value = TableRow.GetStoredValueLatest(field.Id, callDepth);

            foreach (Field a_TableField in field.ParentTable.GetTableFields(false))
            {
                string ValueToBeReplaced = "{" + a_TableField.Name + "}";

                // Only fields actually named in the text cost a stored-value lookup.
                if (value.IndexOf(ValueToBeReplaced, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    // callDepth is passed, so this lookup counts toward the recursion
                    // limit.
                    string replacement = TableRow.GetStoredValueLatest(a_TableField.Id, callDepth);
                    // Regex.Escape makes braces and other characters in field names match
                    // literally. The lambda inserts the replacement verbatim, so "$" in a value is
                    // not read as substitution syntax.
                    value = Regex.Replace(value, Regex.Escape(ValueToBeReplaced), match => replacement, RegexOptions.IgnoreCase);
                }
            }
            return value;
        }

        public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
        {
            if (parameterId == SourceParameterId)
            {
                return GetIdentifiersForField(table, currentParameterValue);
            }
            throw new ApplicationException("unknown ParameterId");
        }

        #endregion

        #region "Field Interaction"

        internal override int CompareValues(string a_ComparisonField1, string a_ComparisonField2, uint callDepth)
        {
            return _TextFieldDefinition.CompareValues(a_ComparisonField1, a_ComparisonField2, callDepth);
        }

        internal override bool TryConvertToStorage(object a_ExcelFileValue, out string a_CommittedValue, out string a_ResultMessage, uint callDepth)
        {
            return _TextFieldDefinition.TryConvertToStorage(a_ExcelFileValue, out a_CommittedValue, out a_ResultMessage, callDepth);
        }

        internal override string FormatValue(string CommittedValue, out bool IsValid, uint callDepth)
        {
            return _TextFieldDefinition.FormatValue(CommittedValue, out IsValid, callDepth);
        }

        internal override object ParseObject(string a_CommittedValue, uint callDepth)
        {
            return _TextFieldDefinition.ParseObject(a_CommittedValue, callDepth);
        }

        internal override IDataEntryControl CreateControl(IControlContainer a_ControlContainer, string a_TableRowFieldId, string a_CommittedValue, uint callDepth)
        {
            // Builds the text control here instead of through the text definition, so the
            // alignment, fill and hyperlink settings mirrored from the source field apply.
            return a_ControlContainer.CreateTextControl(a_TableRowFieldId, FormatChecked(a_CommittedValue), FieldTextAlignment, FieldFillsRemainingSpace, false, FieldIsHyperlink);
        }

        /// <summary>
        /// Search is always allowed, since the value is plain text.
        /// </summary>
        internal override bool SupportsSearch(uint unused_callDepth)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Persisted identifiers for this definition type and its source parameter.
        /// </summary>
        internal static readonly Guid TemplateTypeId = new Guid("1CEC75B5-C065-4FDA-AF79-9AD25218AD40");

        internal static readonly Guid SourceParameterId = new Guid("115D59EF-0709-4133-8D1C-F842293A1F64");

    }

}
