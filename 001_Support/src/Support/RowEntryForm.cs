using System;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;
using Support;

namespace Support
{
    /// <summary>
    /// A Form used to create a new row of a table or to edit an existing one.
    /// </summary>
    public class RowEntryForm : CymeNex.Design.Form.Form
    {
        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public RowEntryForm(Table table, Guid rowId)
            : base(table)
        {
            this.rowId = rowId;
            // Default rules read values through this provider, which resolves them from this Form
            // rather than a saved row.
            valueProvider = new FormValueProvider(this);
        }


        /// <summary>
        /// Gets the Id of the row being edited, or Guid.Empty when a new row is being created.
        /// </summary>
        public override Guid RowId
        {
            get
            {
                return rowId;
            }
        }
        private Guid rowId = Guid.Empty;

        /// <summary>
        /// Gets whether the active copy source copies into an accessory entry.
        /// </summary>
        public override bool IsCopyingToAccessory
        {
            get
            {
                if (ActiveCopySource == null)
                {
                    return false;
                }
                // Only an accessory copy source reports IsReadOnly true, so this is true exactly
                // while copying into an accessory entry.
                return ActiveCopySource.IsReadOnly;
            }
        }

        /// <summary>
        /// Gets the title of this Form, prefixed according to whether a row is created or edited.
        /// </summary>
        public override string Title
        {
            get
            {
                string system_MethodName = base.Title;
                // One prefix marks a new row and another marks editing an existing one.
                if (RowId == Guid.Empty)
                {
                    system_MethodName = StringTable.GetString(48741) + system_MethodName;
                }
                else
                {
                    system_MethodName = StringTable.GetString(48736) + system_MethodName;
                }
                return system_MethodName;
            }
        }

        /// <summary>
        /// Gets or sets the source whose values are copied into the fields of a new row.
        /// </summary>
        public FormFieldReader ActiveCopySource
        {
            get
            {
                return activeCopySource;
            }
            set
            {
                activeCopySource = value;
            }
        }
        private FormFieldReader activeCopySource;


        /// <summary>
        /// Gets or sets the Id of a field that is given PresetFieldValue in a new row.
        /// </summary>
        public Guid PresetFieldId
        {
            get
            {
                return presetFieldId;
            }
            set
            {
                presetFieldId = value;
            }
        }
        private Guid presetFieldId = Guid.Empty;

        /// <summary>
        /// Gets or sets the stored value given to the field PresetFieldId in a new row.
        /// </summary>
        public string PresetFieldValue
        {
            get
            {
                return presetFieldValue;
            }
            set
            {
                presetFieldValue = value;
            }
        }
        private string presetFieldValue = "";

        /// <summary>
        /// Gets or sets the Id of a second field that is given SecondPresetFieldValue in a new row.
        /// </summary>
        public Guid SecondPresetFieldId
        {
            get
            {
                return secondPresetFieldId;
            }
            set
            {
                secondPresetFieldId = value;
            }
        }
        private Guid secondPresetFieldId = Guid.Empty;

        /// <summary>
        /// Gets or sets the stored value given to the field SecondPresetFieldId in a new row.
        /// </summary>
        public string SecondPresetFieldValue
        {
            get
            {
                return secondPresetFieldValue;
            }
            set
            {
                secondPresetFieldValue = value;
            }
        }
        private string secondPresetFieldValue = "";

        /// <summary>
        /// Gets or sets the Id of a reference field that is set to ReferencedRowId in a new row.
        /// </summary>
        public Guid ReferenceFieldId
        {
            get
            {
                return referenceFieldId;
            }
            set
            {
                referenceFieldId = value;
            }
        }
        private Guid referenceFieldId = Guid.Empty;

        /// <summary>
        /// Gets or sets the Id of the row that the field ReferenceFieldId refers to in a new row.
        /// </summary>
        public Guid ReferencedRowId
        {
            get
            {
                return referencedRowId;
            }
            set
            {
                referencedRowId = value;
            }
        }
        private Guid referencedRowId;

        /// <summary>
        /// Generates the data-entry controls of this Form in the specified container.
        /// </summary>
        public void BuildControls(IGroupEntryContainer container)
        {
            GenerateUserInterfaceControls(container, null, null);
        }

