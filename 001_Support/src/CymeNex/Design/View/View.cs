using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ComponentModel;

namespace CymeNex.Design.View
{
    /// <summary>
    /// Represents a format for displaying IT data, providing options such as column ordering and filtering.
    /// </summary>
    public class View
    {
        #region Fields (18)

        /// <summary>
        /// The maximum allowed length of a view name.
        /// </summary>
        private const int ViewNameStringLength = 100;
        /// <summary>
        /// This constant is not referenced anywhere in the class.
        /// </summary>
        private const string CursorDelete = "#";
        /// <summary>
        /// Identification for this object.
        /// </summary>
        private Guid _id;
        /// <summary>
        /// Last time this object was changed and saved.
        /// </summary>
        private DateTime _lastDateTimeSaved;
        private bool _name_groupByFirstViewField;
        private bool _name_isDeleted;
        /// <summary>
        /// These two literals are also not referenced in the class. The shown code builds its error
        /// text from the string table instead.
        /// </summary>
        private const string InvalidViewGroupField = "*** Invalid View Group - Field is not a Reference ***";
        private const string InvalidViewPreFilterField = "*** Invalid Additional Filter - Field is not a Reference ***";
        /// <summary>
        /// The associated table.
        /// </summary>
        private CymeNex.Database.Table _name_parentTable;
        /// <summary>
        /// This list keeps column order, and that order controls display, report output and
        /// sorting. AddColumn prevents the same field from appearing twice.
        /// </summary>
        private List<ViewColumn> _properties_viewColumns;
        /// <summary>
        /// Caching variable for use in the GetViewRows() method.
        /// </summary>
        private Support.ViewRowList _temp_viewRows;
        /// <summary>
        /// Caching variable for use in the GetViewRows() method.
        /// </summary>
        private int _temp_viewRowsFullCount;
        private string _properties_viewName = "";
        private Guid _properties_viewGroupFieldId = Guid.Empty;
        private string _properties_viewGroupStoredValue = "";

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the View class with a random id.
        /// </summary>
        /// <param name="parentTable">The table in which the row is being stored.</param>
        public View(CymeNex.Database.Table parentTable) : this(Guid.NewGuid(), parentTable) { }
        
        /// <summary>
        /// Initializes a new instance of the View class to duplicate the properties (and format) of an existing view.
        /// </summary>
        /// <param name="viewToDuplicate">The view to duplicate (will not modify the original view's properties).</param>
        public View(View viewToDuplicate) : this(Guid.NewGuid(), viewToDuplicate.ParentTable)
        {
            // Every column is copied, so later filter edits on the duplicate do not touch the
            // original view's columns.
            foreach (ViewColumn oldColumn in viewToDuplicate._properties_viewColumns)
            {
                this._properties_viewColumns.Add(new ViewColumn(oldColumn));
            }

            this._properties_viewGroupFieldId = viewToDuplicate._properties_viewGroupFieldId;
            this._properties_viewGroupStoredValue = viewToDuplicate._properties_viewGroupStoredValue;

            this._name_groupByFirstViewField = viewToDuplicate._name_groupByFirstViewField;

            // Note that we do not duplicate the viewName or deleted flag; this is intentional
        }

        /// <summary>
        /// Initializes a new instance of the View class.
        /// </summary>
        /// <param name="id">The identification to use.</param>
        /// <param name="parentTable">The table in which the row is being stored.</param>
        internal View(Guid id, CymeNex.Database.Table parentTable)
        {
            this._id = id;
            // A fixed, very early UTC time marks the view as never saved until LastDateTimeSaved
            // is assigned.
            this._lastDateTimeSaved = new DateTime(1, 1, 1, 1, 1, 1, DateTimeKind.Utc);

            this._name_parentTable = parentTable;
            this._properties_viewColumns = new List<ViewColumn>();

            this._temp_viewRows = null;
        }

        #region Properties (15)

        /// <summary>
        /// Gets the identification for this object.
        /// </summary>
        public virtual Guid Id
        {
            get
            {
                return this._id;
            }
        }

        /// <summary>
        /// Gets or sets the last time this object was changed and saved.
        /// </summary>
        public DateTime LastDateTimeSaved
        {
            get
            {
                return this._lastDateTimeSaved;
            }

            internal set
            {
                this._lastDateTimeSaved = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the view.
        /// </summary>
        public string Name
        {
            get
            {
                return this._properties_viewName;
            }

            set
            {
                this._properties_viewName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether rows are grouped under a heading based on the value of the first field contained within the view, or listed sequentially in a table.
        /// </summary>
        public bool GroupByFirstViewField
        {
            get { return _name_groupByFirstViewField; }
            set { _name_groupByFirstViewField = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not this View has been deleted.
        /// </summary>
        public bool IsDeleted
        {
            get { return _name_isDeleted; }
            set { _name_isDeleted = value; }
        }

        /// <summary>
        /// Gets the parent table associated with the form.
        /// </summary>
        public CymeNex.Database.Table ParentTable
        {
            get { return _name_parentTable; }
        }

        /// <summary>
        /// Validates the contained viewName, and raiseds an exception if the format is incorrect.
        /// </summary>
        public void Validate()
        {
            // The checks run in a fixed order and the first one that fails throws, so the user
            // sees only one message at a time.
            if (!ParentTable.ParentDatabase.IsLinked)
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(18327));
            }

            if (this._properties_viewColumns.Count == 0)
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(17488));
            }

            if (this.Name.Trim() == "")
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(17532));
            }

            // The untrimmed length is what is checked, so leading and trailing spaces count toward
            // the 100-character limit.
            if (this.Name.Length > ViewNameStringLength)
            {
                throw new Support.ReportDisabledException(Support.StringTable.GetString(31466) + ViewNameStringLength.ToString() + Support.StringTable.GetString(31360));
            }

            // Make sure the grouping field is still a reference (is still in the table and has not changed type).
            if (this._properties_viewGroupFieldId != Guid.Empty)
            {
                // GetTableField is called without first checking that the field exists. If it
                // throws, that exception leaves this method instead of the
                // ReportDisabledException.
                if (!(this.ParentTable.GetTableField(this._properties_viewGroupFieldId).FieldDefinition is CymeNex.Database.FieldDefinitions.FieldDefinition_Reference))
                {
                    throw new Support.ReportDisabledException(Support.StringTable.GetString(17426));
                }
            }
        }

