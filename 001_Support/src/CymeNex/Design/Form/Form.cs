using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DataEntry;

namespace CymeNex.Design.Form
{
    /// <summary>
    /// Describes the data-entry layout of a Table: the Fields placed directly on it, its Groups, and the rules for field availability and default values.
    /// </summary>
    public class Form : FormFieldContainer, Support.IValueHistory
    {
        /// <summary>
        /// Initializes a new instance of the Form class for the specified table.
        /// </summary>
        /// <param name="associatedTable">The Table described by this Form instance.</param>
        public Form(Table associatedTable)
        {
            // The placeholder date is earlier than any real save time, so a Form never loaded or
            // saved compares as older.
            lastDateTimeSaved = new DateTime(1, 1, 1, 1, 1, 1, DateTimeKind.Utc);
            this.associatedTable = associatedTable;
            groups = new List<FormFieldContainer>();
            // The Form itself is always entry 0 of groups; real Groups start at index 1, which the
            // move, count and validation rules rely on.
            groups.Add(this);
            fieldAvailabilityRules = new Support.KeyedRegistry<Support.FieldAvailabilityRule>();
            fieldDefaultRules = new Support.KeyedRegistry<Support.DefaultValueSource>();
            // Read once at construction; later changes to the view settings do not update this
            // flag.
            copiedIntoAccessoryVisible = AssociatedTable.AssociatedStorage.Storage.GetSyncContext().IsEnabled;
        }


        /// <summary>
        /// Gets whether the option to copy field values into an accessory entry is shown.
        /// </summary>
        public bool CopiedIntoAccessoryVisible
        {
            get
            {
                return copiedIntoAccessoryVisible;
            }
        }
        private bool copiedIntoAccessoryVisible;


        /// <summary>
        /// Raises the FormDesignChanged event.
        /// </summary>
        internal override void OnDesignChanged()
        {
            // The handler is called with null event arguments.
            if (formDesignChanged != null)
            {
                formDesignChanged(this, null);
            }
        }