        /// <summary>
        /// Returns the stored value to show initially for the specified field: the saved value of an existing row, or for a new row a copied, preset, referenced or default value.
        /// </summary>
        internal override string ResolveFieldValue(CymeNex.Design.Form.FormField field, uint callDepth)
        {
            // An existing row always shows its saved value; copies, presets and defaults apply
            // only to a new row.
            if (RowId == Guid.Empty)
            {
                // Order of precedence: copy source, first preset, second preset, reference,
                // default rule, then the field type's own default.
                if (ActiveCopySource != null && ActiveCopySource.IsApplicable(field))
                {
                    return ActiveCopySource.ReadValue(AssociatedTable, field);
                }
                if (field.FieldId == presetFieldId)
                {
                    return presetFieldValue;
                }
                if (field.FieldId == secondPresetFieldId)
                {
                    return secondPresetFieldValue;
                }
                // The reference is only preset when a row to refer to was given.
                if (field.FieldId == referenceFieldId && referencedRowId != Guid.Empty)
                {
                    return FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(referencedRowId);
                }
                DefaultValueSource fieldDefaultRule = FieldDefaultRules.Find(field.FieldId);
                if (fieldDefaultRule != null)
                {
                    return fieldDefaultRule.ResolveDefaultValue(valueProvider, callDepth);
                }
                return field.Field.StoredDefinition.TestValue(field.Field);
            }
            // Throws if the row has no value entry for this field.
            return AssociatedTable.GetTableRow(RowId).Values[field.FieldId].StoredValueLatest;
        }
        private FormValueProvider valueProvider;

        /// <summary>
        /// Gets a message about the last change made to the layout of this Form.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            private set
            {
                statusMessage = value;
            }
        }
        private string statusMessage;

        /// <summary>
        /// Adds a Group that holds all visible fields of the table that are not yet part of this Form.
        /// </summary>
        public void AddUnusedFieldsGroup()
        {
            // AddGroup throws when the Form already has 10 Groups, before any field is added.
            CymeNex.Design.Form.FormGroup formGroup = AddGroup(StringTable.GetString(48746));
            foreach (Field current in GetUnusedFields(false))
            {
                // Fields added this way get the default size of 3, no line break and no duplicate
                // copy.
                formGroup.AddField(current.Id, CymeNex.Design.Form.FormField.DefaultSize, false, false);
            }
            StatusMessage = StringTable.GetString(48659);
        }


        /// <summary>
        /// Validates the entered values, creates the row if needed, adds date-stamped value updates for all non-calculated fields, and passes the row to the specified editor as added or edited.
        /// </summary>
        public void SaveRow(IRowEditor editor)
        {
            // All fields are validated before any row is created, so a failing value leaves the
            // table unchanged.
            foreach (CymeNex.Design.Form.FormFieldContainer current in Groups)
            {
                foreach (CymeNex.Design.Form.FormField current2 in current.Fields)
                {
                    string text;
                    // Unavailable and calculated fields are not validated, because they are not
                    // entered.
                    if (!current2.Field.IsCalculated && current2.IsStorable && !current2.IsDataEntryValueValid(out text))
                    {
                        throw new ReportDisabledException(current2.Field.Name + StringTable.GetString(27806) + text);
                    }
                }
            }

            bool isNewRow = false;

            Row row;
            if (rowId == Guid.Empty)
            {
                row = AssociatedTable.AddRow();
                // Remembering the new Id turns later saves of this Form into edits of the same
                // row.
                rowId = row.Id;
                isNewRow = true;
            }
            else
            {
                row = AssociatedTable.GetTableRow(rowId);
            }

            // One timestamp is used for all fields so the updates of one save share the same time.
            DateTime utcNow = DateTime.UtcNow;
            foreach (CymeNex.Design.Form.FormFieldContainer current3 in Groups)
            {
                foreach (CymeNex.Design.Form.FormField current4 in current3.Fields)
                {
                    // Every non-calculated field gets an update, including unavailable ones.
                    if (!current4.Field.IsCalculated)
                    {
                        row.AddValueUpdate(current4.Field, utcNow, current4.ConvertDataEntryToStoredValue(false));
                    }
                }
            }

            if (isNewRow)
            {
                // A new row goes to Add and an existing one to Edit.
                editor.Add(row, true);
                return;
            }

            editor.Edit(row);
        }


        /// <summary>
        /// Gets the Id of the row being edited, or Guid.Empty when no row has been created yet.
        /// </summary>
        public override Guid Id
        {
            get { return rowId; }
        }

        /// <summary>
        /// Gets the earliest date and time (expressed in Coordinated Universal Time) that the specified field was updated, or null if no row exists yet.
        /// </summary>
        public override DateTime? GetEarliestValueUpdate(Guid fieldId)
        {
            // No row exists before the first save, so there is no update history.
            if (rowId == Guid.Empty)
            {
                return null;
            }
            return AssociatedTable.GetTableRow(rowId).GetEarliestValueUpdate(fieldId);
        }

        /// <summary>
        /// Gets the latest date and time (expressed in Coordinated Universal Time) that the specified field was updated, or null if no row exists yet.
        /// </summary>
        public override DateTime? GetLatestValueUpdate(Guid fieldId)
        {
            if (rowId == Guid.Empty)
            {
                return null;
            }
            return AssociatedTable.GetTableRow(rowId).GetLatestValueUpdate(fieldId);
        }
    }
}
