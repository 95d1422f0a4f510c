using System;
using System.Collections.Generic;
using System.Text;

namespace Support
{
    /// <summary>
    /// Holds the saved grouping reference field and referenced row of a table, as used when updating rows in bulk.
    /// </summary>
    internal class ReferenceFieldHelper
    {
        #region Fields (3)

        /// <summary>
        /// The table in question.
        /// </summary>
        private CymeNex.Database.Table _table;
        /// <summary>
        /// The saved grouping field Id (Guid.Empty if the association doesn't exist).
        /// </summary>
        private Guid _groupingFieldId = Guid.Empty;
        /// <summary>
        /// The saved grouping row Id (Guid.Empty if the association doesn't exist).
        /// </summary>
        private Guid _groupingRowId = Guid.Empty;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the ReferenceFieldHelper class with the current saved grouping field and grouping value for the given table.
        /// </summary>
        /// <param name="tableToUse">The table in question.</param>
        public ReferenceFieldHelper(CymeNex.Database.Table tableToUse)
        {
            // The constructor only reads the saved association and never writes it back, so any
            // stale field or row ids in storage stay there until SetReference is called.
            this._table = tableToUse;

            Guid groupingFieldId = this._table.AssociatedStorage.DefaultFormId;
            // The grouping field is kept only if it still exists and is a reference whose
            // referenced table is non-null. Otherwise both ids stay Guid.Empty.
            if (this._table.DoesTableFieldExist(groupingFieldId))
            {
                CymeNex.Database.Field foreignReferenceField = this._table.GetTableField(groupingFieldId);
                if (foreignReferenceField.FieldDefinition is CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)
                {
                    CymeNex.Database.Table referencedTable = (foreignReferenceField.FieldDefinition as CymeNex.Database.FieldDefinitions.FieldDefinition_Reference).ReferencedTable;

                    if (referencedTable != null)
                    {
                        this._groupingFieldId = foreignReferenceField.Id;

                        Guid groupingRowId = this._table.AssociatedStorage.DefaultTabId;

                        // A saved row that no longer exists, or is marked deleted, leaves the row
                        // id at Guid.Empty while the field id is still kept. This makes "field
                        // set, no row" a reachable state.
                        if (referencedTable.DoesTableRowExist(groupingRowId) && referencedTable.GetTableRow(groupingRowId).IsDeleted == false)
                        {
                            this._groupingRowId = groupingRowId;
                        }
                    }
                }
            }
        }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets the saved grouping field Id (Guid.Empty if the association doesn't exist).
        /// </summary>
        public Guid FieldId
        {
            get
            {
                return this._groupingFieldId;
            }
        }

        /// <summary>
        /// Gets the stored value of the saved grouping row (the empty string if the association doesn't exist).
        /// </summary>
        public string StoredRowId
        {
            get
            {
                if (this._groupingRowId == Guid.Empty)
                {
                    return "";
                }

                return CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(this._groupingRowId);
            }
        }

        #endregion Properties

        #region Methods (4)

        /// <summary>
        /// Gets a list of identifier list items containing all the forward reference fields that could be used for grouping.
        /// </summary>
        /// <returns>A list containing all the forward reference fields that could be used for grouping.</returns>
        public IReadOnlyList<CymeNex.Database.IdentifierListItem> GetFieldItems()
        {
            List<CymeNex.Database.IdentifierListItem> identifierList = new List<CymeNex.Database.IdentifierListItem>();

            // The blank entry comes first so that the "no grouping field" choice is always
            // available and is listed at the top.
            identifierList.Add(new CymeNex.Database.IdentifierListItem(Guid.Empty, ""));

            // The current grouping field id is passed along with the definition type, so the list
            // can still offer the saved field alongside the other reference fields.
            foreach (CymeNex.Database.IdentifierListItem identifier in this._table.GetFieldsOfDefinitionType(typeof(CymeNex.Database.FieldDefinitions.FieldDefinition_Reference), this._groupingFieldId))
            {
                identifierList.Add(identifier);
            }

            return identifierList;
        }

        /// <summary>
        /// Gets the values that can be chosen for the given reference field.
        /// </summary>
        /// <param name="fieldId">The reference field in question (may be Guid.Empty).</param>
        /// <returns>The values that can be chosen for the given reference field; an empty list if no field is given.</returns>
        public IReadOnlyList<CymeNex.Database.ValueListItem> GetValueItems(Guid fieldId)
        {
            // Guid.Empty means no field was chosen, so there is nothing to look up and an empty
            // list is returned.
            if (fieldId == Guid.Empty)
            {
                return new List<CymeNex.Database.ValueListItem>();
            }

            // The cast throws if the field is not a reference, so callers must only pass ids taken
            // from GetFieldItems or Guid.Empty.
            IReadOnlyList<CymeNex.Database.ValueListItem> valueItems = ((CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)this._table.GetTableField(fieldId).FieldDefinition).GetValueListItems("");
            // The first item's display text is overwritten, so GetValueListItems must return at
            // least one item here or the indexer throws.
            valueItems[0].DisplayValue = StringTable.GetString(18404);

            return valueItems;
        }

        /// <summary>
        /// Builds a description of the given grouping field and grouping row.
        /// </summary>
        /// <param name="groupingFieldId">The grouping field Id (may be Guid.Empty).</param>
        /// <param name="groupingRowId">The grouping row Id (may be Guid.Empty).</param>
        /// <returns>A description of the given grouping field and grouping row.</returns>
        public string BuildDescription(Guid groupingFieldId, Guid groupingRowId)
        {
            StringBuilder description = new StringBuilder(StringTable.GetString(18414));

            // If the field is missing or deleted from the table, the description stops at the
            // lead-in text and is not treated as an error.
            if (groupingFieldId != Guid.Empty && this._table.DoesTableFieldExist(groupingFieldId))
            {
                CymeNex.Database.Field groupingField = this._table.GetTableField(groupingFieldId);
                description.Append(StringTable.GetString(8596));
                description.Append(groupingField.Name);

                // The row part is added only when a row is given. A field with no row yields just
                // the field name.
                if (groupingRowId != Guid.Empty)
                {
                    description.Append(StringTable.GetString(27806));
                    description.Append(groupingField.FormatStoredValue(CymeNex.Database.FieldDefinitions.FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(groupingRowId)));
                }
            }

            return description.ToString();
        }

        /// <summary>
        /// Saves the given grouping field and grouping row for the table.
        /// </summary>
        /// <param name="groupingFieldId">The grouping field Id to save.</param>
        /// <param name="groupingRowId">The grouping row Id to save.</param>
        public void SetReference(Guid groupingFieldId, Guid groupingRowId)
        {
            // Both ids are written exactly as given, with no checks. The constructor is what later
            // discards a field or row that has become invalid.
            this._table.AssociatedStorage.DefaultFormId = groupingFieldId;
            this._table.AssociatedStorage.DefaultTabId = groupingRowId;
        }

        #endregion Methods
    }
}