        /// <summary>
        /// Adds a ViewColumn to the list of those used in the View. If the column already exists, this method will do nothing.
        /// </summary>
        /// <param name="column">The ViewColumn to add.</param>
        public void AddColumn(ViewColumn column)
        {
            // Protect against attempting to add a column that doesn't exist (this may occur if the user has just loaded a different 
            //  table for example).
            if (!this.ParentTable.DoesTableFieldExist(column.Field.Id))
            {
                return;
            }

            // Make sure we don't add a column twice.
            if (this.FieldExistsAsViewColumn(column.Field.Id))
            {
                throw new System.ApplicationException(Support.StringTable.GetString(17464) + column.Field.Name + Support.StringTable.GetString(3107) + column.Field.Id.ToString() + Support.StringTable.GetString(3109));
            }

            // Make sure that we only add it if it isn't deleted.
            if (column.Field.IsDeleted)
            {
                return;
            }

            this._properties_viewColumns.Add(column);
        }

        /// <summary>
        /// Removes a ViewColumn from the list of those used in the View.
        /// </summary>
        /// <param name="column">The ViewColumn to remove.</param>
        public void RemoveColumn(ViewColumn column)
        {
            this._properties_viewColumns.Remove(column);
        }

        /// <summary>
        /// Determines whether the given column can be moved up.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <returns>True if the given column can be moved up, False otherwise.</returns>
        public bool CanMoveColumnUp(ViewColumn column)
        {
            int? currentIndex = GetColumnIndex(column);

            // A column that is not in the list gives a null index, and comparing null with 0 is
            // false, so the column is reported as not movable.
            return (currentIndex > 0);
        }

        /// <summary>
        /// Moves the given column one space up.
        /// </summary>
        /// <param name="column">The column to move.</param>
        public void MoveColumnUp(ViewColumn column)
        {
            // Determine current index
            int? currentIndex = GetColumnIndex(column);

            if (currentIndex.HasValue == false || currentIndex == 0)
            {
                return;
            }

            // After RemoveAt, the index one lower is still the slot just before the column's old
            // position, so Insert swaps the column with its neighbour.
            this._properties_viewColumns.RemoveAt(currentIndex.Value);
            this._properties_viewColumns.Insert(currentIndex.Value - 1, column);
        }

        /// <summary>
        /// Determines whether the given column can be moved down.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <returns>True if the given column can be moved down, False otherwise.</returns>
        public bool CanMoveColumnDown(ViewColumn column)
        {
            int? currentIndex = GetColumnIndex(column);

            // This is also false for a column that is not in the list, because comparisons with a
            // null int? are always false.
            return (currentIndex < this._properties_viewColumns.Count - 1);
        }

        /// <summary>
        /// Moves the given column one space down.
        /// </summary>
        /// <param name="column">The column to move.</param>
        public void MoveColumnDown(ViewColumn column)
        {
            // Determine current index
            int? currentIndex = GetColumnIndex(column);

            if (currentIndex.HasValue == false || currentIndex == (this._properties_viewColumns.Count - 1))
            {
                return;
            }

            this._properties_viewColumns.RemoveAt(currentIndex.Value);
            // With the column removed, index+1 is the slot just after its former neighbour, so the
            // two change places. The upper bound was already checked above.
            this._properties_viewColumns.Insert(currentIndex.Value + 1, column);
        }

        /// <summary>
        /// Adds a row to the contained view rows, if it isn't already there.
        /// </summary>
        /// <param name="row">The row to add.</param>
        /// <param name="viewParameters">The view parameters.</param>
        /// <returns>True if the row was added, False if it already exists.</returns>
        public bool AddRow(CymeNex.Database.Row row, Support.SortOptions viewParameters)
        {
            // This assumes GetViewRows has already run. When _temp_viewRows is null, this line
            // throws.
            if (this._temp_viewRows.Contains(row))
            {
                return false;
            }

            bool result = false;
            bool fullyFilter;

            if (!this.RowShouldBeFiltered(row, viewParameters, out fullyFilter))
            {
                this._temp_viewRows.Add(row);
                result = true;
            }

            // The full count goes up even when the row is hidden by a column filter, which keeps
            // it equal to the number of rows that pass the non-column checks.
            if (fullyFilter)
            {
                this._temp_viewRowsFullCount++;
            }

            return result;
        }

        /// <summary>
        /// Alters the affected row in the contained view rows to reflect the new contents of the data.
        /// </summary>
        /// <param name="row">The row to edit.</param>
        /// <param name="viewParameters">The view parameters.</param>
        public void EditRow(CymeNex.Database.Row row, Support.SortOptions viewParameters)
        {
            bool fullyFilter;

            // The row is added to or removed from the cached list to match its new values. Sort
            // order is not updated, so an edited row can end up out of place until GetViewRows
            // runs again.
            if (this.RowShouldBeFiltered(row, viewParameters, out fullyFilter))
            {
                if (this._temp_viewRows.Contains(row))
                {
                    this._temp_viewRows.Remove(row);
                }
            }
            else
            {
                if (!this._temp_viewRows.Contains(row))
                {
                    this._temp_viewRows.Add(row);
                }
            }

            // Note that we need to update all rows since the user might have edited something that would 
            //  induce one of the lower rows to be filtered.
            this.UpdateAllViewRowFullCounts(viewParameters);
        }

        /// <summary>
        /// Stores the entire row as deleted, for possible future retrieval.
        /// </summary>
        /// <param name="row">The row to remove.</param>
        /// <param name="viewParameters">The view parameters.</param>
        public void RemoveRow(CymeNex.Database.Row row, Support.SortOptions viewParameters)
        {
            // Deleting a row is handled as an edit, because the deleted-state check inside
            // RowShouldBeFiltered already decides whether the row is shown.
            this.EditRow(row, viewParameters);
        }

        /// <summary>
        /// Gets the contained view columns.
        /// </summary>
        public IReadOnlyList<ViewColumn> ViewColumns
        {
            get
            {
                return this._properties_viewColumns;
            }
        }

        /// <summary>
        /// Gets all contained view columns that should be shown on the report.
        /// </summary>
        public IReadOnlyList<ViewColumn> ViewColumnsReport
        {
            get
            {
                List<ViewColumn> reportedViewColumns = new List<ViewColumn>();

                foreach (ViewColumn viewColumn in this.ViewColumns)
                {
                    if (viewColumn.ShowOnReport)
                    {
                        reportedViewColumns.Add(viewColumn);
                    }
                }

                return reportedViewColumns;
            }
        }

