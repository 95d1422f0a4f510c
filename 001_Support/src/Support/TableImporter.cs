/*
 * Copies rows from a DataTable shaped like CsvTableLoader output, where column 0 is the row
 * number, into a target Table, using one field id per data column. Static helpers offer the list
 * of fields a column can be mapped to and guess a match from a header row. The constructor checks
 * the mapping and start row. RunImport is shared by Preview and Import. It walks rows from
 * StartRow, skips blank ones, repeats a row by the optional virtual quantity column, parses text
 * fields through their stored definitions and collects per-cell messages. A real import then
 * stamps each added row with the import start time.
 */
using System;
using System.Data;
using System.Collections.Generic;

using CymeNex;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DatabaseTemplate;
using CymeNex.DatabaseTemplate.Base;
using CymeNex.Import;

namespace Support
{
    class TableImporter
    {
        /// <summary>
        /// A virtual field that is never stored in the table; a column mapped to it sets how many
        /// copies of its row are added.
        /// </summary>
        internal static readonly Guid QuantityFieldId = new Guid(StringTable.GetString(27969));
        static readonly string QuantityFieldName = StringTable.GetString(28012);

        DataTable sourceTable;
        /// <summary>
        /// Entry i is the field for data column i+1; Guid.Empty marks a column that is not
        /// imported.
        /// </summary>
        List<Guid> columnFieldIds;
        int startRow;
        internal int StartRow {
            get { return startRow; }
            private set { startRow = value;  }
        }
        Table table;

        public class ImportException : Exception
        {
            public ImportException(string message, Exception inner)
                : base(message, inner)
            {
            }
        }

        public static IReadOnlyList<IdentifierListItem> FindMatchingFieldId(Table targetTable, DataTable data, 
            int columnIndex, string headerRowText, out Guid matchedFieldId)
        {
            return FindMatchingFieldIdWithDefault(targetTable, data, columnIndex, headerRowText, Guid.Empty, out matchedFieldId);
        }

        public static IReadOnlyList<CymeNex.Database.IdentifierListItem> FindMatchingFieldIdWithDefault(Table targetTable,
            DataTable data, 
            int columnIndex, string headerRowText, Guid currentFieldId, out Guid matchedFieldId)
        {
            return BuildFieldMatchList(ImportProvider, targetTable, data, columnIndex, headerRowText, currentFieldId, out matchedFieldId);
        }

        /// <summary>
        /// The list starts with an empty "no field" entry, followed by text-stored table fields and
        /// the helper's import fields, then sorted. The column's cell in the 1-based header row is
        /// trimmed and upper-cased and compared with each item name. For example " name " matches
        /// an item called "Name".
        /// </summary>
        internal static IReadOnlyList<CymeNex.Database.IdentifierListItem> BuildFieldMatchList(IImportHelper helper,
            Table targetTable, DataTable data, 
            int columnIndex, string headerRowText, Guid currentFieldId, out Guid matchedFieldId)
        {
            var items = new List<IdentifierListItem>();
            items.Add(new IdentifierListItem(Guid.Empty, ""));
            var fieldList = targetTable.GetTableFieldList();
            matchedFieldId = Guid.Empty;

            int headerRow;
            bool hasHeaderRow = int.TryParse(headerRowText, out headerRow);
            var header = "";
            if (hasHeaderRow)
            {
                // A header row text that is not a number, or a row or column out of range, leaves
                // header empty, so only currentFieldId can produce a match.
                if ((columnIndex >= 0 && columnIndex < data.Columns.Count) && (headerRow >= 1 && headerRow <= data.Rows.Count))
                {
                    // The cast needs a string cell; CsvTableLoader replaces every DBNull with an
                    // empty string.
                    header = ((string)data.Rows[headerRow - 1][columnIndex]).Trim().ToUpper();
                }
            }

            foreach (IdentifierListItem fieldItem in fieldList)
            {
                if (targetTable.GetTableField(fieldItem.Id).FieldDefinition.IsStoredAsText)
                {
                    items.Add(new IdentifierListItem(fieldItem.Id, fieldItem.Name));
                }
            }

            foreach (ImportHelpImportFieldListItem importField in helper.ImportFields)
            {
                items.Add(new IdentifierListItem(importField.FieldId, importField.Name));
            }

            items.Sort();

            // The loop does not stop at the first hit, so the last match in sorted order wins. A
            // header match sorted after the currentFieldId item overrides it, and Guid.Empty as
            // currentFieldId matches the blank first entry.
            foreach (IdentifierListItem item in items)
            {
                if (item.Id == currentFieldId)
                {
                    matchedFieldId = item.Id;
                }
                else if ((item.Name.Trim().ToUpper() == header) && (header != ""))
                {
                    matchedFieldId = item.Id;
                }
            }

            return items;
        }

