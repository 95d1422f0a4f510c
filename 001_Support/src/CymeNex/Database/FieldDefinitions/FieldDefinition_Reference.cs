namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A reference to a row in a specified table.
    /// To identify a row in order to display a value from it, a field may be specified as the 'display' field.
    /// Or instead the 'sort' field is used, and the alphabetical-numerical order of values of this field is used
    /// for sorting the rows in the list to choose from.
    /// </summary>
    public class FieldDefinition_Reference : Support.ParsedFieldDefinition<System.Guid>
    {
        internal static readonly System.Guid ReferenceTypeId = new System.Guid("{9e75b207-6f72-49fc-afe0-12a2bdd3f9f5}");
        
        /// <summary>
        /// Parameter ids are persisted in ParameterIdPairs and matched when the definition is read
        /// back, so they must not change.
        /// </summary>
        internal static readonly System.Guid ReferencedTableParameterId = new System.Guid("{aae1cf1b-150b-470a-9c29-72a3fef34698}");
        internal static readonly System.Guid DisplayFieldParameterId = new System.Guid("{3d398680-8344-446b-854a-08c90b1e5480}");
        internal static readonly System.Guid SortFieldParameterId = new System.Guid("{ae75f11f-6b0d-428e-8b6a-92ff32c12636}");

        private Table referencedTable;
        private Field referencedDisplayField;
        private Field referencedSortField;
        /// <summary>
        /// Lazily built index of referencing rows; NotifyValueAdded clears it so the next
        /// GetChildIds rebuilds it.
        /// </summary>
        private Support.ReferenceIndex childControlDictionary;

        /// <summary>
        /// Type id value for <see cref="FieldDefinition_Reference"/>.
        /// </summary>
        public override System.Guid FieldDefinitionTypeId { get { return ReferenceTypeId; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="referencedTable">The reference table to set.</param>
        /// <param name="referencedDisplayField">The reference displayField to set.</param>
        /// <param name="referencedSortField">The reference sort field to set.</param>
        /// <param name="options">The options to use for this <see cref="FieldDefinition"/>.</param>
        public FieldDefinition_Reference(Database.Table referencedTable, Database.Field referencedDisplayField, Database.Field referencedSortField, FieldDefinitionOptions options) : base(options)
        {
            this.referencedTable = referencedTable;
            this.referencedDisplayField = referencedDisplayField;
            this.referencedSortField = referencedSortField;
            CheckReferencedTableAndDisplayFieldUsable();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="referencedTable">The reference table to set.</param>
        /// <param name="referencedDisplayField">The reference displayField to set.</param>
        /// <param name="referencedSortField">The reference sort field to set.</param>
        public FieldDefinition_Reference(Database.Table referencedTable, Database.Field referencedDisplayField, Database.Field referencedSortField) : this(referencedTable, referencedDisplayField, referencedSortField, FieldDefinitionOptions.None) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="database">The database containing the referenced table.</param>
        /// <param name="constructionParameters">The construction parameters to construct from.</param>
        /// <param name="noReferencedTableCheck">Whether to defer checking the referenced table is set properly.</param>
        internal FieldDefinition_Reference(Support.DatabaseContext database, System.Collections.Generic.IEnumerable<Support.IdPair> constructionParameters, bool noReferencedTableCheck = false) : base(FieldDefinitionOptions.None)
        {
            // The table parameter has to come before the display and sort parameters, because
            // those are looked up in referencedTable and it would still be null.
            foreach (Support.IdPair fieldDefinitionConstructionParameter in constructionParameters)
            {
                if (fieldDefinitionConstructionParameter.FirstId == ReferencedTableParameterId)
                {
                    this.referencedTable = database.GetTable(fieldDefinitionConstructionParameter.SecondId);
                }
                else if (fieldDefinitionConstructionParameter.FirstId == DisplayFieldParameterId)
                {
                    this.referencedDisplayField = referencedTable.GetTableField(fieldDefinitionConstructionParameter.SecondId);
                }
                else if (fieldDefinitionConstructionParameter.FirstId == SortFieldParameterId)
                {
                    this.referencedSortField = referencedTable.GetTableField(fieldDefinitionConstructionParameter.SecondId);
                }
                else if (!this.ApplyFieldDefinitionOptionInParameter(fieldDefinitionConstructionParameter.FirstId, fieldDefinitionConstructionParameter.SecondId))
                {
                    throw new System.ApplicationException(UnrecognisedConstructionParameterMessage);
                }
            }
            
            // The check can be deferred, for example while tables are still being loaded and a
            // referenced table may not be resolvable yet.
            if (!noReferencedTableCheck)
            {
                this.CheckReferencedTableAndDisplayFieldUsable();
            }
        }
        
        /// <summary>
        /// Throws when no table is set; GetTableField is called only for its own check that the
        /// display and sort fields belong to the referenced table.
        /// </summary>
        private void CheckReferencedTableAndDisplayFieldUsable()
        {
            if (referencedTable == null)
            {
                throw new Support.ReportDisabledException(@"The referenced table cannot be null.");
            }
            
            if (referencedDisplayField != null)
            {
                ReferencedTable.GetTableField(referencedDisplayField.Id);
            }
            
            if (referencedSortField != null)
            {
                ReferencedTable.GetTableField(referencedSortField.Id);
            }
        }

        /// <summary>
        /// The referenced table to limit selectable values to the rows of.
        /// </summary>
        public CymeNex.Database.Table ReferencedTable
        {
            get
            {
                return referencedTable;
            }
        }

        /// <summary>
        /// The referenced display field.
        /// </summary>
        internal CymeNex.Database.Field DisplayField { get { return referencedDisplayField; } }

        /// <summary>
        /// The referenced sort field.
        /// </summary>
        internal CymeNex.Database.Field SortField { get { return referencedSortField; } }
        
        /// <summary>
        /// Returns the stored value of the specified <see cref="Row"/> id.
        /// This is a utility function for <see cref="FieldDefinition_Reference"/>.
        /// </summary>
        /// <param name="rowId">The <see cref="Row"/> to return the stored value for.
        /// To return a stored value indicating an empty reference, specify <see cref="System.Guid.Empty"/>.
        /// To return a stored value indicating no value has been assigned then don't refer to this
        /// function do this manually instead.</param>
        public static string ReferencedTableRowIdToStoredValue(System.Nullable<System.Guid> rowId)
        {
            if (rowId.HasValue)
            {
                return ReferencedTableRowIdToStoredValue(rowId.Value);
            }
            else
            {
                return "";
            }
        }
        
        /// <summary>
        /// Returns the stored value of the specified <see cref="Row"/> id.
        /// This is a utility function for <see cref="FieldDefinition_Reference"/>.
        /// </summary>
        /// <param name="rowId">The <see cref="Row"/> id to return the stored value for.
        /// To return a stored value indicating an empty reference, use
        /// <see cref="ReferencedTableRowIdToStoredValue(System.Guid?)"/> and pass a null value instead.
        /// To return a stored value indicating no value has been assigned then don't refer to this
        /// function and do this manually instead.</param>
        public static string ReferencedTableRowIdToStoredValue(System.Guid rowId)
        {
            // Stored form is the 32-digit "N" format with no braces or hyphens;
            // TryParseStoredValue accepts only this format.
            return rowId.ToString("N", FieldDefinition.StorageCulture);
        }
        
        /// <summary>
        /// Converts this field definition's stored value to the most applicable object type.
        /// This is a utility function for <see cref="FieldDefinition_Reference"/>.
        /// </summary>
        /// <param name="value">The stored value to convert to an object. If the field is mandatory then it must have a valid
        /// stored value reference to a <see cref="Row"/>, otherwise it may be an empty string.</param>
        /// <returns>The object which this stored value refers to, unless it does not refer to an object or the referred
        /// object cannot be found.</returns>
        public CymeNex.Database.Row StoredValueToReferencedTableRow(string value)
        {
            bool isValid;
            // A blank stored value gives a valid null id, and that case throws below, so this
            // method needs a non-blank value.
            System.Nullable<System.Guid> tableRowId = StoredValueToReferencedTableRowId(value, out isValid);
            if (!isValid)
            {
                throw new System.ApplicationException(@"Invalid identifier for reference field: " + value);
            }
            else if (!tableRowId.HasValue)
            {
                throw new System.ApplicationException(@"Null identifier for reference field set mandatory not in referenced table.");
            }
            else
            {
                return referencedTable.GetTableRow(tableRowId.Value);
            }
        }
        
        /// <summary>
        /// Converts this field definition's stored value to the id most applicable <see cref="Row"/>.
        /// This is a utility function for <see cref="FieldDefinition_Reference"/>.
        /// </summary>
        /// <param name="value">The stored value to convert to a reference id. If the field is mandatory then it must have a valid
        /// stored value reference to a <see cref="Row"/>, otherwise it may be an empty string.</param>
        /// <returns>The id of the <see cref="Row"/> which this stored value refers to, unless it does not refer to
        /// a <see cref="Row"/> or the stored value is not valid.</returns>
        public System.Nullable<System.Guid> StoredValueToReferencedTableRowId(string value, out bool isValid)
        {
            if (value.Trim() == "")
            {
                isValid = true;
                return null;
            }
            else
            {
                System.Guid parsedValue;
                if (!TryParseStoredValue(value, out parsedValue))
                {
                    isValid = false;
                    return null;
                }
                else
                {
                    isValid = true;
                    return parsedValue;
                }
            }
        }

        /// <summary>
        /// The alignment to use for the text of the value of this field.
        /// </summary>
        public override TextAlignment FieldTextAlignment { get { return TextAlignment.Left; } }

        /// <summary>
        /// A description of this field type.
        /// </summary>
        public override string Description
        {
            get { return "a row from a specified table"; }
        }

        /// <summary>
        /// A description of this field type as it would be used during import, or an empty string
        /// if the field type is not supported for import or does not need a description.
        /// </summary>
        public override string DescriptionForImport
        {
            get
            {
                if (this.IsMandatory)
                {
                    return " " + MustNotBeBlankForImport;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// A guide on how to use values for this field type.
        /// </summary>
        public override string Guide
        {
            get { return "Links a row from this database table with a row in another table, such as \"Assigned to\", \"Author\", \"Supplier\"."; }
        }
        
        /// <summary>
        /// The table comes first so that reading the parameters back in order can resolve the
        /// display and sort fields.
        /// </summary>
        internal override System.Collections.Generic.IReadOnlyList<Support.IdPair> ParameterIdPairs
        {
            get
            {
                System.Collections.Generic.List<Support.IdPair> constructionParameters
                    = new System.Collections.Generic.List<Support.IdPair>(3);
                
                if (referencedTable != null)
                {
                    constructionParameters.Add(new Support.IdPair(ReferencedTableParameterId, referencedTable.Id));
                }
                
                if (referencedDisplayField != null)
                {
                    constructionParameters.Add(new Support.IdPair(DisplayFieldParameterId, referencedDisplayField.Id));
                }
                
                if (referencedSortField != null)
                {
                    constructionParameters.Add(new Support.IdPair(SortFieldParameterId, referencedSortField.Id));
                }
                
                this.AddOptionParameters(constructionParameters);
                return constructionParameters;
            }
        }
        
        /// <summary>
        /// The <see cref="FieldDefinitionProperty"/> list indicates any field parameters assigned to this
        /// <see cref="FieldDefinition"/>.
        /// </summary>
        public override System.Collections.Generic.IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
        {
            get
            {
                System.Collections.Generic.List<FieldDefinitionProperty> fieldDefinitionProperties
                    = new System.Collections.Generic.List<FieldDefinitionProperty>(3);
                
                // All three properties are always listed, with Guid.Empty standing for "not set",
                // unlike ParameterIdPairs, which leaves out unset entries.
                fieldDefinitionProperties.Add(new FieldDefinitionProperty(@"referenced table", ReferencedTableParameterId, referencedTable == null ? System.Guid.Empty : referencedTable.Id));
                fieldDefinitionProperties.Add(new FieldDefinitionProperty(@"referenced display field", DisplayFieldParameterId, referencedDisplayField == null ? System.Guid.Empty : referencedDisplayField.Id));
                fieldDefinitionProperties.Add(new FieldDefinitionProperty(@"referenced sort field", SortFieldParameterId, referencedSortField == null ? System.Guid.Empty : referencedSortField.Id));
                this.CollectOptionProperties(fieldDefinitionProperties, FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique);
                
                return fieldDefinitionProperties;
            }
        }
        
        /// <summary>
        /// Retrieves all currently valid parameter values for the parameter of the
        /// specified id with the specified other properties of this field definition.
        /// </summary>
        /// <param name="table">The table containing this field to look within for appropriate parameter values.</param>
        /// <param name="properties">The collection of properties of this field definition
        /// using the id of the field to assign new parameter values for as a key.
        /// Note the parameter to retrieve parameter values for may already be assigned a valid parameter
        /// value within this collection and may indicate the current value for the field.</param>
        /// <param name="parameterId">The id of the parameter to retrieve valid parameter values for.
        /// This value may not be assigned in the supplied properties collection.</param>
        /// <param name="currentParameterValue">The value of the parameter of this field definition that is
        /// currently in the database.</param>
        public override System.Collections.Generic.IReadOnlyList<IdentifierListItem> GetParameterValueList(CymeNex.Database.Table table, System.Collections.Generic.IEnumerable<FieldDefinitionProperty> properties, System.Guid parameterId, System.Guid currentParameterValue)
        {
            Support.DatabaseContext database = table.ParentDatabase;
            
            if (parameterId == ReferencedTableParameterId)
            {
                return database.ListTablesIncluding(currentParameterValue);
            }
            
            // The display and sort choices depend on which table is currently selected in the
            // properties being edited, not the saved one, so they follow an unsaved table change.
            Database.Table parameterReferencedTable = null;
            foreach (FieldDefinitionProperty fieldDefinitionProperty in properties)
            {
                if (fieldDefinitionProperty.ParameterId == ReferencedTableParameterId)
                {
                    if (fieldDefinitionProperty.ParameterValueId != System.Guid.Empty)
                    {
                        parameterReferencedTable = database.GetTable(fieldDefinitionProperty.ParameterValueId);
                    }
                }
            }
            
            if ((parameterId == DisplayFieldParameterId) || (parameterId == SortFieldParameterId))
            {
                if (parameterReferencedTable != null)
                {
                    return parameterReferencedTable.GetIdentifierList(currentParameterValue, true);
                }
                else
                {
                    return new System.Collections.Generic.List<IdentifierListItem>();
                }
            }
            
            if (parameterId == FieldDefinitionStored.MandatoryId)
            {
                return ParameterValueList_YesNo;
            }
            
            if (parameterId == FieldDefinitionStored.UniqueId)
            {
                return ParameterValueList_YesNo;
            }
            
            throw new System.ApplicationException(FieldDefinition.InternalErrorMessage);
        }
        
        /// <summary>
        /// Shows the referenced row's display field when it can, and falls back to the raw id in
        /// "N" form when there is no display field or the row is missing.
        /// </summary>
        internal override string FormatValue(string value, out bool isValueValid, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            
            isValueValid = true;
            
            if (value.Trim() == "")
            {
                // Skip validation if nothing has been entered
                return "";
            }
            
            System.Guid referenceId;
            if (!TryParseStoredValue(value, out referenceId))
            {
                isValueValid = false;
                return value;
            }
            
            if (referencedDisplayField == null)
            {
                return referenceId.ToString("N");
            }
            
            if (!referencedTable.DoesTableRowExist(referenceId))
            {
                return referenceId.ToString("N");
            }
            
            string referencedFieldStoredValue = referencedTable.GetTableRow(referenceId).Values[referencedDisplayField.Id].GetStoredValueLatest(callDepth);
            return referencedDisplayField.FieldDefinition.FormatWithPrefix(referencedFieldStoredValue, callDepth);
        }

        /// <summary>
        /// A sort field takes priority over the display field for the object value, so sorting by
        /// that object agrees with CompareParsedValues.
        /// </summary>
        internal override object ParseObject(string storedValue, uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            
            System.Guid referenceId;
            if (!TryParseStoredValue(storedValue, out referenceId))
            {
                return null;
            }

            string referencedFieldStoredValue;
            if (this.referencedSortField == null)
            {
                if (this.referencedDisplayField == null)
                {
                    return referenceId;
                }

                if (!referencedTable.DoesTableRowExist(referenceId))
                {
                    return null;
                }

                referencedFieldStoredValue = referencedTable.GetTableRow(referenceId).Values[referencedDisplayField.Id].GetStoredValueLatest(callDepth);
                return this.referencedDisplayField.FieldDefinition.ParseObject(referencedFieldStoredValue, callDepth);
            }

            if (!referencedTable.DoesTableRowExist(referenceId))
            {
                return null;
            }

            // This branch reads StoredValueLatest without passing callDepth, unlike the display
            // branch above.
            referencedFieldStoredValue = referencedTable.GetTableRow(referenceId).Values[this.referencedSortField.Id].StoredValueLatest;
            return this.referencedSortField.FieldDefinition.ParseObject(referencedFieldStoredValue, callDepth);
        }

        internal override string TestValue(Field field)
        {
            return "";
        }
        
        /// <summary>
        /// Picks a random row of the referenced table, deleted rows included; an empty table gives
        /// blank.
        /// </summary>
        internal override string GenerateRandomValue(System.Random random, int lengthOverride)
        {
            if (random.Next(10) == 0)
            {
                return "";
            }
            else
            {
                System.Collections.Generic.List<System.Guid> rows = new System.Collections.Generic.List<System.Guid>();
                foreach (Database.Row tableRow in this.referencedTable.TableRows)
                {
                    rows.Add(tableRow.Id);
                }
                
                if (rows.Count == 0)
                {
                    return "";
                }
                else
                {
                    int index = random.Next(rows.Count);
                    return referencedTable.GetTableRow(rows[index]).Id.ToString("N");
                }
            }
        }
        
        /// <summary>
        /// Returns an out value that is the value of the specified stored value of this <see cref="FieldDefinition"/>.
        /// The return value indicates whether the input was a valid stored value or not.
        /// </summary>
        /// <param name="value">The stored value to convert to a value.</param>
        /// <param name="iOut">The out value on return set to the value of the stored value.</param>
        /// <returns>True if the input stored value was valid, false otherwise.</returns>
        protected override bool TryParseStoredValue(string value, out System.Guid iOut)
        {
            return System.Guid.TryParseExact(value, "N", out iOut);
        }
        
        /// <summary>
        /// Compares the two stored values and returns a value which indicates their relative sort order.
        /// </summary>
        /// <param name="guidX">The first stored value to compare.</param>
        /// <param name="guidY">The second stored value to compare.</param>
        /// <param name="callDepth">The current call depth, used to check if an infinite recursion condition has been reached.</param>
        /// <returns>A 32-bit signed integer that indicates the relative sort order.</returns>
        protected override int CompareParsedValues(System.Guid guidX, System.Guid guidY, uint callDepth)
        {
            // The depth check guards against reference fields that lead back to each other through
            // their sort or display fields.
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            
            Field sortField = this.referencedSortField;
            if (sortField == null)
            {
                sortField = this.referencedDisplayField;
            }
            
            if (sortField == null)
            {
                return guidX.CompareTo(guidY);
            }
            else
            {
                bool xRowExists = this.referencedTable.DoesTableRowExist(guidX);
                bool yRowExists = this.referencedTable.DoesTableRowExist(guidY);
                // Existing rows sort after missing ones; two missing rows are ordered by id so the
                // order stays stable.
                if (xRowExists)
                {
                    if (yRowExists)
                    {
                        return sortField.FieldDefinition.CompareValues(this.referencedTable.GetTableRow(guidX).Values[sortField.Id].StoredValueLatest, this.referencedTable.GetTableRow(guidY).Values[sortField.Id].StoredValueLatest, callDepth);
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    if (yRowExists)
                    {
                        return -1;
                    }
                    else
                    {
                        return guidX.CompareTo(guidY);
                    }
                }
            }
        }

        internal override Support.IDataEntryControl CreateControl(CymeNex.DataEntry.IControlContainer dataEntryForm, string controlName, string initialEditValue, uint callDepth)
        {
            if (referencedDisplayField == null)
            {
                return dataEntryForm.CreateReferenceTextControl(controlName + CymeNex.DataEntry.DropDownGridControl.ColumnNameSuffix, FormatChecked(initialEditValue), this.IsMandatory);
            }
            else
            {
                // The value is trimmed so it matches the list's stored values, which carry no
                // spaces.
                initialEditValue = initialEditValue.Trim();
                return dataEntryForm.CreateReferenceListControl(controlName, initialEditValue, GetValueListItems(initialEditValue), this.IsMandatory);
            }
        }

        internal Support.IDataEntryControl CreateRadioButtonControl(CymeNex.DataEntry.IControlContainer dataEntryForm, string controlName, string initialEditValue, string groupName, string filterEditValue, bool filterEditValueSet)
        {
            if (referencedDisplayField == null)
            {
                return CreateControlSafely(dataEntryForm, controlName, initialEditValue);
            }
            else
            {
                initialEditValue = initialEditValue.Trim();
                return dataEntryForm.CreateReferenceListControlWithRadioButtons(controlName, initialEditValue, GetValueListItems(initialEditValue), this.IsMandatory, groupName, filterEditValue, filterEditValueSet);
            }
        }

        /// <summary>
        /// Returns the refence value list for a certain edit value.
        /// </summary>
        /// <param name="currentStoredValue">The current edit value in the database or the edited value from text entry.</param>
        /// <returns>A list of valid choices for this field's stored value.</returns>
        public System.Collections.Generic.IReadOnlyList<ValueListItem> GetValueListItems(string currentStoredValue)
        {
            System.Collections.Generic.List<ValueListItem> valueList = new System.Collections.Generic.List<ValueListItem>();
            
            Field sortField = referencedSortField;
            if (sortField == null)
            {
                sortField = referencedDisplayField;
            }
            
            foreach (Database.Row tableRow in referencedTable.TableRows)
            {
                if (!tableRow.IsDeleted)
                {
                    string storedValue = ReferencedTableRowIdToStoredValue(tableRow.Id);
                    
                    string displayValue;
                    if (referencedDisplayField != null)
                    {
                        displayValue = tableRow.Values[referencedDisplayField.Id].DisplayValueLatest;
                    }
                    else
                    {
                        displayValue = tableRow.Id.ToString();
                    }
                    
                    string sortValue;
                    if (sortField != null)
                    {
                        sortValue = tableRow.Values[sortField.Id].StoredValueLatest;
                    }
                    else
                    {
                        sortValue = tableRow.Id.ToString();
                    }
                    
                    valueList.Add(new ValueListItem(storedValue, displayValue, sortValue));
                }
            }
            
            if (sortField != null)
            {
                valueList.Sort(sortField);
            }
            else
            {
                valueList.Sort(new StoredValueComparer());
            }
            
            valueList.Insert(0, new ValueListItem("", "", ""));
            
            bool containsCurrentStoredValue = false;
            foreach (ValueListItem item in valueList)
            {
                // Stored ids are lower-case "N" strings, so the current value is lower-cased
                // before comparison.
                if (item.StoredValue == currentStoredValue.ToLower())
                {
                    containsCurrentStoredValue = true;
                }
            }
            
            if (!containsCurrentStoredValue)
            {
                // Keeps an unknown or deleted current value selectable so the control does not
                // lose it silently.
                valueList.Insert(1, new ValueListItem(currentStoredValue, FormatDefault(currentStoredValue), ""));
            }
            
            foreach (ValueListItem valueListItem in valueList)
            {
                // Entries whose display text appears more than once get their stored id appended
                // so they can be told apart; the blank entry is left alone.
                if (GetValueListItemsDuplicateValueCount(valueList, valueListItem.DisplayValueOriginal) > 1)
                {
                    if (valueListItem.StoredValue != "")
                    {
                        valueListItem.DisplayValue = valueListItem.DisplayValueOriginal + @" [" + valueListItem.StoredValue + @"]";
                    }
                }
            }
            
            return valueList;
        }
        
        /// <summary>
        /// Counts entries with the same display text, ignoring surrounding spaces; this is
        /// quadratic in the list length.
        /// </summary>
        private uint GetValueListItemsDuplicateValueCount(System.Collections.Generic.List<ValueListItem> valueList, string displayValue)
        {
            uint displayValueCount = 0;
            foreach (ValueListItem valueListItem in valueList)
            {
                if (displayValue.Trim() == valueListItem.DisplayValueOriginal.Trim())
                {
                    displayValueCount++;
                }
            }
            
            return displayValueCount;
        }

        /// <summary>
        /// A new value can change which rows reference which parent, so the cached index is
        /// discarded.
        /// </summary>
        internal override void NotifyValueAdded()
        {
            childControlDictionary = null;
        }
        
        /// <summary>
        /// Returns a list of stored values for the specified table's child. If there are no rows of the child table for the parent
        /// the list returned is empty.
        /// </summary>
        /// <param name="childTableReferenceField">The <see cref="Database.Field"/> containing this <see cref="FieldDefinition"/> that is the child reference table's
        /// field containing the parent reference.</param>
        /// <param name="parentId">The id of the parent to retrieve the child values for.</param>
        /// <returns>The child stored values list.</returns>
        public System.Collections.Generic.IReadOnlyList<System.Guid> GetChildIds(Database.Field childTableReferenceField, System.Guid parentId)
        {
            // The cached index is built for one field, so only the field that owns this definition
            // may use it.
            if (!ReferenceEquals(childTableReferenceField.FieldDefinition, this))
            {
                throw new System.ApplicationException(@"Invalid field used for reference, not the same field definition as provided to method.");
            }
            
            if (childControlDictionary == null)
            {
                childControlDictionary = new Support.ReferenceIndex(childTableReferenceField);
            }
            
            return childControlDictionary.GetReferencingRowIds(parentId);
        }
        
        internal override bool TryConvertToStorage(object value, out string validEditValueOut, out string editValueErrorMessageOut, uint callDepth)
        {
            if ((value == null) || (value.GetType() != typeof(string)))
            {
                validEditValueOut = "";
                editValueErrorMessageOut = InternalErrorMessage;
                return false;
            }
            
            if (this.IsMandatory && ((string)value).Trim() == "")
            {
                validEditValueOut = "";
                editValueErrorMessageOut = CannotBeBlankMessage;
                return false;
            }
            
            if (((string)value).Trim() == "")
            {
                validEditValueOut = "";
                editValueErrorMessageOut = "";
                return true;
            }
            
            System.Guid guidOut;
            // Accepts any Guid format here, while the stored value is always written back in "N"
            // form.
            if (!System.Guid.TryParse((string)value, out guidOut))
            {
                validEditValueOut = "";
                editValueErrorMessageOut = "Internal error";
                return false;
            }
            
            if (!referencedTable.DoesTableRowExist(guidOut))
            {
                validEditValueOut = "";
                editValueErrorMessageOut = "Row not found in reference table " + referencedTable.Name;
                return false;
            }
            
            validEditValueOut = ReferencedTableRowIdToStoredValue(guidOut);
            editValueErrorMessageOut = "";
            return true;
        }
        
        internal override bool SupportsSearch(uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return referencedDisplayField == null || referencedDisplayField.FieldDefinition.SupportsSearch(callDepth);
        }

        internal override bool SupportsDefaults(uint callDepth)
        {
            FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
            return (referencedDisplayField != null) && referencedDisplayField.FieldDefinition.SupportsDefaults(callDepth);
        }
        
        /// <summary>
        /// Import by text works only when the display field is mandatory, unique text, so that each
        /// text value picks out at most one row.
        /// </summary>
        internal override bool IsStoredAsText
        {
            get
            {
                if (ReferencedTable == null)
                {
                    return false;
                }
                
                if (DisplayField == null)
                {
                    return false;
                }
                
                FieldDefinition_Text referencedFieldFieldDefinitionText = DisplayField.FieldDefinition as FieldDefinition_Text;
                if (referencedFieldFieldDefinitionText == null)
                {
                    return false;
                }
                
                if (!referencedFieldFieldDefinitionText.IsMandatory)
                {
                    return false;
                }
                
                if (!referencedFieldFieldDefinitionText.IsUnique)
                {
                    return false;
                }
                
                return true;
            }
        }
        
        /// <summary>
        /// The last parameter, isDryRun, is true when only validating: no rows are looked up or
        /// created, and the stored value is blank.
        /// </summary>
        internal override bool TryParseValue(string text, out string validDisplayValueOut, out string displayValueErrorMessageOut, bool isDryRun)
        {
            if (!IsStoredAsText)
            {
                throw new System.ApplicationException(@"This reference field cannot be imported while the reference is not exportably editable.");
            }
            
            // Line breaks become spaces so multi-line import cells match single-line display
            // values.
            text = text.Replace('\r', ' ').Replace('\n', ' ').Trim();
            displayValueErrorMessageOut = "";
            if (text == "")
            {
                if (this.IsMandatory)
                {
                    // A mandatory blank is replaced with placeholder text so a row still results,
                    // and the error message is reported alongside it.
                    text = @"Blank value not imported";
                    displayValueErrorMessageOut = MustNotBeBlankForImport;
                }
                else
                {
                    validDisplayValueOut = "";
                    return true;
                }
            }
            
            string referenceValidDisplayValueOut;
            string referenceDisplayValueErrorMessageOut;
            DisplayField.StoredDefinition.TryParseValue(text, out referenceValidDisplayValueOut, out referenceDisplayValueErrorMessageOut, true);
            
            // An earlier blank-value message takes priority over the display field's parse
            // message.
            if (displayValueErrorMessageOut == "")
            {
                displayValueErrorMessageOut = referenceDisplayValueErrorMessageOut;
            }
            
            if (isDryRun)
            {
                validDisplayValueOut = "";
                return true;
            }
            
            Row tableRow = FindRowByDisplayValue(referenceValidDisplayValueOut);
            
            // An unknown value creates a new referenced row holding that text, and a matching
            // deleted row is undeleted, so import never fails to resolve.
            if (tableRow == null)
            {
                tableRow = referencedTable.GetOrAddRow(System.Guid.NewGuid());
                tableRow.ApplyValueUpdate(referencedDisplayField, System.Guid.NewGuid(), System.DateTime.UtcNow, referenceValidDisplayValueOut);
            }
            else if (tableRow.IsDeleted)
            {
                tableRow.ApplyDeletedFlagUpdate(System.Guid.NewGuid(), System.DateTime.UtcNow, false);
            }
            
            validDisplayValueOut = ReferencedTableRowIdToStoredValue(tableRow.Id);
            return true;
        }
        
        /// <summary>
        /// Matching ignores case and surrounding spaces, and the first row found wins, deleted rows
        /// included.
        /// </summary>
        internal CymeNex.Database.Row FindRowByDisplayValue(string referenceeEditValue)
        {
            referenceeEditValue = referenceeEditValue.ToUpper().Trim();
            foreach (Database.Row tableRow in ReferencedTable.TableRows)
            {
                string iEditValue = tableRow.Values[referencedDisplayField.Id].EditValueLatest.ToUpper().Trim();
                if (referenceeEditValue == iEditValue)
                {
                    return tableRow;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Used when neither a sort nor a display field is set; it orders by the stored id text.
        /// </summary>
        private class StoredValueComparer : System.Collections.Generic.IComparer<ValueListItem>
        {
            public int Compare(ValueListItem x, ValueListItem y)
            {
                return x.StoredValue.CompareTo(y.StoredValue);
            }
        }
    }
}