        /// <summary>
        /// Gets a read-only list of all fields within the attached table that are not being used by this view. This list is sorted alphabetically.
        /// </summary>
        /// <param name="formOrder">True if the order the fields are to be returned in is the order the fields appear on the associated form, False if the order the fields are to be returned in is alphabetical.</param>
        /// <param name="includeHidden">True if hidden fields should be included in the returned list, False otherwise.</param>
        /// <returns>A read-only list of all fields within the attached table that are not being used by this view.</returns>
        public IReadOnlyList<CymeNex.Database.Field> GetUnusedFields(bool formOrder, bool includeHidden)
        {
            List<CymeNex.Database.Field> availableFields = new List<CymeNex.Database.Field>();

            bool needToSort = false;
            IEnumerable<CymeNex.Database.Field> fields;

            // Use form list if the order is supposed to follow the associated form, and if there is a form that has fields.
            if (formOrder && this._name_parentTable.AssociatedStorage.HasForm)
            {
                // Will be sorted already.
                fields = this._name_parentTable.AssociatedStorage.LoadForm().GetAllFields(includeHidden);
            }
            else
            {
                fields = this._name_parentTable.AllFields;
                needToSort = true;
            }

            // For each available field in the table,
            foreach (CymeNex.Database.Field field in fields)
            {
                // If the field is not long exists in the list of used fields,
                if (!this.FieldExistsAsViewColumn(field.Id) && !field.IsDeleted)
                {
                    // Hidden fields are dropped only when includeHidden is false.
                    if (!(field.IsHidden && includeHidden == false))
                    {
                        availableFields.Add(field);
                    }
                }
            }

            if (needToSort)
            {
                availableFields.Sort();
            }
            return availableFields;
        }