        public TableImporter(DataTable data, List<Guid> fieldIds, string startRowText, Table targetTable)
        {
            if (data == null)
            {
                throw new System.ApplicationException(StringTable.GetString(29631));
            }
            if (data.Rows.Count == 0)
            {
                throw new ReportDisabledException(StringTable.GetString(28764));
            }
            // At least the row-number column plus one data column is needed.
            if (data.Columns.Count < 2)
            {
                throw new ReportDisabledException(StringTable.GetString(28786));
            }
            // Exactly one field id per data column, excluding the row-number column.
            if ((data.Columns.Count - 1) != fieldIds.Count)
            {
                throw new System.ApplicationException(StringTable.GetString(28696));
            }

            sourceTable = data;

            // Besides counting, this rejects unique fields, fields mapped twice and unknown ids,
            // so it must run before the mapping is stored.
            if (CountMappedFields(fieldIds, targetTable) == 0)
            {
                throw new ReportDisabledException(StringTable.GetString(28910));
            }

            columnFieldIds = fieldIds;

            // The start row is 1-based and must lie within the data; with 10 rows, "3" starts at
            // index 2, while "0", "11" or "abc" each throw.
            int firstRow;
            if (int.TryParse(startRowText, out firstRow))
            {
                if (firstRow <= 0)
                {
                    throw new ReportDisabledException(StringTable.GetString(29137));
                }
                if (firstRow > data.Rows.Count)
                {
                    throw new ReportDisabledException(StringTable.GetString(29158) + data.Rows.Count.ToString() + StringTable.GetString(29099));
                }
                StartRow = firstRow;
            }
            else
            {
                throw new ReportDisabledException(StringTable.GetString(29096));
            }

            table = targetTable;
        }

        public bool AllColumnsMapped
        {
            get
            {
                // Returns true only when no column is left as Guid.Empty; an empty list also gives
                // true.
                foreach (var g in columnFieldIds)
                {
                    if (g == Guid.Empty)
                    {
                        return false; //did not find a matching CymeNex.Database.Field
                    }
                }

                return true;
            }
        }

        public uint Preview(out IReadOnlyList<string> messages, out string summary)
        {
            // Runs the same loop without creating rows; the count includes quantity copies, and
            // the summary depends only on whether any messages were produced.
            uint count = RunImport(DateTime.UtcNow, out messages, true);

            if (messages.Count == 0)
            {
                summary = StringTable.GetString(28278);
                return count;
            }

            summary = StringTable.GetString(28221);
            return count;
        }

        public uint Import(out IReadOnlyList<string> messages)
        {
            return ImportAt(DateTime.UtcNow, out messages);
        }

        /// <summary>
        /// importStarted is the value later written into the import-started field of each added
        /// row.
        /// </summary>
        internal uint ImportAt(DateTime importStarted, out IReadOnlyList<string> messages)
        {
            return RunImport(importStarted, out messages, false);
        }

