/*
 * Helpers shared by the template builders. CreateTable creates or reuses a table by GUID with one
 * mandatory, unique text field, a one-column view and a one-group form. CreateTableWithRows adds
 * one row per given name on top of that. AddField2 applies a name, description and definition to a
 * field. The three reference helpers build a FieldDefinition_Reference to a target table already
 * in the context, with zero, one or two of its fields.
 */
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using System;

namespace Support
{
    /// <summary>
    /// Hilfsfunktionen zum Anlegen von Tabellen und Feldern in Datenbank-Vorlagen.
    /// </summary>
    internal class TableBuilder
    {
        internal static Table CreateTable(DatabaseContext context, Guid tableId, string tableName, Guid nameFieldId, string nameFieldName, string groupLayout)
        {
            Table table = context.GetOrAddTable(tableId);
            table.AddNameUpdate(tableName);
            Field nameField;
            // The group is configured before it is passed back to SetSyncContext, so the layout is
            // set when it is added.
            ViewSettings uiGroup = table.AssociatedStorage.Storage.GetSyncContext();
            uiGroup.Layout = groupLayout;
            table.AssociatedStorage.Storage.SetSyncContext(uiGroup);
            nameField = table.GetOrAddField(nameFieldId);
            nameField.AddNameUpdate(nameFieldName);
            nameField.AddFieldDefinitionUpdate(new FieldDefinition_Text(FieldDefinitionOptions.Mandatory | FieldDefinitionOptions.Unique));
            CymeNex.Design.View.View view = new CymeNex.Design.View.View(table);
            view.Name = table.Name;
            view.AddColumn(new CymeNex.Design.View.ViewColumn(nameField, true));
            table.AssociatedStorage.WriteView(view);
            // The group is set to the string-table name, and the new view's ID is registered under
            // that same name.
            table.AssociatedStorage.Group = StringTable.GetString(9954);
            table.AssociatedStorage.SetIdByName(StringTable.GetString(9954), view.Id);
            CymeNex.Design.Form.Form form = new CymeNex.Design.Form.Form(table);
            // The form's only group is titled after the name field and holds that field at width
            // 12.
            form.AddGroup(nameFieldName).AddField(nameField.Id).Size = 12;
            table.AssociatedStorage.SaveForm(form);
            return table;
        }

        internal static Table CreateTableWithRows(DatabaseContext context, Guid tableId, string tableName, Guid nameFieldId, string nameFieldName, string groupLayout, string[] rowNames)
        {
            Table table = CreateTable(context, tableId, tableName, nameFieldId, nameFieldName, groupLayout);
            Field nameField = table.GetTableField(nameFieldId);
            // A null array and an empty array both leave the table without added rows.
            if (rowNames != null)
            {
                foreach (string rowName in rowNames)
                {
                    // Each name gets its own AddRow call, and its value update gets a fresh GUID.
                    table.AddRow().ApplyValueUpdate(nameField, Guid.NewGuid(), DateTime.UtcNow, rowName);
                }
            }
            return table;
        }

        internal static Field AddField2(Table table, Guid fieldId, FieldDefinition definition, string name, string description)
        {
            // The field is fetched or added by its GUID, then updated in the order name,
            // description, definition.
            Field field = table.GetOrAddField(fieldId);
            field.AddNameUpdate(name);
            field.AddDescriptionUpdate(description);
            field.AddFieldDefinitionUpdate(definition);
            return field;
        }

        internal static void AddReferenceField(DatabaseContext context, Table table, Guid fieldId, Guid targetTableId, string name, string description, FieldDefinitionOptions options = FieldDefinitionOptions.None)
        {
            // The target is fetched with GetTable rather than GetOrAddTable, so it has to be
            // created before this call. Both field arguments are null, and nothing is returned.
            Table targetTable = context.GetTable(targetTableId);
            AddField2(table, fieldId, new FieldDefinition_Reference(targetTable, null, null, options), name, description);
        }

        internal static Field AddLookupField(DatabaseContext context, Table table, Guid fieldId, Guid targetTableId, Guid displayFieldId, string name, string description, FieldDefinitionOptions options = FieldDefinitionOptions.None)
        {
            Table targetTable = context.GetTable(targetTableId);
            // Works like AddReferenceField, but passes the target's displayFieldId field as the
            // first field and returns the new field.
            return AddField2(table, fieldId, new FieldDefinition_Reference(targetTable, targetTable.GetTableField(displayFieldId), null, options), name, description);
        }

        internal static Field AddCompositeReferenceField(DatabaseContext context, Table table, Guid fieldId, Guid targetTableId, Guid displayFieldId, Guid secondFieldId, string name, string description, FieldDefinitionOptions options = FieldDefinitionOptions.None)
        {
            Table targetTable = context.GetTable(targetTableId);
            // Passes a second field of the target as well, after the display field.
            return AddField2(table, fieldId, new FieldDefinition_Reference(targetTable, targetTable.GetTableField(displayFieldId), targetTable.GetTableField(secondFieldId), options), name, description);
        }
    }
}