        /// <summary>
        /// Returns the view column associated with the given field identifier (or null if one does not exist).
        /// </summary>
        /// <param name="fieldId">The field identifier in question.</param>
        /// <returns>The view column associated with the given field identifier (or null if one does not exist).</returns>
        public ViewColumn GetViewColumn(Guid fieldId)
        {
            foreach (ViewColumn viewColumn in this._properties_viewColumns)
            {
                if (viewColumn.Field.Id == fieldId)
                {
                    return viewColumn;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a description of the number of rows in this View, and what filtration has been applied.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>
        /// <returns>A description of the number of rows in this View, and what filtration has been applied.</returns>
        public string GetRowCountText(Support.SortOptions viewParameters)
        {
            try
            {
                if (this.ParentTable.ParentDatabase.IsLinked)
                {
                    return this.GetRowCountText_specific(viewParameters);
                }
                else
                {
                    return this.GetRowCountText_specific(viewParameters) + Support.StringTable.GetString(17624);
                }
            }
            catch (Exception ex)
            {
                return Support.StringTable.GetString(17559) + ex.Message;
            }
        }

        private string GetRowCountText_specific(Support.SortOptions viewParameters)
        {
            // An empty string is returned until GetViewRows has built the cache, so no count is
            // shown before the first load.
            if (this._temp_viewRows == null)
            {
                return "";
            }

            string targetText = FormatNumber(this._temp_viewRows.Count);

            if (this._temp_viewRows.Count == 1)
            {
                targetText += Support.StringTable.GetString(17541);
            }
            else
            {
                targetText += Support.StringTable.GetString(17549);
            }

            string filterDescription;

            // Text is composed from grouping and pre-filter: none, pre-filter only, group only, or
            // group followed by the pre-filter with a different joining string.
            if (this._properties_viewGroupFieldId == Guid.Empty)
            {
                if (viewParameters.PrimaryId == Guid.Empty)
                {
                    filterDescription = Support.StringTable.GetString(17588);
                }
                else
                {
                    filterDescription = Support.StringTable.GetString(17598) + this.GetViewPreFilterDescription(viewParameters) + Support.StringTable.GetString(15798);
                }
            }
            else
            {
                CymeNex.Database.Field groupField = this._name_parentTable.GetTableField(this._properties_viewGroupFieldId);
                filterDescription = Support.StringTable.GetString(17598) + groupField.Name + Support.StringTable.GetString(27806) + groupField.FormatStoredValue(this._properties_viewGroupStoredValue) + Support.StringTable.GetString(15798);

                if (viewParameters.PrimaryId != Guid.Empty)
                {
                    filterDescription += Support.StringTable.GetString(17573) + this.GetViewPreFilterDescription(viewParameters) + Support.StringTable.GetString(15798);
                }
            }

            // If every row that passed the non-column checks is shown, only the shown count is
            // given. Otherwise the total is added as well, e.g. 7 shown of 10.
            if (this._temp_viewRows.Count == this._temp_viewRowsFullCount)
            {
                // The "no filter" text is recognised by string comparison, and in that case it is
                // left out entirely.
                if (filterDescription == Support.StringTable.GetString(17588))
                {
                    return targetText;
                }

                return targetText + Support.StringTable.GetString(17568) + filterDescription;
            }

            return targetText + Support.StringTable.GetString(17579) + FormatNumber(this._temp_viewRowsFullCount) + Support.StringTable.GetString(17568) + filterDescription + Support.StringTable.GetString(3109);
        }

        /// <summary>
        /// Gets or sets the GUID of the field this View is grouping by, or Guid.Empty if the View is not grouping.
        /// </summary>
        public Guid ViewGroupFieldId
        {
            get { return this._properties_viewGroupFieldId; }
            set { this._properties_viewGroupFieldId = value; }
        }

        /// <summary>
        /// Gets a read-only list of all fields found within the table that can be used to filter in this view. This list is sorted alphabetically.
        /// </summary>
        /// <param name="previousFieldId">The previous field value to be included regardless in the returned list.</param>
        /// <returns>A read-only list of all fields found within the table that can be used to filter in this view.</returns>
        public IReadOnlyList<CymeNex.Database.IdentifierListItem> GetViewGroupFields(Guid previousFieldId)
        {
            // Create a new list
            List<CymeNex.Database.IdentifierListItem> availableFields = new List<CymeNex.Database.IdentifierListItem>();

            foreach (CymeNex.Database.Field field in this._name_parentTable.AllFields)
            {
                // Only non-deleted reference fields that have a display field can be chosen for
                // grouping.
                if (!field.IsDeleted && ((field.FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference) != null && (field.FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference).DisplayField != null))
                {
                    availableFields.Add(new CymeNex.Database.IdentifierListItem(field.Id, field.Name));
                }
            }

            // The empty entry lets the user turn grouping off. After the sort it ends up wherever
            // IdentifierListItem ordering puts it.
            availableFields.Add(new CymeNex.Database.IdentifierListItem(Guid.Empty, ""));


            // If the previously selected item is not in the list,
            if (!CymeNex.Database.IdentifierListItem.CollectionContainsIdentifier(availableFields, previousFieldId))
            {
                CymeNex.Database.Field previousField = this._name_parentTable.GetTableField(previousFieldId);
                availableFields.Add(new CymeNex.Database.IdentifierListItem(previousField.Id, previousField.Name));
            }

            availableFields.Sort();
            return availableFields;
        }

        /// <summary>
        /// Gets or sets the stored value that the contained grouping field must have in order for a row to be displayed, if the GroupId is not Guid.Empty.
        /// </summary>
        public string ViewGroupStoredValue
        {
            get { return this._properties_viewGroupStoredValue; }
            set { this._properties_viewGroupStoredValue = value; }
        }

        /// <summary>
        /// Gets a read-only list of all values that are currently being used within the given field and are likely to be displayed.
        /// </summary>
        /// <param name="fieldId">The field to retrieve values for.</param>
        /// <param name="previousValue">The previous value to be included in the returned list.</param>
        /// <returns>A read-only list of all values that are currently being used within the given field and are likely to be displayed.</returns>
        public IReadOnlyList<CymeNex.Database.ValueListItem> GetViewGroupValues(Guid fieldId, string previousValue)
        {
            if (fieldId == Guid.Empty)
            {
                // With no grouping field, the only value offered is a single blank item.
                return new List<CymeNex.Database.ValueListItem>() { new CymeNex.Database.ValueListItem("", "", "") };
            }

            CymeNex.Database.FieldDefinitions.FieldDefinition_Reference definition = this.ParentTable.GetTableField(fieldId).FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference;

            if (definition != null)
            {
                return definition.GetValueListItems(previousValue);
            }

            // If the base field definition is not a reference, then just return the previous value
            return new List<CymeNex.Database.ValueListItem>() { new CymeNex.Database.ValueListItem(previousValue, previousValue + Support.StringTable.GetString(17755), "") };
        }

        /// <summary>
        /// Gets the current grouping field and value to use for this view.
        /// </summary>
        public ViewGroupListItem ViewGroup
        {
            get
            {
                if (this.ViewGroupFieldId == Guid.Empty)
                {
                    return new ViewGroupListItem(null, "", Support.StringTable.GetString(17684));
                }
                else
                {
                    try
                    {
                        CymeNex.Database.Field viewGroupField = this.ParentTable.GetTableField(this.ViewGroupFieldId);

                        if (viewGroupField.FieldDefinition is CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)
                        {
                            return new ViewGroupListItem(viewGroupField, this.ViewGroupStoredValue);
                        }
                        else
                        {
                            return new ViewGroupListItem(null, this.ViewGroupStoredValue, Support.StringTable.GetString(17698) + this.ViewGroupStoredValue);
                        }
                    }
                    catch (System.ApplicationException)
                    {
                        return new ViewGroupListItem(null, Support.StringTable.GetString(17670), Support.StringTable.GetString(17672) + this.ViewGroupFieldId.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current pre-filtering field and value to use in this view that applies to the column with the given field id.
        /// </summary>
        /// <param name="fieldId">The id of the field in question.</param>
        /// <returns>The current pre-filtering field and value to use in this view that applies to the given filed.</returns>
        public Support.FilterCriterion GetViewPreFilter(Guid fieldId)
        {
            ViewColumn column = this.GetViewColumn(fieldId);

            // GetViewColumn returns null for a field that is not one of the view's columns, so
            // callers must pass the id of a column that is present.
            return column.PreFilter;
        }

        /// <summary>
        /// Gets a read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view, given the current pre-filter.
        /// This list is sorted to be relevant to what is stored.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>  
        /// <param name="fieldId">The GUID of the field to retrieve information for.</param>
        /// <returns>A read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view.</returns>
        public IReadOnlyList<ViewFilterListItem> GetViewFilterListItems(Support.SortOptions viewParameters, Guid fieldId)
        {
            // The column's own pre-filter is used here and its current selections are kept, unlike
            // the overload that takes a temporary pre-filter.
            return this.GetViewFilterListItems_specific(viewParameters, fieldId, this.GetViewPreFilter(fieldId), false);
        }

        /// <summary>
        /// Gets a read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view, given the contained pre-filter.
        /// This list is sorted to be relevant to what is stored.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>  
        /// <param name="fieldId">The GUID of the field to retrieve information for.</param>
        /// <param name="tempViewPreFilter">The current pre-filter to use in retrieval.</param>
        /// <returns>A read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view.</returns>
        public IReadOnlyList<ViewFilterListItem> GetViewFilterListItems(Support.SortOptions viewParameters, Guid fieldId, Support.FilterCriterion tempViewPreFilter)
        {
            return this.GetViewFilterListItems_specific(viewParameters, fieldId, tempViewPreFilter, true);
        }

        /// <summary>
        /// Updates the Pre-filter and Filters for the View Column with the given field id.
        /// </summary>
        /// <param name="fieldId">Field id the update shoudl apply to.</param>
        /// <param name="viewPreFilter">New ViewPreFilter - if this parameter is set to null, the View Column's pre filter is reset.</param>
        /// <param name="items">The items that have been updated. If this parameter is set to null, the View Column's filter values are left cleared.</param>
        /// <remarks>If the View Column Filter does not contain any selected items, the column will be treated as containing all items.</remarks>
        public void UpdateViewFilterListItems(Guid fieldId, Support.FilterCriterion viewPreFilter, IEnumerable<ViewFilterListItem> items)
        {
            ViewColumn column = this.GetViewColumn(fieldId);

            // First clear existing.
            if (viewPreFilter == null)
            {
                column.ResetPreFilter();
            }
            else
            {
                column.PreFilter = viewPreFilter;
            }
            // Filter values are cleared on every call, even when items is null, so passing null
            // removes all value filters from the column.
            column.ClearFilterValues();

            if (items == null)
            {
                return;
            }

            // Determine if we need to filter at all.
            bool needsFilter = false;
            // If every item is selected, no value filter is stored, since an empty filter list
            // means every value is allowed.
            foreach (ViewFilterListItem filter in items)
            {
                // If we have any values that won't display, we need to filter.
                if (filter.SelectedFlag == false)
                {
                    needsFilter = true;
                    break;
                }
            }

            if (needsFilter == false)
            {
                return;
            }

            // Add everything that's selected.
            foreach (ViewFilterListItem filter in items)
            {
                if (filter.SelectedFlag)
                {
                    column.AddFilterValue(filter.StoredValue);
                }
            }
        }

        /// <summary>
        /// This rebuilds the cached rows and full count from the whole table. It returns null if
        /// cancelled, and after cancellation the cache holds only a partial list.
        /// </summary>
        public IReadOnlyList<CymeNex.Database.Row> GetViewRows(Support.SortOptions viewParameters, CancellationToken? cancellationToken = null)
        {
            this._temp_viewRows = new Support.ViewRowList(this, cancellationToken);
            this._temp_viewRowsFullCount = 0;

            bool fullyFilter;
            foreach (CymeNex.Database.Row row in this._name_parentTable.TableRows)
            {
                if (cancellationToken.HasValue)
                {
                    if (cancellationToken.Value.IsCancellationRequested)
                    {
                        return null;
                    }
                }

                if (!this.RowShouldBeFiltered(row, viewParameters, out fullyFilter))
                {
                    this._temp_viewRows.Add(row);
                }

                if (fullyFilter)
                {
                    this._temp_viewRowsFullCount++;
                }
            }

            try
            {
                // Sort by this sort order, which is based on the fields being used for display
                this._temp_viewRows.Sort(this._temp_viewRows);

                // Sort by the additional custom sorting order that was specified by viewParameters.Ordering
                if (viewParameters.Ordering != null)
                {
                    this._temp_viewRows.Sort(viewParameters.Ordering.GetRowComparer(cancellationToken));
                }
            }
            catch (InvalidOperationException shouldBeOperationCanceledException)
            {
                if (shouldBeOperationCanceledException.InnerException != null)
                {
                    if (shouldBeOperationCanceledException.InnerException is System.OperationCanceledException)
                    {
                        return null;
                    }
                }

                // * This will rethrow all other exception types * 
                throw;
            }

            return this._temp_viewRows;
        }

        /// <summary>
        /// Gets the fields being used by this view.
        /// </summary>
        public IReadOnlyList<CymeNex.Database.Field> ViewFields
        {
            get
            {
                List<CymeNex.Database.Field> result = new List<CymeNex.Database.Field>();

                foreach (ViewColumn column in this._properties_viewColumns)
                {
                    // Each column's field is looked up again in the table so the current Field
                    // object is returned. A field that has been removed from the table makes
                    // GetTableField fail.
                    CymeNex.Database.Field fieldFromTable = this._name_parentTable.GetTableField(column.Field.Id);
                    result.Add(fieldFromTable);
                }

                return result;
            }
        }

        /// <summary>
        /// Clears all filters.
        /// </summary>
        public void ClearFilters()
        {
            foreach (ViewColumn column in this._properties_viewColumns)
            {
                column.ResetPreFilter();
                column.ClearFilterValues();
            }
        }

        /// <summary>
        /// Gets a read-only list of all filters currently being applied to this view, expresssed as strings.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>
        /// <returns>A read-only list of all filters currently being applied to this view.</returns>
        public IReadOnlyList<string> GetFilterDescriptions(Support.SortOptions viewParameters)
        {
            List<string> descriptions = new List<string>();

            // The first entry marks the deleted-rows mode, since IsActive makes only deleted rows
            // pass the filter.
            if (viewParameters.IsActive)
            {
                descriptions.Add(Support.StringTable.GetString(17915));
            }

            if (this._properties_viewGroupFieldId != Guid.Empty)
            {
                descriptions.Add(this.ViewGroup.Name);
            }

            if (viewParameters.PrimaryId != Guid.Empty)
            {
                descriptions.Add(this.GetViewPreFilterDescription(viewParameters));
            }

            foreach (ViewColumn column in this._properties_viewColumns)
            {
                if (column.IsFiltered)
                {
                    descriptions.Add(column.Field.Name + Support.StringTable.GetString(27806) + column.FilterDescription);
                }
            }

            return descriptions;
        }

        /// <summary>
        /// Gets the cached view rows.
        /// </summary>
        internal IReadOnlyList<CymeNex.Database.Row> Rows
        {
            get { return this._temp_viewRows; }
        }

        #endregion Properties

        #region Methods (17)

        /// <summary>
        /// Gets the description of the view pre-filter.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param>
        /// <returns>A description of the view pre-filter.</returns>
        private string GetViewPreFilterDescription(Support.SortOptions viewParameters)
        {
            // Make sure the field still exists (shouldn't have been deleted since we are refering to a reference field).
            CymeNex.Database.Field viewPreFilterField;
            CymeNex.Database.FieldDefinitions.FieldDefinition_Reference viewPreFilterDefinition;

            try
            {
                // A pre-filter field that is missing from the table produces text naming its id
                // instead of throwing.
                viewPreFilterField = this._name_parentTable.GetTableField(viewParameters.PrimaryId);
            }
            catch (System.ApplicationException)
            {
                return Support.StringTable.GetString(17672) + viewParameters.PrimaryId.ToString();
            }

            viewPreFilterDefinition = viewPreFilterField.FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference;

            if (viewPreFilterDefinition != null)
            {
                if (viewPreFilterDefinition.DisplayField == null)
                {
                    // When there is no display field, the referenced table and field names are
                    // shown instead of a value.
                    return viewPreFilterDefinition.ReferencedTable.Name + Support.StringTable.GetString(3107) + viewPreFilterField.Name + Support.StringTable.GetString(3109);
                }

                // Also make sure the foreign row still exists
                CymeNex.Database.Row foreignViewPreFilterRow;

                try
                {
                    // A referenced row that no longer exists produces text naming its id.
                    foreignViewPreFilterRow = viewPreFilterDefinition.ReferencedTable.GetTableRow(viewParameters.SecondaryId);
                }
                catch (System.ApplicationException)
                {
                    return Support.StringTable.GetString(17899) + viewParameters.SecondaryId.ToString();
                }

                return viewPreFilterField.Name + Support.StringTable.GetString(27806) + foreignViewPreFilterRow.Values[viewPreFilterDefinition.DisplayField.Id].DisplayValueLatest;
            }

            return Support.StringTable.GetString(17799);
        }

        /// <summary>
        /// Updates all view row filtration counters for the copy of view rows contained within this object.
        /// </summary>
        private void UpdateAllViewRowFullCounts(Support.SortOptions viewParameters)
        {
            // This recounts across the whole table because one edit can change which other rows
            // pass the non-column checks.
            this._temp_viewRowsFullCount = 0;

            bool fullyFilter;
            foreach (CymeNex.Database.Row row in this._name_parentTable.TableRows)
            {
                this.RowShouldBeFiltered(row, viewParameters, out fullyFilter);

                if (fullyFilter)
                {
                    this._temp_viewRowsFullCount++;
                }
            }
        }

        /// <summary>
        /// Gets a read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view.
        /// This list is sorted to be relevant to what is stored.
        /// </summary>
        /// <param name="viewParameters">The view parameters.</param> 
        /// <param name="fieldId">The GUID of the field to retrieve information for.</param>
        /// <param name="viewPreFilter">The current pre-filter to use in retrieval.</param>
        /// <param name="formDisplayHandling">If set to True, no returned item is marked as selected.</param>
        /// <returns>A read-only list of all values that are currently being used within the given field, and are relevant for being filtered for in this view.</returns>
        private IReadOnlyList<ViewFilterListItem> GetViewFilterListItems_specific(Support.SortOptions viewParameters, Guid fieldId, Support.FilterCriterion viewPreFilter, bool formDisplayHandling)
        {
            // The keys are sorted stored values, so each distinct value appears only once. The
            // final order still comes from the column comparer further down.
            SortedDictionary<string, ViewFilterListItem> storedToViewFilterMap = new SortedDictionary<string, ViewFilterListItem>();

            // Cache the current column.
            ViewColumn cachedColumn = this.GetViewColumn(fieldId);

            // For each row in the table,
            foreach (CymeNex.Database.Row row in this._name_parentTable.TableRows)
            {
                // If the row would not be filtered,
                if (!this.ColumnWouldBeFiltered(row, viewParameters, fieldId, viewPreFilter))
                {
                    string selectedColumnValue = row.Values[fieldId].StoredValueLatest;

                    // And this stored value is not already in our filtration store,
                    if (!storedToViewFilterMap.ContainsKey(selectedColumnValue))
                    {
                        // Add it to our filter store
                        bool selectedFlag = false;

                        // In form display mode nothing is pre-selected. Otherwise the values
                        // already in the column's filter are marked as selected.
                        if (cachedColumn != null && !formDisplayHandling && cachedColumn.HasFilterValue(selectedColumnValue))
                        {
                            selectedFlag = true;
                        }

                        string displayValue;

                        if (selectedColumnValue == "")
                        {
                            displayValue = Support.StringTable.GetString(16986);
                        }
                        else
                        {
                            displayValue = row.Values[fieldId].DisplayValueLatest;
                        }

                        storedToViewFilterMap.Add(selectedColumnValue, new ViewFilterListItem(selectedColumnValue, displayValue, selectedFlag));
                    }
                }
            }

            // Copy the items into a list.
            List<ViewFilterListItem> results = new List<ViewFilterListItem>();

            foreach (ViewFilterListItem item in storedToViewFilterMap.Values)
            {
                results.Add(item);
            }

            // Sort the read-only list according to the column sort order.
            results.Sort(cachedColumn);

            return results;
        }

        /// <summary>
        /// Determines whether the given data row should actually be included in the list of ones to actually show; the row is tested for filtering by
        /// all columns in the view (both filtered and 'unfiltered'), the group by field and value, and the given additional filter field and value.
        /// </summary>
        /// <param name="row">The row to test.</param>
        /// <param name="viewParameters">The view parameters.</param>  
        /// <param name="fullyFilter">An output parameter that indicates whether or not the row should be fully filtered (i.e. included in neither the top nor lower listings).</param>
        /// <returns>True if the row should be filtered in the top row, False if it should be filtered in the second-layer.</returns>
        private bool RowShouldBeFiltered(CymeNex.Database.Row row, Support.SortOptions viewParameters, out bool fullyFilter)
        {
            // Passing Guid.Empty means no column is skipped, so every column's own value filter
            // applies. viewPreFilter is never read in this case because no column has an empty id.
            return this.RowShouldBeFiltered(row, viewParameters, Guid.Empty, null, out fullyFilter);
        }

        /// <summary>
        /// Determines whether the given data row should be filtered only by the given column, ignoring the value in the given field;
        /// this is used for filtered combo boxes.
        /// </summary>
        /// <param name="row">The row to test.</param>
        /// <param name="viewParameters">The view parameters.</param>  
        /// <param name="viewColumnFieldId">Field id of column to ignore.</param>
        /// <param name="viewPreFilter">The current pre-filter to test the column with.</param>
        /// <returns>True if the given column would be filtered if it was just tested with this row and the basic table filtering mechanism; otherwise it returns false.</returns>
        private bool ColumnWouldBeFiltered(CymeNex.Database.Row row, Support.SortOptions viewParameters, Guid viewColumnFieldId, Support.FilterCriterion viewPreFilter)
        {
            bool fullyFilter;

            // The fully-filtered flag is thrown away. Only the hide/show decision matters for the
            // filter lists.
            return this.RowShouldBeFiltered(row, viewParameters, viewColumnFieldId, viewPreFilter, out fullyFilter);
        }

        /// <summary>
        /// Determines whether the given data row should actually be included in the list of ones to actually show; the row is tested for filtering by
        /// all columns in the view (both filtered and 'unfiltered'), the group by field and value, and the given additional filter field and value.
        /// </summary>
        /// <param name="row">The row to test.</param>
        /// <param name="viewParameters">The view parameters.</param>  
        /// <param name="fullyFilter">An output parameter that indicates whether or not the row should be fully filtered (i.e. included in neither the top nor lower listings).</param>
        /// <param name="viewPreFilter">The current pre-filter to test the column with.</param>
        /// <param name="viewColumnFieldId">Field id of column to ignore.</param>
        /// <returns>True if the row should be filtered in the top row, False if it should be filtered in the second-layer.</returns>
        private bool RowShouldBeFiltered(CymeNex.Database.Row row, Support.SortOptions viewParameters, Guid viewColumnFieldId, Support.FilterCriterion viewPreFilter, out bool fullyFilter)
        {
            // The row no longer exists!
            if (!this._name_parentTable.DoesTableRowExist(row.Id))
            {
                fullyFilter = false;
                return true;
            }

            // Check if the row has indeed been deleted, and if it should not be shown.
            if (row.IsDeleted != viewParameters.IsActive)
            {
                fullyFilter = false;
                return true;
            }

            // Check if the grouping field and value are filtering this out.
            if (this._properties_viewGroupFieldId != Guid.Empty)
            {
                try
                {
                    CymeNex.Database.Field viewGroupField = this._name_parentTable.GetTableField(this._properties_viewGroupFieldId);

                    if (row.Values[viewGroupField.Id].StoredValueLatest != this._properties_viewGroupStoredValue)
                    {
                        fullyFilter = false;
                        return true;
                    }
                }
                catch (System.ApplicationException)
                {
                    // Take no action, group by field has been deleted or is not associated anymore!
                }
            }

            // Check if the regardless filter field and value is filtering this out.
            if (viewParameters.PrimaryId != Guid.Empty)
            {
                try
                {
                    CymeNex.Database.Field viewPreFilterField = this._name_parentTable.GetTableField(viewParameters.PrimaryId);
                    // The secondary id is turned into the reference field's stored form so it can
                    // be compared directly with the row's stored value.
                    string viewPreFilterFieldStoredValue = CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(viewParameters.SecondaryId);

                    if (row.Values[viewPreFilterField.Id].StoredValueLatest != viewPreFilterFieldStoredValue)
                    {
                        fullyFilter = false;
                        return true;
                    }
                }
                catch (System.ApplicationException)
                {
                    // Take no action, pre-filter field has been deleted or is not associated anymore
                }
            }

            // Anything past this point only hides the row from display. The row still counts
            // toward the full count.
            fullyFilter = true;

            // Check if the extended filter option wants this filtered out.
            if (viewParameters.Ordering != null && viewParameters.Ordering.ExcludesRow(row))
            {
                return true;
            }

            // For each view column,
            foreach (ViewColumn column in this._properties_viewColumns)
            {
                // Check if the column contains a filter that is filtering this out.
                string rowFieldStoredValue = row.Values[column.Field.Id].StoredValueLatest;

                // Check if this is the field's values we need to look at for 'cached column' usage.
                if (column.Field.Id != viewColumnFieldId)
                {
                    // Count is never below zero, so whether a value is excluded is decided by
                    // IsValueExcluded alone.
                    if (column.FilterStoredValues.Count < 0 || !column.IsValueExcluded(rowFieldStoredValue))
                    {
                        // Take no action.
                    }
                    else
                    {
                        // We have a match!
                        return true;
                    }
                }
                else
                {
                    // Check if the 'cached column' would be filtered by this column.
                    if (viewPreFilter.Matches(column.Field, rowFieldStoredValue))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the given field exists amongst the list of ViewColumns.
        /// </summary>
        /// <param name="fieldId">The field Id in question.</param>
        /// <returns>True if the given field id exists amongst the list of ViewColumns, False otherwise.</returns>
        private bool FieldExistsAsViewColumn(Guid fieldId)
        {
            foreach (ViewColumn viewColumn in this._properties_viewColumns)
            {
                if (viewColumn.Field.Id == fieldId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the integer position (zero-based) of the given column in the list of contained columns.
        /// </summary>
        /// <param name="column">The column to get the position of.</param>
        /// <returns>The integer position (zero-based) of the given column in the list of contained columns; null if not found.</returns>
        private int? GetColumnIndex(ViewColumn column)
        {
            for (int i = 0; i < this._properties_viewColumns.Count; i++)
            {
                // This compares references, so a copy made from a column does not match the
                // original.
                if (this._properties_viewColumns[i] == column)
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Formats the given row count for display.
        /// </summary>
        /// <param name="number">The number to format.</param>
        /// <returns>The formatted row count.</returns>
        private string FormatNumber(int number)
        {
            // If the database does not support simultaneous row transactions, a fixed string-table
            // text is shown instead of the actual number.
            if (this.ParentTable.ParentDatabase.IsLinked)
            {
                return number.ToString();
            }

            return Support.StringTable.GetString(14706);
        }

        #endregion Methods
    }

    /// <summary>
    /// Represents a column in the data grid of an IT application.
    /// </summary>
    public class ViewColumn : System.Collections.Generic.IComparer<ViewFilterListItem>
    {
        #region Fields (6)

        /// <summary>
        /// The field to display in this column.
        /// </summary>
        private CymeNex.Database.Field _field;

        /// <summary>
        /// True if the column should be primarily sorted in ascending order, false if in descending order.
        /// </summary>
        private bool _sortAscending;
        private bool _showOnReport;
        /// <summary>
        /// The filter to apply for this column.
        /// </summary>
        private Support.FilterCriterion _viewPreFilter;
        /// <summary>
        /// The stored values the column must pertain to to appear in its list of rows.
        /// </summary>
        private List<string> _filteredStoredValues;

        #endregion Fields

        #region Properties (3)

        /// <summary>
        /// Gets the field associated with this column.
        /// </summary>
        public CymeNex.Database.Field Field
        {
            get
            {
                return this._field;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a column should be primarily sorted in ascending order (otherwise sorted in descending order).
        /// </summary>
        public bool SortAscending
        {
            get
            {
                return this._sortAscending;
            }

            set
            {
                this._sortAscending = value;
            }
        }

        /// <summary>
        /// Gets or sets a value to indicate if this column should be shown in its associated view's reports.
        /// </summary>
        public bool ShowOnReport
        {
            get { return this._showOnReport; }
            set { this._showOnReport = value; }
        }

        public string FieldName
        {
            get { return _field.Name; }
        }

        #endregion Properties

        #region Constructors (2)

        /// <summary>
        /// Initializes a new instance of the ViewColumn class.
        /// </summary>
        /// <param name="field">The field to display in the column.</param>
        /// <param name="sortAscending">Whether or not the column should be sorted in ascending order (sorted descending).</param>
        public ViewColumn(CymeNex.Database.Field field, bool sortAscending) : this(field, sortAscending, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ViewColumn class.
        /// </summary>
        /// <param name="field">The field to display in the column.</param>
        /// <param name="sortAscending">Whether or not the column should be sorted in ascending order (sorted descending).</param>
        /// <param name="showOnReport">Whether or not to show this column in this view's reports. Defaults to True.</param>
        public ViewColumn(CymeNex.Database.Field field, bool sortAscending, bool showOnReport)
        {
            this._field = field;
            this._sortAscending = sortAscending;
            this._showOnReport = showOnReport;

            this.ResetPreFilter();

            this._filteredStoredValues = new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the ViewColumn class to duplicate the properties of an existing view column.
        /// </summary>
        /// <param name="columnToDuplicate">The column to duplicate (will not modify the original column's properties).</param>
        public ViewColumn(ViewColumn columnToDuplicate)
        {
            this._field = columnToDuplicate._field;
            this._sortAscending = columnToDuplicate._sortAscending;
            this._showOnReport = columnToDuplicate._showOnReport;

            this._filteredStoredValues = new List<string>();
            // The pre-filter is cloned and the value list copied, so changing the duplicate leaves
            // the original column's filters alone.
            this._viewPreFilter = columnToDuplicate._viewPreFilter.Clone();
            foreach (string sv in columnToDuplicate._filteredStoredValues)
            {
                this._filteredStoredValues.Add(sv);
            }
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets a value indicating whether a column is filtered.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                if (this._viewPreFilter.HasValue)
                {
                    return true;
                }
                if (this._filteredStoredValues.Count != 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a description of what is being filtered in this column.
        /// </summary>
        public string FilterDescription
        {
            get
            {
                // When no values are chosen, the pre-filter describes itself. More than one value
                // gets generic text, and a single blank value gets its own label.
                if (this._filteredStoredValues.Count == 0)
                {
                    // If the filter isn't currently filtering anything, then just show the pre filter
                    return this._viewPreFilter.Describe(this._field);
                }
                else if (this._filteredStoredValues.Count > 1)
                {
                    return Support.StringTable.GetString(16962);
                }
                else
                {
                    if (this._filteredStoredValues[0] == "")
                    {
                        return Support.StringTable.GetString(17015);
                    }
                    else
                    {
                        return this._field.FormatStoredValue(this._filteredStoredValues[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a read-only list of the values in this column that passed the contained filters.
        /// </summary>
        public IReadOnlyList<string> FilterStoredValues
        {
            get
            {
                return this._filteredStoredValues;
            }
        }

        #endregion Properties

        #region Properties (2)

        /// <summary>
        /// Clears the view pre-filter for this column.
        /// </summary>
        internal void ResetPreFilter()
        {
            // Resetting means replacing the pre-filter with the factory default for this field.
            // IsFiltered then depends on that default's HasValue.
            this._viewPreFilter = Support.FilterCriterionFactory.Instance.CreateForField(this._field);
        }

        /// <summary>
        /// Gets or sets the ViewPreFilter for this column.
        /// </summary>
        internal Support.FilterCriterion PreFilter
        {
            get
            {
                return this._viewPreFilter;
            }
            set
            {
                this._viewPreFilter = value;
            }
        }

        /// <summary>
        /// Clears all the column filters for this column.
        /// </summary>
        internal void ClearFilterValues()
        {
            // A new list is created, so any list handed out earlier through FilterStoredValues
            // keeps its old contents.
            this._filteredStoredValues = new List<string>();
        }

        /// <summary>
        /// Adds a column filter for the given stored value.
        /// </summary>
        /// <param name="storedValue">Stored value of filter to add.</param>
        internal void AddFilterValue(string storedValue)
        {
            if (this._filteredStoredValues.Contains(storedValue))
            {
                return;
            }

            this._filteredStoredValues.Add(storedValue);
        }

        /// <summary>
        /// Determines whether a given stored value has a column filter on it.
        /// </summary>
        /// <param name="storedValue">Stored value to test.</param>
        /// <returns>True if a column filter currently exists for the given stored value, else false.</returns>
        internal bool HasFilterValue(string storedValue)
        {
            return this._filteredStoredValues.Contains(storedValue);
        }

        /// <summary>
        /// Determines whether this column should filter out the given stored value, given its pre-filter and column filters.
        /// </summary>
        /// <param name="storedValue">The stored value to check.</param>
        /// <returns>True if the given values should be filtered given the filters that exist within this column, and false otherwise.</returns>
        internal bool IsValueExcluded(string storedValue)
        {
            // If the view pre-filtering would filter it out...
            if (this._viewPreFilter.Matches(this._field, storedValue))
            {
                return true;
            }

            // If the view column has no filter to filter against...
            if (this._filteredStoredValues.Count == 0)
            {
                return false;
            }

            // If the column filter lets it through...
            if (this.HasFilterValue(storedValue))
            {
                return false;
            }

            return true;
        }

        #endregion Properties

        #region Methods (1)

        /// <summary>
        /// Compares two ViewFilterListItems; this method is required for the IComparer interface.
        /// </summary>
        /// <param name="x">One object to compare.</param>
        /// <param name="y">The other object to compare.</param>
        /// <returns>A positive number if the first item is greater than the second item; zero if they are equal in respect to the sorting criteria; otherwise a negative number).</returns>
        public int Compare(ViewFilterListItem x, ViewFilterListItem y)
        {
            // Ties in field order fall back to an ordinal stored-value comparison, so the order is
            // deterministic for differing values.
            int result = this.Field.Compare(x.StoredValue, y.StoredValue);

            if (result != 0)
            {
                return result;
            }

            return x.StoredValue.CompareTo(y.StoredValue);
        }

        #endregion Methods
    }

    /// <summary>
    /// Represents a ViewFilterListItem.
    /// </summary>
    public class ViewFilterListItem : INotifyPropertyChanged
    {
        #region Fields (3)

        /// <summary>
        /// True if the contained key is "selected", false otherwise.
        /// </summary>
        private bool _selectedFlag;
        private string _storedValue;
        private string _displayValue;
        private PropertyChangedEventHandler _propertyChanged;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the ViewFilterListItem class.
        /// </summary>
        /// <param name="storedValue">The stored value.</param>
        /// <param name="displayValue">The display value.</param>
        /// <param name="selectedFlag">True if the key is "selected", false otherwise.</param>
        public ViewFilterListItem(string storedValue, string displayValue, bool selectedFlag)
        {
            this.StoredValue = storedValue;
            this.DisplayValue = displayValue;
            this._selectedFlag = selectedFlag;
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Gets the stored value.
        /// </summary>
        public string StoredValue
        {
            get
            {
                return this._storedValue;
            }

            private set
            {
                this._storedValue = value;
            }
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return this._displayValue;
            }

            private set
            {
                this._displayValue = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this ViewFilter is "selected".
        /// </summary>
        public bool SelectedFlag
        {
            get
            {
                return this._selectedFlag;
            }

            set
            {
                if (this._selectedFlag != value)
                {
                    this._selectedFlag = value;

                    // The property name for the event comes from the string table, so bindings
                    // only work if that entry matches the name they listen for.
                    PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(Support.StringTable.GetString(7267));
                    if (this._propertyChanged != null)
                    {
                        this._propertyChanged.Invoke(this, eventArgs);
                    }
                }
            }
        }

        #endregion Properties

        #region Events (1)

        /// <summary>
        /// Called when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler newPropertyChanged;
                // The add and remove accessors retry the compare-exchange until no other thread
                // has changed the handler in the meantime, so concurrent subscriptions are not
                // lost.
                PropertyChangedEventHandler oldPropertyChanged = this._propertyChanged;

                do
                {
                    newPropertyChanged = oldPropertyChanged;
                    newPropertyChanged = ((PropertyChangedEventHandler)(global::System.Delegate.Combine(newPropertyChanged, value)));
                }
                while ((oldPropertyChanged
                            != (oldPropertyChanged = ((PropertyChangedEventHandler)(global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, newPropertyChanged, oldPropertyChanged))))));
            }

            remove
            {
                PropertyChangedEventHandler newPropertyChanged;
                PropertyChangedEventHandler oldPropertyChanged = this._propertyChanged;

                do
                {
                    newPropertyChanged = oldPropertyChanged;
                    newPropertyChanged = ((PropertyChangedEventHandler)(global::System.Delegate.Remove(newPropertyChanged, value)));
                }
                while ((oldPropertyChanged
                            != (oldPropertyChanged = ((PropertyChangedEventHandler)(global::System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, newPropertyChanged, oldPropertyChanged))))));
            }
        }

        #endregion Events
    }
}