        uint RunImport(DateTime importStarted, out IReadOnlyList<string> messages, bool previewOnly)
        {
            uint count = 0;
            var messageList = new List<string>();
            var addedRows = new List<Row>();
            // r is a 0-based row index, while StartRow is 1-based.
            for (int r = (StartRow - 1); r < sourceTable.Rows.Count; r++)
            {
                try
                {
                    DataRow dataRow = sourceTable.Rows[r];
                    // Blank rows add nothing and are not counted.
                    if (!HasInput(dataRow))
                    {
                        continue; //this row is blank
                    }

                    // A zero quantity adds no copies; a missing quantity column gives 1.
                    int quantity = GetRowQuantity(r, dataRow, messageList);

                    for (int s = 0; s < quantity; s++)
                    {
                        Row row = null;
                        if (!previewOnly)
                        {
                            // Rows are only created for a real import; in preview row stays null,
                            // and every write below is guarded by previewOnly.
                            row = table.GetOrAddRow(Guid.NewGuid());
                            addedRows.Add(row);
                        }

                        // Every table field is visited, mapped or not; unmapped text fields parse
                        // an empty string, and their parse errors are not reported because there
                        // is no column to point to.
                        foreach (Field field in table.GetTableFields(false))
                        {
                            int? column = new int?();
                            {
                                int index = columnFieldIds.IndexOf(field.Id);
                                if (index >= 0)
                                {
                                    // Adding 1 skips the row-number column in the data table.
                                    column = (index + 1);
                                }
                            }

                            try
                            {
                                if (field.FieldDefinition.IsStoredAsText && !IsQuantityField(field.Id))
                                {
                                    string text = "";
                                    if (column.HasValue)
                                    {
                                        text = (string)dataRow[column.Value];
                                        text = text.Trim();
                                    }

                                    // Special fields that return true have already been handled,
                                    // so normal parsing is skipped for them.
                                    if (!HandleSpecialField(field.Id, text, r, column, row, previewOnly, messageList))
                                    {
                                        string storedValue;
                                        string error;
                                        if (field.StoredDefinition.TryParseValue(text, out storedValue, out error, previewOnly))
                                        {
                                            if (!previewOnly)
                                            {
                                                // An empty parsed value writes nothing to the new
                                                // row.
                                                if (storedValue != "")
                                                {
                                                    row.ApplyValueUpdate(field, Guid.NewGuid(), DateTime.UtcNow, storedValue);
                                                }
                                            }
                                        }

                                        if (column.HasValue)
                                        {
                                            if (error != "")
                                            {
                                                AddFieldMessage(r, column.Value, error, text, field, messageList);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // This exception is caught by the row-level handler below and
                                // wrapped again, so the final message carries both the column and
                                // the 1-based row number.
                                throw new TableImporter.ImportException(StringTable.GetString(28308) + column.ToString() + StringTable.GetString(16094) + exc.Message, exc);
                            }
                        }

                        count += 1;
                    }
                }
                catch (Exception exc2)
                {
                    throw new TableImporter.ImportException(StringTable.GetString(28315) + (r + 1).ToString() + StringTable.GetString(16094) + exc2.Message, exc2);
                }
            }

            const int ImportStartedDelaySeconds = 2;
            if (!previewOnly)
            {
                // Post-import updates are stamped two seconds after now, later than the values
                // written in the loop with DateTime.UtcNow.
                DateTime updateTime = DateTime.UtcNow.AddSeconds(ImportStartedDelaySeconds);
                Field importStartedField;
                // When the table has no import-started field, one is obtained from
                // DatabaseTemplate.ConfigureField with a new id.
                if(!table.HasFieldOfType<FieldDefinitionSystem_DateTime_ImportStarted>())
                {
                    importStartedField = DatabaseTemplate.ConfigureField(table, Guid.NewGuid());
                }
                else
                {
                    importStartedField = table.GetFieldOfType<FieldDefinitionSystem_DateTime_ImportStarted>();
                }

                foreach (Row row in addedRows)
                {
                    var dateFinishedId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_DateFinished;
                    var builtId = DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Built;
                    // The built checkbox is set only when both collection fields exist, built is a
                    // checkbox, and the row already has a date-finished value.
                    if (table.DoesTableFieldExist(dateFinishedId) && table.DoesTableFieldExist(builtId))
                    {
                        //mark as needing rebuild
                        if ((table.GetTableField(builtId).FieldDefinition is FieldDefinition_CheckBox) &&
                            (row.Values[dateFinishedId].StoredValueLatest != ""))
                        {
                            row.ApplyValueUpdate(table.GetTableField(builtId), Guid.NewGuid(), updateTime, FieldDefinition_CheckBox.StoredValueFromBool(true));
                        }
                    }

                    row.ApplyValueUpdate(importStartedField, Guid.NewGuid(), updateTime,
                        FieldDefinition_DateTime.FormatDateTime(importStarted));
                }
            }

            messages = messageList;
            return count;
        }

        /// <summary>
        /// Quantity mappings count without a table lookup. Any other non-empty id must be a field
        /// of the target table that is not unique and appears once; otherwise it throws. Unmapped
        /// columns are not counted.
        /// </summary>
        int CountMappedFields(IReadOnlyList<Guid> fieldIds, Table targetTable)
        {
            var v = 0;

            foreach (var g in fieldIds)
            {
                if (g != Guid.Empty)
                {
                    if (IsQuantityField(g))
                    {
                        v += 1; //our virtual field has input
                    }
                    else if (targetTable.DoesTableFieldExist(g))
                    {
                        Field field = targetTable.GetTableField(g);
                        if (field.StoredDefinition.IsUnique)
                        {
                            throw new ReportDisabledException(StringTable.GetString(28300) + field.Name + StringTable.GetString(28324));
                        }
                        if (CountOccurrences(fieldIds, g) > 1)
                        {
                            throw new ReportDisabledException(StringTable.GetString(28598) + field.Name + StringTable.GetString(28592));
                        }
                        v += 1;
                    }
                    else
                    {
                        throw new System.ApplicationException(StringTable.GetString(27670)
                            + g.ToString() + StringTable.GetString(27676));
                    }
                }
            }

            return v;
        }

        bool IsQuantityField(Guid fieldId)
        {
            return fieldId == QuantityFieldId;
        }

        /// <summary>
        /// Looks for a column mapped to the quantity field. A positive number is returned as is.
        /// Zero adds a message and returns 0. A negative or non-numeric value adds a message and
        /// the scan goes on, ending at the default of 1. For example "3" gives 3 copies, while "-2"
        /// gives a message and 1 copy.
        /// </summary>
        int GetRowQuantity(int rowIndex, DataRow dataRow, List<string> messages)
        {
            for (int r = 1; r < sourceTable.Columns.Count; r++)
            {
                int fieldIndex = (r - 1);
                if(columnFieldIds[fieldIndex] == QuantityFieldId)
                {
                    //This is the special virtual field Row Count

                    string text = (string)dataRow[r];
                    int quantity;
                    if (Int32.TryParse(text, out quantity))
                    {
                        if (quantity > 0)
                        {
                            return quantity;
                        }
                        else if (quantity == 0)
                        {
                            AddMessage(rowIndex, r, StringTable.GetString(27710), text, QuantityFieldName, messages);
                            return quantity;
                        }
                    }
                        
                    AddMessage(rowIndex, r, StringTable.GetString(27845), text, QuantityFieldName, messages);
                }
            }

            return 1;
        }

        int CountOccurrences(IReadOnlyList<Guid> fieldIds, Guid fieldId)
        {
            int v = 0;

            foreach (Guid g in fieldIds)
            {
                if (fieldId == g)
                {
                    v += 1;
                }
            }

            return v;
        }

        /// <summary>
        /// A row has input when any mapped column holds non-whitespace text; text in unmapped
        /// columns is ignored.
        /// </summary>
        bool HasInput(DataRow dataRow)
        {
            for (int r = 1; r < sourceTable.Columns.Count; r++)
            {
                int fieldIndex = (r - 1);
                string text = (string)dataRow[r];

                if (columnFieldIds[fieldIndex] == Guid.Empty)
                {
                    continue; //not an input field
                }
                
                if (text.Trim() == "")
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        void AddFieldMessage(int rowIndex, int column, string message, string value, Field field, List<string> messages)
        {
            AddMessage(rowIndex, column, message, value, field.Name, messages);
        }

        void AddMessage(int rowIndex, int column, string message, string value, string fieldName, List<string> messages)
        {
            // The row is shown 1-based, and data column 1 maps to "A", matching CsvTableLoader's
            // names. For example rowIndex 4 and column 3 read as row 5, column C.
            string rowText = (rowIndex + 1).ToString();
            string columnText = System.Convert.ToChar(65 + (column - 1)).ToString(); //excel-esque
            string text = StringTable.GetString(27882) + rowText + StringTable.GetString(27797) + columnText +
                StringTable.GetString(27806) + fieldName + StringTable.GetString(8596) + message + StringTable.GetString(27803) + value + StringTable.GetString(27789);
            messages.Add(text);
        }

        /// <summary>
        /// Returns true when the value has been dealt with here. An empty accessory type is simply
        /// skipped, while other accessory text parses normally. Status and acquisition type fall
        /// back to a default referenced row when the text matches none.
        /// </summary>
        bool HandleSpecialField(Guid fieldId, string text, int rowIndex, int? column, Row row, bool previewOnly, List<string> messages)
        {
            if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_AccessoryType)
            {
                if (text == "")
                {
                    return true;
                }

                return false;
            }

            if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status)
            {
                return ApplyDefaultReference(fieldId, text, rowIndex, column, row, previewOnly, messages, SampleDatabaseBuilder.SecondRowId, StringTable.GetString(27786));
            }

            return (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_AcquisitionType
                ? ApplyDefaultReference(fieldId, text, rowIndex, column, row, previewOnly, messages, SampleTableBuilder.SecondRowId, StringTable.GetString(27822))
                : false);
        }

        /// <summary>
        /// Returns false, so normal parsing runs, when the field is not a reference field or the
        /// text matches a referenced row's display value. Otherwise it writes the default row
        /// reference (real import only), adds a message if the column is mapped, and returns true.
        /// </summary>
        bool ApplyDefaultReference(Guid fieldId, string text, int rowIndex, int? column, Row row, bool previewOnly, List<string> messages, Guid defaultRowId, string message)
        {
            Field field = table.GetTableField(fieldId);
            var definition = field.FieldDefinition as FieldDefinition_Reference;
            if (definition == null)
            {
                return false;
            }
            if (definition.FindRowByDisplayValue(text) != null)
            {
                return false;
            }
            if (!previewOnly)
            {
                row.ApplyValueUpdate(field, Guid.NewGuid(), DateTime.UtcNow,
                    FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(defaultRowId));
            }
            if (column.HasValue)
            {
                AddFieldMessage(rowIndex, column.Value, message, text, field, messages);
            }
            return true;
        }

        internal static IImportHelper ImportProvider
        {
            get
            {
                // A new provider is created on each access.
                return new DefaultImportProvider();
            }
        }

        class DefaultImportProvider : IImportHelper
        {
            /// <summary>
            /// Returns help text for four collection fields and null for all others, or when the
            /// status or acquisition field is not a reference field.
            /// </summary>
            public string GetImportValue(Table table, Guid fieldId)
            {
                if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_AccessoryType)
                {
                    return StringTable.GetString(27932);
                }
                else if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status)
                {
                    var statusDefinition = table.GetTableField(fieldId).FieldDefinition as FieldDefinition_Reference;
                    if (statusDefinition == null)
                    {
                        return null;
                    }
                    return StringTable.GetString(27936) + FormatValueList(statusDefinition)
                        + StringTable.GetString(28149);
                }
                else if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_AcquisitionType)
                {
                    var acquisitionDefinition = table.GetTableField(fieldId).FieldDefinition as FieldDefinition_Reference;
                    if (acquisitionDefinition == null)
                    {
                        return null;
                    }
                    return StringTable.GetString(28047) + FormatValueList(acquisitionDefinition)
                        + StringTable.GetString(27216);
                }
                else if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Built)
                {
                    Field field = table.GetTableField(fieldId);
                    // Reuses the list item's notes building to format the built field's two
                    // descriptions before the extra suffix.
                    ImportHelpImportFieldListItem item = new ImportHelpImportFieldListItem(fieldId, field.Name, field.FieldDefinition.DescriptionForImport, field.Description);
                    return item.Notes + StringTable.GetString(27241);
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Each display value whose stored value is non-empty is wrapped in the same
            /// string-table delimiter on both sides, and values are joined with a separator;
            /// entries with an empty stored value are skipped.
            /// </summary>
            string FormatValueList(FieldDefinition_Reference definition)
            {
                string v = "";

                foreach (ValueListItem d in definition.GetValueListItems(""))
                {
                    if (d.StoredValue != "")
                    {
                        if(v != "")
                        {
                            v += StringTable.GetString(27358);
                        }
                        v += StringTable.GetString(15798) + d.DisplayValue + StringTable.GetString(15798);
                    }
                }

                return v;
            }

            public IReadOnlyList<ImportHelpImportFieldListItem> ImportFields2
            {
                get
                {
                    // The only import field offered is the virtual quantity field, so
                    // BuildFieldMatchList always lists it as a choice.
                    return new List<ImportHelpImportFieldListItem>
                    {
                        new ImportHelpImportFieldListItem(QuantityFieldId, QuantityFieldName,
                        StringTable.GetString(27355), "")
                    };
                }
            }

            IReadOnlyList<ImportHelpImportFieldListItem> IImportHelper.ImportFields
            {
                get
                {
                    return ImportFields2;
                }
            }

            public bool HasImportMapping(Guid fieldId)
            {
                if(fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status ||
                    fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_DisposedDate ||
                    fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_DisposedToTrader ||
                    fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_AmountReceived ||
                    fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_ShippingPaidDisposal)
                {
                    return true; //protect from accidental user import 
                }

                return false;
            }

            public string GetImportFieldName(Guid fieldId)
            {
                // Only the status field has its own import name; every other field gets null.
                if(fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status)
                {
                    return StringTable.GetString(26689);
                }

                return null;
            }

            public string GetImportFieldType(Guid fieldId)
            {
                // Likewise only the status field has an import type.
                if (fieldId == DatabaseTemplate_Collection_Base.FieldId_CollectionItems_Status)
                {
                    return StringTable.GetString(26847);
                }

                return null;
            }
        }
    }
}
