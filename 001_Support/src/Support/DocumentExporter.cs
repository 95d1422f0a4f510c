using System.IO;

namespace Support
{
    /// <summary>
    /// Writes a whole database as text through the session's log writer and reports where it went.
    /// </summary>
    public class DocumentExporter
    {
        private DatabaseContext database;
        private ISyncSession session;
        private DatabaseDocumenter documenter;

        internal DocumentExporter(DatabaseContext database, ISyncSession session)
        {
            this.database = database;
            this.session = session;
            this.documenter = new DatabaseDocumenter(database);
        }

        // Interface

        /// <summary>
        /// Write a textual representation of the entire database and return the path of the file written.
        /// </summary>
        public string PathToDocumentationFile()
        {
            // The writer is disposed before OutputFilePath is read, so the text is flushed before the
            // path is handed back.
            using (TextWriter writer = this.session.OpenLogWriter())
            {
                this.documenter.WriteDocument(writer);
            }

            return this.session.OutputFilePath;
        }
        /// <summary>
        /// Export the entire database and return the file's path followed by the display name of a single table.
        /// </summary>
        public string PathToDocumentationFile(CymeNex.Database.Table table)
        {
            // The whole database is exported even though one table is named; only the returned
            // string refers to that table.
            return this.PathToDocumentationFile() + StringTable.GetString(14706) + this.documenter.GetTableDisplayName(table);
        }
    }
}
