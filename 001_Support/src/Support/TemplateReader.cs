/*
 * Replays a template text line by line, either to read only its header or to build a database.
 * Subclasses supply the text through OpenReader; ReadTemplate splits each line at tabs, takes the
 * key via GetCommandName and handles version and description lines itself. With a database, the
 * database settings, table settings, view and form lines each write their unescaped text to a
 * store writer chosen by the ids on the line, and any other line goes to ExecuteCommand inherited
 * from CommandApplier. Lines are applied strictly in file order, so DatabaseTemplateWriter's
 * ordering is what puts ids before their use.
 */
using System;
using System.IO;
using CymeNex.DatabaseTemplate.Base;

namespace Support
{
    public abstract class TemplateReader : CommandApplier
    {
        /// <summary>
        /// An open text reader.
        /// </summary>
        protected abstract TextReader OpenReader(bool forInsert);

        /// <summary>
        /// Reads the database template, writing the tables etc. to the provided database.
        /// </summary>
        internal void ReadInto(DatabaseContext database)
        {
            int majorVersion;
            int minorVersion;
            string description;
            ReadTemplate(out majorVersion, out minorVersion, out description, database);
        }

        /// <summary>
        /// Reads the database template, returning major and minor database numbers.
        /// </summary>
        internal void ReadTemplate(out int databaseVersionNumber, out int databaseMinorSubVersionNumber, out string databaseDescription, DatabaseContext database = null)
        {
            // int.MaxValue marks a version line that never appeared; a DatabaseTemplateFile built
            // from such a header fails the version check unless the application's major version is
            // itself int.MaxValue.
            databaseVersionNumber = int.MaxValue;
            databaseMinorSubVersionNumber = int.MaxValue;
            databaseDescription = "";

            // Passed on to OpenReader so a subclass can tell a header-only read from a full
            // insert.
            bool insertIntoDatabase = database != null;

            using (TextReader inFile = OpenReader(insertIntoDatabase))
            {
                string aLine = inFile.ReadLine();
                // ReadLine returns null at end of input; an empty file leaves all three outputs at
                // their defaults.
                while (aLine != null)
                {
                    // Split at tab-delimits.
                    string[] parts = aLine.Split('\t');

                    // Decipher the line prefix.
                    string command = GetCommandName(parts);

                    // Header keys are accepted in either mode wherever they appear; a later line
                    // with the same key replaces the earlier value.
                    if (command == TemplateKeys.MajorVersionKey)
                    {
                        databaseVersionNumber = ReadMajorVersion(parts);
                    }
                    else if (command == TemplateKeys.MinorVersionKey)
                    {
                        databaseMinorSubVersionNumber = ReadMinorVersion(parts);
                    }
                    else if (command == TemplateKeys.DescriptionKey)
                    {
                        databaseDescription = ReadDescription(parts);
                    }
                    else
                    {
                        // Header-only mode stops at the first line that is not a header key, and
                        // the using block still disposes the reader. This relies on the writer
                        // putting all three header lines first; a header line placed after data
                        // would never be seen.
                        if (database == null) return; // Version numbering only needed.

                        if (command == TemplateKeys.DatabaseSettingsKey)
                        {
                            ApplyDatabaseSettings(parts, database);
                        }
                        else if (command == TemplateKeys.TableSettingsKey)
                        {
                            ApplyTableSettings(parts, database);
                        }
                        else if (command == TemplateKeys.ViewKey)
                        {
                            ApplyView(parts, database);
                        }
                        else if (command == TemplateKeys.FormKey)
                        {
                            ApplyForm(parts, database);
                        }
                        else
                        {
                            // Anything not matched above, unknown keys included, is handed to the
                            // command applier as the whole raw line.
                            ExecuteCommand(aLine, database, null); // Data.
                        }
                    }

                    aLine = inFile.ReadLine();
                }
            }
        }

        /// <summary>
        /// The command to set the database's version number.
        /// </summary>
        private int ReadMajorVersion(string[] parts)
        {
            // The expected count is the key plus one value, as the writer lays out the line;
            // TemplateKeys.ParseInt throws InvalidCastException for text that is not a valid
            // integer.
            RequireArgumentCount(parts, 2, TemplateKeys.MajorVersionKey);
            return TemplateKeys.ParseInt(parts[1]);
        }

        /// <summary>
        /// The command to set the database's minor sub version number.
        /// </summary>
        private int ReadMinorVersion(string[] parts)
        {
            RequireArgumentCount(parts, 2, TemplateKeys.MinorVersionKey);
            return TemplateKeys.ParseInt(parts[1]);
        }

        /// <summary>
        /// The command to set the database's description.
        /// </summary>
        private string ReadDescription(string[] parts)
        {
            RequireArgumentCount(parts, 2, TemplateKeys.DescriptionKey);
            // Free-text values were escaped by the writer, so they are unescaped here; a raw tab
            // inside a value would already have split it into extra parts.
            return CommandFormat.UnescapeValue(parts[1]);
        }

        /// <summary>
        /// The command to set options for this database.
        /// </summary>
        private void ApplyDatabaseSettings(string[] parts, DatabaseContext database)
        {
            RequireArgumentCount(parts, 2, TemplateKeys.DatabaseSettingsKey);
            string value = CommandFormat.UnescapeValue(parts[1]);

            // The text rendered by DatabaseSettingsWriter on the writing side is passed to the
            // store's output writer unchanged.
            using (TextWriter writer = database.Store.OpenOutputWriter())
            {
                writer.Write(value);
                writer.Close();
            }
        }

        /// <summary>
        /// The command to set options for a table.
        /// </summary>
        private void ApplyTableSettings(string[] parts, DatabaseContext database)
        {
            RequireArgumentCount(parts, 3, TemplateKeys.TableSettingsKey);
            System.Guid tableId = CommandFormat.ParseGuid(parts[1]);
            string value = CommandFormat.UnescapeValue(parts[2]);

            using (TextWriter writer = database.Store.OpenItemWriter(tableId))
            {
                writer.Write(value);
                writer.Close();
            }
        }

        /// <summary>
        /// The command to set options for a view.
        /// </summary>
        private void ApplyView(string[] parts, DatabaseContext database)
        {
            // Four parts: key, table id, view id and view text, matching the writer's view line;
            // both ids must parse as Guids.
            RequireArgumentCount(parts, 4, TemplateKeys.ViewKey);
            System.Guid tableId = CommandFormat.ParseGuid(parts[1]);
            System.Guid viewId = CommandFormat.ParseGuid(parts[2]);
            string value = CommandFormat.UnescapeValue(parts[3]);

            using (TextWriter writer = database.Store.OpenLinkedWriter(tableId, viewId))
            {
                writer.Write(value);
                writer.Close();
            }
        }

        /// <summary>
        /// The command to set options for a form.
        /// </summary>
        private void ApplyForm(string[] parts, DatabaseContext database)
        {
            // Three parts: key, table id and form text; forms are keyed only by table, so a second
            // form line for the same table opens that table's writer again.
            RequireArgumentCount(parts, 3, TemplateKeys.FormKey);
            System.Guid tableId = CommandFormat.ParseGuid(parts[1]);
            string value = CommandFormat.UnescapeValue(parts[2]);

            using (TextWriter writer = database.Store.OpenLockedWriter(tableId))
            {
                writer.Write(value);
                writer.Close();
            }
        }
    }
}