        /// <summary>
        /// Occurs when the design of this Form changes.
        /// </summary>
        public event FormDesignChangedEventHandler FormDesignChanged
        {
            add
            {
                // Lock-free add: retries the compare-exchange until no other thread has replaced
                // the handler list in between, so no subscription is lost.
                FormDesignChangedEventHandler formDesignChangedEventHandler = formDesignChanged;
                FormDesignChangedEventHandler formDesignChangedEventHandler2;
                do
                {
                    formDesignChangedEventHandler2 = formDesignChangedEventHandler;
                    FormDesignChangedEventHandler value2 = (FormDesignChangedEventHandler)Delegate.Combine(formDesignChangedEventHandler2, value);
                    formDesignChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref formDesignChanged, value2, formDesignChangedEventHandler2);
                } while (formDesignChangedEventHandler != formDesignChangedEventHandler2);
            }
            remove
            {
                // Same retry loop as add, so a concurrent add or remove is not overwritten.
                FormDesignChangedEventHandler formDesignChangedEventHandler = formDesignChanged;
                FormDesignChangedEventHandler formDesignChangedEventHandler2;
                do
                {
                    formDesignChangedEventHandler2 = formDesignChangedEventHandler;
                    FormDesignChangedEventHandler value2 = (FormDesignChangedEventHandler)Delegate.Remove(formDesignChangedEventHandler2, value);
                    formDesignChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref formDesignChanged, value2, formDesignChangedEventHandler2);
                } while (formDesignChangedEventHandler != formDesignChangedEventHandler2);
            }
        }

        /// <summary>
        /// Gets the log written while the field controls of this Form are refreshed.
        /// </summary>
        internal Support.MessageLog ValidationLog
        {
            get
            {
                return validationLog;
            }
            private set
            {
                validationLog = value;
            }
        }
        private Support.MessageLog validationLog = new Support.MessageLog();



        /// <summary>
        /// Ten Groups plus the Form itself gives the eleven containers checked in AddGroup.
        /// </summary>
        private const int MaxGroupCount = 10;
        private const int MaxContainerCount = 11;
        private const int MaxGroupNameLength = 32;

        private DateTime lastDateTimeSaved;
        private FormDesignChangedEventHandler formDesignChanged;

        private Table associatedTable;

        private List<FormFieldContainer> groups;
        private Support.KeyedRegistry<Support.FieldAvailabilityRule> fieldAvailabilityRules;
        private Support.KeyedRegistry<Support.DefaultValueSource> fieldDefaultRules;
        private Support.ILogButtonHost logButtonHost;





        /// <summary>
        /// Describes the date and time (expressed in Coordinated Universal Time) that this Form was loaded from the Design Database or last saved to it.
        /// </summary>
        public DateTime LastDateTimeSaved
        {
            get
            {
                return lastDateTimeSaved;
            }
            internal set
            {
                lastDateTimeSaved = value;
            }
        }



        /// <summary>
        /// Gets the Table that this Form is based on.
        /// </summary>
        public Table AssociatedTable
        {
            get
            {
                return associatedTable;
            }
        }



        /// <summary>
        /// Gets whether this Form is copying field values to an Accessory Database.
        /// </summary>
        public virtual bool IsCopyingToAccessory
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Gets the Id of the row being modified by using this Form object, or Guid.Empty when no row is being modified.
        /// </summary>
        public virtual Guid RowId
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Gets the row being modified by using this Form object, or null when RowId is Guid.Empty.
        /// </summary>
        public Row Row
        {
            get
            {
                if (RowId == Guid.Empty)
                {
                    return null;
                }
                // Looked up again on every read, so the row found always reflects the current
                // RowId.
                return AssociatedTable.GetTableRow(RowId);
            }
        }



        /// <summary>
        /// Returns the stored value to show initially in the control of the specified field.
        /// </summary>
        internal virtual string ResolveFieldValue(FormField field, uint callDepth)
        {
            // A plain Form has no row or defaults, so every field starts empty; RowEntryForm
            // supplies real values.
            return "";
        }

        /// <summary>
        /// Gets the base title of this Form.
        /// </summary>
        public virtual string Title
        {
            get { return AssociatedTable.Name + Support.StringTable.GetString(16573); }
        }



        /// <summary>
        /// Checks that the Name of each Group of this Form is not blank and does not exceed 32 characters, and throws an exception if it does.
        /// </summary>
        public void Validate()
        {
            // Counts only real Groups, so the number shown to the user is 1 for the first Group,
            // skipping the Form itself at index 0.
            int num = 0;
            foreach (FormFieldContainer formFieldContainer in groups)
            {
                FormGroup formGroup = formFieldContainer as FormGroup;
                if (formGroup != null)
                {
                    num++;
                    // A name of only spaces counts as blank.
                    if (formGroup.Name.Trim() == "")
                    {
                        throw new Support.ReportDisabledException(Support.StringTable.GetString(16549) + num.ToString() + Support.StringTable.GetString(7013));
                    }
                    // The limit is 32 characters, the value of MaxGroupNameLength.
                    if (formGroup.Name.Length > 32)
                    {
                        throw new Support.ReportDisabledException(Support.StringTable.GetString(16728) + num.ToString() + Support.StringTable.GetString(16759) + 32.ToString() + Support.StringTable.GetString(31360));
                    }
                }
            }
        }


        /// <summary>
        /// Adds a Group with the specified Name to this Form.
        /// </summary>
        public FormGroup AddGroup(string name)
        {
            // groups includes the Form itself, so 11 entries means 10 Groups; the message reports
            // that limit of 10.
            if (groups.Count >= 11)
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(16737) + 10.ToString() + Support.StringTable.GetString(16644));
            }
            FormGroup result = new FormGroup(this, name);
            groups.Add(result);

            OnDesignChanged();
            return result;
        }

        /// <summary>
        /// If the specified FormFieldContainer is a Group, then the Group is removed from this Form. For the Form itself this method has no effect.
        /// </summary>
        public void RemoveGroup(FormFieldContainer container)
        {
            if (container is FormGroup)
            {
                // The Form itself is never removed, so Groups always starts with it.
                groups.Remove(((FormGroup)container));

                OnDesignChanged();
            }
        }

        /// <summary>
        /// Returns whether the specified FormFieldContainer can be moved up in this Form. Always false for the Form itself and for the first Group.
        /// </summary>
        public bool CanMoveGroupUp(FormFieldContainer container)
        {
            if (container is FormGroup)
            {
                FormGroup formGroup = (FormGroup)container;

                int? num = IndexOfGroup(formGroup);
                // Index 1 is the first Group, since index 0 is the Form itself; a Group there
                // cannot move above the Form.
                // A Group not found in this Form gives null and cannot be moved.
                if (num > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns whether the specified FormFieldContainer can be moved down in this Form. Always false for the Form itself and for the last Group.
        /// </summary>
        public bool CanMoveGroupDown(FormFieldContainer container)
        {
            if (container is FormGroup)
            {
                FormGroup formGroup = (FormGroup)container;

                int? num = IndexOfGroup(formGroup);
                // The last entry cannot move down; with groups [Form, A, B], only A (index 1) can.
                if (num < groups.Count - 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If possible, moves the specified FormGroup up in this Form. Has no effect for the Form itself or if the Group is already the first one.
        /// </summary>
        public void MoveGroupUp(FormFieldContainer container)
        {
            if (container is FormGroup)
            {
                FormGroup formGroup = (FormGroup)container;

                int? num = IndexOfGroup(formGroup);
                if (num.HasValue)
                {
                    // Indexes 0 and 1 stay put, so a Group is never swapped in front of the Form.
                    if (num.Value >= 2)
                    {
                        // Removing and reinserting one place earlier swaps the Group with its
                        // predecessor.
                        groups.RemoveAt(num.Value);
                        groups.Insert(num.Value - 1, formGroup);

                        OnDesignChanged();
                    }
                }
            }
        }

        /// <summary>
        /// If possible, moves the specified FormGroup down in this Form. Has no effect for the Form itself or if the Group is already the last one.
        /// </summary>
        public void MoveGroupDown(FormFieldContainer container)
        {
            if (container is FormGroup)
            {
                FormGroup formGroup = (FormGroup)container;

                int? num = IndexOfGroup(formGroup);
                if (num.HasValue)
                {
                    // The last Group stays put; any other moves one place down.
                    if (num.Value != groups.Count - 1)
                    {
                        groups.RemoveAt(num.Value);
                        groups.Insert(num.Value + 1, formGroup);

                        OnDesignChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Groups in this Form. The first entry is the Form itself.
        /// </summary>
        public IReadOnlyList<FormFieldContainer> Groups
        {
            get
            {
                // The list is returned as read-only so callers change it only through the methods
                // that keep the Form at index 0 and raise FormDesignChanged.
                return groups;
            }
        }

        /// <summary>
        /// Returns the Fields in the Table that this Form is based on, that are not part of any Groups in this Form. If the includeHidden argument is true than Fields with the IsHidden property are also included.
        /// </summary>
        public IReadOnlyList<Field> GetUnusedFields(bool includeHidden)
        {
            List<Field> list = new List<Field>();
            foreach (Field field in associatedTable.AllFields)
            {
                // A field already placed on the Form or any Group is left out, so each table field
                // appears only once.
                if (!ContainsField(field.Id))
                {
                    if (!field.IsDeleted)
                    {
                        if (!field.IsHidden || includeHidden)
                        {
                            list.Add(field);
                        }
                    }
                }
            }
            // Sorted by the default ordering of Field, not by table order.
            list.Sort();
            return list;
        }

        internal IReadOnlyList<Field> GetAllFields(bool includeHidden)
        {
            List<Field> list = new List<Field>();
            // Placed fields come first in layout order, then the sorted unused ones.
            foreach (FormFieldContainer formFieldContainer in groups)
            {
                foreach (FormField formField in formFieldContainer.Fields)
                {
                    Field field = formField.Field;
                    if (!field.IsDeleted)
                    {
                        if (!field.IsHidden || includeHidden)
                        {
                            list.Add(field);
                        }
                    }
                }
            }
            foreach (Field field2 in GetUnusedFields(includeHidden))
            {
                list.Add(field2);
            }
            return list;
        }

        /// <summary>
        /// Gets the field availability rules for this Form.
        /// </summary>
        public Support.KeyedRegistry<Support.FieldAvailabilityRule> FieldAvailabilityRules
        {
            get
            {
                return fieldAvailabilityRules;
            }
        }

        /// <summary>
        /// Gets the field default rules for this Form.
        /// </summary>
        public Support.KeyedRegistry<Support.DefaultValueSource> FieldDefaultRules
        {
            get
            {
                return fieldDefaultRules;
            }
        }

        /// <summary>
        /// Generates user-interface controls that are based on the definitions of this Form. The field controls can then be used for data-entry.
        /// </summary>
        public void GenerateUserInterfaceControls(Support.IGroupEntryContainer dataEntryForm, FormFieldContainer highlightedFieldContainer, List<FormField> highlightedFields)
        {
            // Kept so later refreshes, including those caused by value changes, can show or hide
            // the log button.
            logButtonHost = dataEntryForm.FormErrorDisplay;
            Support.ViewSettings viewSettings = AssociatedTable.AssociatedStorage.Storage.GetSyncContext();
            bool flag = false;
            foreach (FormFieldContainer formFieldContainer in Groups)
            {
                // The Form's own fields go straight into the data-entry form; each Group gets its
                // own group control.
                if (formFieldContainer is Form)
                {
                    foreach (FormField formField in Fields)
                    {
                        Support.IDataEntryControl control = CreateFieldControl(dataEntryForm, formField, viewSettings);
                        if (highlightedFields != null)
                        {
                            control.SetPreviewMode(highlightedFields.Contains(formField));
                        }
                        // The first control created, in layout order, receives the focus.
                        if (!flag)
                        {
                            control.SetFocus();
                            flag = true;
                        }
                    }
                }
                else
                {
                    FormGroup formGroup = (FormGroup)formFieldContainer;
                    // The Group is drawn highlighted only when it is the container passed as
                    // highlighted.
                    CymeNex.DataEntry.IControlContainer controlContainer = dataEntryForm.CreateGroupControl(formGroup.Name, highlightedFieldContainer == formGroup);
                    foreach (FormField formField2 in formGroup.Fields)
                    {
                        Support.IDataEntryControl control2 = CreateFieldControl(controlContainer, formField2, viewSettings);
                        if (highlightedFields != null)
                        {
                            control2.SetPreviewMode(highlightedFields.Contains(formField2));
                        }
                        if (!flag)
                        {
                            control2.SetFocus();
                            flag = true;
                        }
                    }
                }
            }

            // Controls must all exist and be bound before refreshing, because the refresh reads
            // values and availability through the bound controls.
            RefreshControls();
        }



        /// <summary>
        /// Gets the Form that holds this container, which is the Form itself.
        /// </summary>
        protected internal override Form ParentForm
        {
            get
            {
                return this;
            }
        }


        /// <summary>
        /// Creates the control for the specified field in the specified container and binds the field to it.
        /// </summary>
        private Support.IDataEntryControl CreateFieldControl(CymeNex.DataEntry.IControlContainer container, FormField field, Support.ViewSettings viewSettings)
        {
            // The line break is requested before the control is created, so the field begins the
            // new line.
            if (field.StartNewLine)
            {
                container.StartNewLine();
            }
            Support.IDataEntryControl result;
            if (field.Field.IsCalculated)
            {
                result = field.Field.CalculatedDefinition.CreateReadOnlyControl(container, field.Field.Name);
            }
            else if (viewSettings.IsEnabled && viewSettings.Id == field.FieldId && viewSettings.ShowChoicesAsRadioButtons && field.Field.FieldDefinition is FieldDefinition_Reference)
            {
                result = ((FieldDefinition_Reference)field.Field.FieldDefinition).CreateRadioButtonControl(container, field.Field.Name, field.CurrentValueText, viewSettings.Name, viewSettings.Caption, IsCopyingToAccessory);
            }
            else
            {
                result = field.Field.StoredDefinition.CreateControlSafely(container, field.Field.Name, field.CurrentValueText);
            }
            // Binding also applies the field's Size and is what IsStorable and ControlAvailability
            // rely on.
            field.Bind(result);

            return result;
        }

        /// <summary>
        /// Returns whether a field with the specified Id is part of this Form.
        /// </summary>
        internal bool ContainsField(Guid fieldId)
        {
            FormField formField = FindField(fieldId);
            return formField != null;
        }


        /// <summary>
        /// Reloads the calculated values and reapplies the availability rules of all field controls.
        /// </summary>
        internal void RefreshControls()
        {
            // The log and every availability state are reset before any rule is applied, so no
            // result of an earlier refresh is kept.
            ValidationLog.Clear();

            foreach (FormFieldContainer formFieldContainer in Groups)
            {
                foreach (FormField current in formFieldContainer.Fields)
                {
                    // All states are cleared in a first pass, before any field is loaded, so a
                    // rule applied in the second pass never sees a leftover state.
                    current.ControlAvailability.ClearState();
                }
            }

            foreach (FormFieldContainer formFieldContainer2 in Groups)
            {
                foreach (FormField current2 in formFieldContainer2.Fields)
                {
                    // Calculated values are loaded before the availability rule of the same field
                    // is applied.
                    current2.LoadStoredValue(this);

                    Support.FieldAvailabilityRule fieldAvailabilityRule = FieldAvailabilityRules.Find(current2.FieldId);
                    if (fieldAvailabilityRule != null)
                    {
                        ValidationLog.AppendLine(Support.StringTable.GetString(16702) + current2.FieldName + Support.StringTable.GetString(16677) + fieldAvailabilityRule.GetFieldCaption(current2.Field));
                        fieldAvailabilityRule.ApplyToControl(this, current2.ControlAvailability);
                    }
                    else
                    {
                        // A field without an availability rule is made available, with no
                        // unavailable style, and is therefore stored when saving.
                        current2.ControlAvailability.MarkAvailable();
                    }
                }
            }

            if (logButtonHost != null)
            {
                // The log button appears only when an error was logged; plain lines alone keep it
                // hidden.
                if (ValidationLog.HasErrors)
                {
                    logButtonHost.ShowLogButton(ValidationLog.LogText);
                    return;
                }

                logButtonHost.HideLogButton();
            }
        }


        /// <summary>
        /// Returns the FormField with the specified field Id, or null if this Form has none.
        /// </summary>
        internal FormField FindField(Guid fieldId)
        {
            foreach (FormFieldContainer formFieldContainer in Groups)
            {
                foreach (FormField current in formFieldContainer.Fields)
                {
                    if (current.FieldId == fieldId)
                    {
                        // Returns the first match in Groups order; CreateField keeps a field from
                        // being added twice.
                        return current;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the position of the specified container in Groups, or null if it is not there.
        /// </summary>
        private int? IndexOfGroup(FormFieldContainer container)
        {
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i] == container)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the Id of the row described by this Form.
        /// </summary>
        public virtual Guid Id
        {
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Returns the value to store for the specified field as currently entered in this Form, calculating it for calculated fields.
        /// </summary>
        public string GetStoredValueLatest(Guid fieldId, uint callDepth)
        {
            // Throws or fails for a field Id unknown to the table, before the Form is searched.
            Field tableField = ParentForm.AssociatedTable.GetTableField(fieldId);
            if (tableField.IsCalculated)
            {
                try
                {
                    return tableField.CalculatedDefinition.CalculateStoredValue(this, callDepth);
                }
                catch (OverflowException)
                {
                    return Support.StringTable.GetString(16524);
                }
            }

            FormField formField = FindField(fieldId);
            if (formField == null)
            {
                return "";
            }
            // Reading a field whose availability has not been applied yet is logged as an error;
            // the value is still returned.
            if (!formField.ControlAvailability.IsApplied)
            {
                ValidationLog.AppendError(Support.StringTable.GetString(15798) + formField.FieldName + Support.StringTable.GetString(16672));
            }
            // An unavailable field contributes an empty value to calculations.
            if (!formField.IsStorable)
            {
                return "";
            }

            string storedValue;
            string conversionError;
            if (formField.Field.StoredDefinition.TryConvertToStorageSafely(formField.CurrentValue, out storedValue, out conversionError))
            {
                return storedValue;
            }
            // A value that cannot be converted for storage reads as empty; the conversion error is
            // discarded.
            return "";
        }

        /// <summary>
        /// Returns the value to store for the specified field as currently entered in this Form.
        /// </summary>
        public string GetStoredValueLatest(Guid fieldId)
        {
            try
            {
                // Top-level reads start the call depth at zero.
                return GetStoredValueLatest(fieldId, 0u);
            }
            catch (Support.ReportUnavailableException)
            {
                // A report that cannot be produced is shown as a fixed message text in place of
                // the value.
                return Support.StringTable.GetString(48713);
            }
        }

        /// <summary>
        /// Gets the earliest date and time that the specified field was updated, or null if it is not available.
        /// </summary>
        public virtual DateTime? GetEarliestValueUpdate(Guid fieldId)
        {
            return null;
        }

        /// <summary>
        /// Gets the latest date and time that the specified field was updated, or null if it is not available.
        /// </summary>
        public virtual DateTime? GetLatestValueUpdate(Guid fieldId)
        {
            return null;
        }

        /// <summary>
        /// Represents the method that handles the FormDesignChanged event.
        /// </summary>
        public delegate void FormDesignChangedEventHandler(object sender, EventArgs e);
    }
}
