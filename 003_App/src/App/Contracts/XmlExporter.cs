/*
 * Writes a table to an XML file in the log storage's temp directory and records the file's full
 * path in ExportPath. Export passes the table importer's provider to ExportToFile. ExportToFile
 * builds the file name from two string-table pieces around the table id and hands an XML row
 * writer to the record exporter.
 */
using Support;
using IRecordSource = Support.IImportHelper;
using MigrationTable = CymeNex.Database.Table;
using RecordExporter = Support.ImportHelpWriter;
using XmlRecordWriter = Support.XmlRowWriter;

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
            ExportToFile(db, Support.TableImporter.ImportProvider);
        }

        internal void ExportToFile(MigrationTable aKitbase, IRecordSource settings)
        {
            // The "D" format gives the hyphenated GUID form, such as
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301, which sits between the two string-table
            // pieces.
            var fileName = StringTable.GetString(29569) + aKitbase.Id.ToString("D") + StringTable.GetString(29621);
            // ExportPath is set before writing starts, so it holds the path even if writing later
            // fails.
            ExportPath = AppContext.Instance.LogStorage.ResolvePath(TEMPORARY_DIRECTORY_NAME) + fileName;

            using (var streamWriter = AppContext.Instance.LogStorage.CreateTextWriter(TEMPORARY_DIRECTORY_NAME, fileName))
            {
                using (var xmlWriter = XmlRecordWriter.CreateXmlWriter(streamWriter))
                {
                    XmlRecordWriter xmlWrapper = new XmlRecordWriter(xmlWriter);
                    var database = new RecordExporter();
                    database.WriteImportHelp(aKitbase, settings, xmlWrapper);
                    // Flushes and closes explicitly before the using blocks dispose the writers.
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
