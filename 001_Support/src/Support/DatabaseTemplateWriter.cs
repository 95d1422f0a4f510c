/*
 * Serializes a DatabaseContext into a line-based, tab-separated template that TemplateReader can
 * replay in order. WriteTemplateFile writes three header lines (major version, minor version,
 * description) first, then command lines through the nested StreamLineWriter for tables, fields,
 * field definitions and live rows, and finally keyed lines for database settings, table settings,
 * views and forms. The private text helpers render those settings, views and forms to strings,
 * which are escaped so each fits on one line after its key and ids. The header must come first
 * because the reader stops at the first other line when it only needs versions and description.
 */
using System;
using System.IO;
using System.Text;
using CymeNex.Database;
using CymeNex.Design.Form;
using CymeNex.Design.View;

namespace Support
{
    internal class DatabaseTemplateWriter
    {
        private DatabaseContext database;

        public DatabaseTemplateWriter(DatabaseContext database)
        {
            this.database = database;
        }

        public void WriteTemplateFile(string filename, int databaseVersionNumber, int databaseMinorSubVersionNumber)
        {
            // A StreamWriter on a path creates or overwrites the file, and the using block flushes
            // and closes it even if a later step throws, which leaves a partial file behind.
            using (StreamWriter outFile = new StreamWriter(filename))
            {
                outFile.WriteLine(TemplateKeys.MajorVersionKey + "\t" + TemplateKeys.IntToText(databaseVersionNumber));
                outFile.WriteLine(TemplateKeys.MinorVersionKey + "\t" + TemplateKeys.IntToText(databaseMinorSubVersionNumber));
                outFile.WriteLine(TemplateKeys.DescriptionKey + "\t" + CommandFormat.EscapeValue(database.Settings.Description));
                StreamLineWriter commandWriter = new StreamLineWriter(outFile);
                // First pass: for every table, its id and original name, then each field's id,
                // original name and description from GetTableFields(false). Every command gets a
                // new UpdateStamp made of a fresh Guid and the current UTC time.
                foreach (IdentifierListItem tableIdObj in database.ListTables())
                {
                    Table table = database.GetTable(tableIdObj.Id);
                    commandWriter.WriteDatabaseRemoval(table.Id);
                    commandWriter.WriteFieldTextValue(table.Id, new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), table.NameOriginal);
                    foreach (Field f in table.GetTableFields(false))
                    {
                        commandWriter.WriteFieldAddition(table.Id, f.Id);
                        commandWriter.WriteRowTextValue(table.Id, f.Id, new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), f.NameOriginal);
                        commandWriter.WriteRowTextUpdate(table.Id, f.Id, new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), f.Description);
                    }
                }
                // The second pass starts only after every table and field has been written, so
                // when the reader replays lines in order, each table and field id used below has
                // already appeared earlier in the file.
                foreach (IdentifierListItem tableIdObj in database.ListTables())
                {
                    Table table = database.GetTable(tableIdObj.Id);
                    foreach (Field f in table.GetTableFields(false))
                    {
                        commandWriter.WriteRecordFieldsUpdate(table.Id, f.Id, new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), f.FieldDefinition.FieldDefinitionTypeId, f.FieldDefinition.ParameterIdPairs);
                    }
                    // Deleted rows are skipped; a live row yields a line with its id followed by
                    // one line per field holding that field's latest stored value.
                    foreach (Row kvp in table.TableRows)
                    {
                        if (!kvp.IsDeleted)
                        {
                            commandWriter.WriteTableRemoval(table.Id, kvp.Id);
                            foreach (Field f in table.GetTableFields(false))
                            {
                                string value = kvp.Values[f.Id].StoredValueLatest;
                                commandWriter.WriteAttachmentTextSet(table.Id, kvp.Id, f.Id, new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), value);
                            }
                        }
                    }
                }
                // Settings, view and form lines follow all data lines and go straight to outFile
                // rather than through CommandWriter; the reader routes them to its Apply methods
                // by key.
                outFile.WriteLine(TemplateKeys.DatabaseSettingsKey + "\t" + CommandFormat.EscapeValue(DatabaseSettingsText)); // From text representation of database options.
                foreach (IdentifierListItem tableIdObj in database.ListTables())
                {
                    Table table = database.GetTable(tableIdObj.Id);
                    outFile.WriteLine(TemplateKeys.TableSettingsKey + "\t" + CommandFormat.FormatGuid(table.Id) + "\t" + CommandFormat.EscapeValue(TableSettingsText(table))); // From text representation of table settings, for this table.
                }
                foreach (IdentifierListItem tableIdObj in database.ListTables())
                {
                    Table table = database.GetTable(tableIdObj.Id);
                    // Views marked deleted are left out; each kept line carries both table and
                    // view id so the reader can store the text under the same pair.
                    foreach (Guid viewId in database.Store.ListIds(table.Id))
                    {
                        View view = table.AssociatedStorage.LoadView(viewId);
                        if (!view.IsDeleted)
                        {
                            outFile.WriteLine(TemplateKeys.ViewKey + "\t" + CommandFormat.FormatGuid(table.Id) + "\t" + CommandFormat.FormatGuid(viewId) + "\t" + CommandFormat.EscapeValue(ViewText(view))); // From text representation of view options.
                        }
                    }
                }
                foreach (IdentifierListItem tableIdObj in database.ListTables())
                {
                    Table table = database.GetTable(tableIdObj.Id);
                    // Tables without a form get no form line at all.
                    if (table.AssociatedStorage.HasForm)
                    {
                        outFile.WriteLine(TemplateKeys.FormKey + "\t" + CommandFormat.FormatGuid(table.Id) + "\t" + CommandFormat.EscapeValue(FormText(table))); // From text representation of form options.
                    }
                }
            }
        }

        private string DatabaseSettingsText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // ToString runs before the using block disposes the writer, so the returned text
                // is complete; the other text helpers follow the same pattern.
                using (StringWriter writer = new StringWriter(sb))
                {
                    DatabaseSettingsWriter settingsWriter = new DatabaseSettingsWriter(database.Settings);
                    settingsWriter.Write(writer);
                    return sb.ToString();
                }
            }
        }

        private string TableSettingsText(Table table)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                SyncSettingsWriter settingsWriter = new SyncSettingsWriter(new ViewStore(table, database.Store));
                settingsWriter.Save(writer);
                return sb.ToString();
            }
        }

        private string ViewText(View view)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                ViewXmlWriter viewWriter = new ViewXmlWriter(view);
                viewWriter.Write(writer);
                return sb.ToString();
            }
        }

        private string FormText(Table table)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                FormLayoutWriter formWriter = new FormLayoutWriter(table.AssociatedStorage.LoadForm());
                formWriter.Save(writer);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Adapts CommandWriter to the open file, so command lines and the direct WriteLine calls
        /// share one stream and stay in call order.
        /// </summary>
        private class StreamLineWriter : CommandWriter
        {
            private StreamWriter outFile;

            public StreamLineWriter(StreamWriter s)
            {
                outFile = s;
            }

            /// <summary>
            /// Writes the next chunk of data.
            /// </summary>
            protected override void WriteCommand(string text)
            {
                outFile.WriteLine(text);
            }
        }
    }
}
