namespace App.Contracts
{
    internal class XmlExporter
    {
        const string TEMPORARY_DIRECTORY_NAME = "temp";

        private string mExportPath;

        public XmlExporter()
        {
        }

        public void Export(MigrationTable db)
        {
            ExportToFile(db, ExportSettings.Instance);
        }

        internal void ExportToFile(MigrationTable aKitbase, IRecordSource settings)
        {
            var fileName = CymeNex.Common.Resources.DATABASE_FILE_PREFIX + aKitbase.DatabaseId.ToString("D") + CymeNex.Common.Resources.ZIP_FILE_NAME_SUFFIX;
            // ExportPath is set before writing, so it is available even if the export throws.
            ExportPath = FileSystem.GetApplicationDataSubdirectory(TEMPORARY_DIRECTORY_NAME) + fileName;

            using (var streamWriter = FileSystem.CreateVacantTextFile(TEMPORARY_DIRECTORY_NAME, fileName))
            {
                using (var xmlWriter = XmlRecordWriter.Create(streamWriter))
                {
                    XmlRecordWriter xmlWrapper = new XmlRecordWriter(xmlWriter);
                    var database = new RecordExporter();
                    database.WriteDatabaseToXml(aKitbase, settings, xmlWrapper);
                    // Flushed before closing so that buffered XML reaches the file writer.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
        }

        public string ExportPath
        {
            get
            {
                return mExportPath;
            }
            private set
            {
                mExportPath = value;
            }
        }
    }
}
