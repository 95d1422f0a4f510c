using System;
using System.Text;

namespace Support
{
    /// <summary>
    /// Reads values for form fields from the matching fields of a row in another table.
    /// </summary>
    internal class TableFieldSource : FormFieldReader
    {
        /// <summary>
        /// The Table whose row supplies the values.
        /// </summary>
        private CymeNex.Database.Table sourceTable;

        /// <summary>
        /// Initializes a new instance for the specified table and row.
        /// </summary>
        public TableFieldSource(CymeNex.Database.Table table, Guid ownerId)
            : base(ownerId)
        {
            // The source row is not kept here; ReadValue looks up the row whose Id is OwnerId in
            // this table on every call.
            sourceTable = table;
        }

        /// <summary>
        /// Unlike the accessory source, values read from another table do not mark the Form as
        /// copying into an accessory entry.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override bool IsApplicable(CymeNex.Design.Form.FormField field)
        {
            // A field applies only when the source table has a field with the same name and
            // definition type, so unrelated tables supply nothing.
            if (FindMatchingField(field) == null)
            {
                return false;
            }
            return true;
        }

        public override string ReadValue(CymeNex.Database.Table table, CymeNex.Design.Form.FormField field)
        {
            // Callers are expected to check IsApplicable first; a field without a match is treated
            // as a usage error, not an empty value.
            if (!IsApplicable(field))
            {
                throw new ApplicationException(StringTable.GetString(16507));
            }

            CymeNex.Database.Field sourceField = FindMatchingField(field);
            // Not reached after the IsApplicable check, since the same lookup was just done; kept
            // so a null field is never dereferenced.
            if (sourceField == null)
            {
                return "";
            }

            // Reads the latest stored value of the matching source field, not the value at any
            // earlier time.
            return sourceTable.GetTableRow(OwnerId).GetStoredValueLatest(sourceField.Id);
        }

        /// <summary>
        /// Returns the field of the source table that matches the specified form field, or null if there is none. A matching field has the same name, definition type, and (if the definition type is Reference) referenced table.
        /// </summary>
        private CymeNex.Database.Field FindMatchingField(CymeNex.Design.Form.FormField field)
        {
            // Without a source row there is nothing to read, so no field can match.
            if (OwnerId == Guid.Empty)
            {
                return null;
            }

            if (field == null)
            {
                return null;
            }

            // Calculated form fields are never filled from another table; their value always comes
            // from their own calculation.
            if (field.Field.IsCalculated)
            {
                return null;
            }

            foreach (CymeNex.Database.Field sourceField in sourceTable.GetTableFields(false))
            {
                // Both the name and the exact definition type must agree; a Text field never
                // matches a Number field of the same name.
                if ((sourceField.Name == field.FieldName) && (sourceField.FieldDefinition.GetType() == field.Field.FieldDefinition.GetType()))
                {
                    if (sourceField.FieldDefinition.GetType() == typeof(CymeNex.Database.FieldDefinitions.FieldDefinition_Reference))
                    {
                        // Always true here, because the definition types were found equal above;
                        // two reference fields still match only when they point to the same table.
                        if (field.Field.FieldDefinition.GetType() == typeof(CymeNex.Database.FieldDefinitions.FieldDefinition_Reference))
                        {
                            if (((CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)sourceField.FieldDefinition).ReferencedTable != ((CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)field.Field.FieldDefinition).ReferencedTable)
                            {
                                return null;
                            }
                        }
                    }

                    // The first match in the order of GetTableFields wins if names repeat.
                    return sourceField;
                }
            }

            return null;
        }
    }
}
