/*
 * Sorts the fields an import can fill into named groups for the import help document. Text-stored
 * fields of the table's form and the helper's custom fields are each placed in one of two groups,
 * depending on whether the helper reports a mapping for them. Only groups that received fields are
 * returned. When there are no candidate fields at all, a single group with one placeholder entry
 * is returned instead, so callers always get at least one group to render.
 */
using CymeNex;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Design.View;
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Import;

namespace Support
{
    internal class ImportFieldCollector
    {
        private Table table;
  
        public ImportFieldCollector (Table table)
        {
            this.table = table;
        }

        public IReadOnlyList<ImportContext> GetFieldGroups (IImportHelper helper)
        {
            
            var textFields = new List<Field>();
            // The GetAllFields(true) result is filtered to fields whose definition is stored as
            // text; other field kinds are left out of the help entirely.
            foreach (Field field in table.AssociatedStorage.LoadForm().GetAllFields(true))
            {
                if (field.FieldDefinition.IsStoredAsText)
                    textFields.Add(field);
            }
            IReadOnlyList<ImportHelpImportFieldListItem> customFields = helper.ImportFields;

            // If there are no fields in the selected Database used for importing, no fields can be mapped.
            if ((textFields.Count == 0) && (customFields.Count == 0))
            {
                var emptyGroups = new List<ImportContext>();
                var emptyGroup = new ImportContext(StringTable.GetString(19066));
                emptyGroups.Add(emptyGroup);
                // The placeholder entry uses Guid.Empty as its id and empty strings for its last
                // two values.
                emptyGroup.AddField(new ImportHelpImportFieldListItem(Guid.Empty, StringTable.GetString(19055), "", ""));
                return emptyGroups;
            }

            {
                var requiredGroup = new ImportContext(StringTable.GetString(19186));
                {
                    var optionalGroup = new ImportContext(StringTable.GetString(19194));
                    
                    foreach (Field field in textFields)
                    {
                        ImportHelpImportFieldListItem item;
                        // A non-null import value from the helper replaces the definition's import
                        // description, and the field description is then left empty in the entry.
                        string importValue = helper.GetImportValue(table, field.Id);
                        if (importValue == null)
                            item = new ImportHelpImportFieldListItem(field.Id, field.Name, field.FieldDefinition.DescriptionForImport, field.Description);
                        else
                            item = new ImportHelpImportFieldListItem(field.Id, field.Name, importValue, "");
                        // Fields the helper reports a mapping for go to optionalGroup and all
                        // others to requiredGroup, so each field lands in exactly one group.
                        if (helper.HasImportMapping(field.Id))
                            optionalGroup.AddField(item);
                        else
                            requiredGroup.AddField(item);
                      
                        // Messages are attached regardless of where the field was placed. A
                        // message added to a group that ends up with no fields is not returned,
                        // because that group is dropped below.
                        if (helper.GetImportFieldName(field.Id) != null)
                        {
                            requiredGroup.AddMessage(helper.GetImportFieldName(field.Id));
                        }

                        if (helper.GetImportFieldType(field.Id) != null)
                        {
                            optionalGroup.AddMessage(helper.GetImportFieldType(field.Id));
                        }
                    }
                    foreach (ImportHelpImportFieldListItem customField in customFields)
                    {
                        if (helper.HasImportMapping(customField.FieldId))
                            optionalGroup.AddField(customField);
                        else
                            requiredGroup.AddField(customField);
                    }

                    {
                        var groups = new List<ImportContext>();
                        // Example: three text fields with one mapped give two entries in
                        // requiredGroup and one in optionalGroup, so both groups are returned and
                        // requiredGroup gets the replacement source name. With no mapped fields,
                        // requiredGroup keeps its original name and is returned alone.
                        if (requiredGroup.Fields.Count > 0)
                        {
                            if (optionalGroup.Fields.Count > 0)
                            {
                                requiredGroup.SourceName = StringTable.GetString(19177);
                            }
                            groups.Add(requiredGroup);
                        }
                        if (optionalGroup.Fields.Count > 0)
                        {
                            groups.Add(optionalGroup);
                        }
                        return groups;
                    }
                }
            }
        }
    }
}
