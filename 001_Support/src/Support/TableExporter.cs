/*
 * Writes the import help for a table as an XML file in the log storage folder. The file name is a
 * string-table prefix, the table id formatted with a string-table format, and a suffix.
 * ImportHelpWriter writes through an XmlRowWriter, and OutputPath keeps the full path of the last
 * file. Export uses TableImporter's default import provider.
 */
using System;
using System.Text;
using System.IO;

using CymeNex;
using CymeNex.Database;
using CymeNex.Import;

namespace Support
{
    class TableExporter
    {
        const string TempFolderName = "temp";
        string outputPath;

        public TableExporter()
        {
        }

        public void Export(Table table)
        {
            ExportToFile(table, TableImporter.ImportProvider);
        }

        internal void ExportToFile(Table table, IImportHelper helper)
        {
            var s = StringTable.GetString(29569) + table.Id.ToString(StringTable.GetString(8457)) + StringTable.GetString(29621);
            // OutputPath is set before the file is created, so it holds the target path even if
            // writing then fails.
            OutputPath = AppContext.Instance.LogStorage.ResolvePath(StringTable.GetString(30291)) + s;
            using (StreamWriter sw = AppContext.Instance.LogStorage.CreateTextWriter(StringTable.GetString(30291), s))
            {
                using (var xw = XmlRowWriter.CreateXmlWriter(sw))
                {
                    var rowWriter = new XmlRowWriter(xw);
                    var helpWriter = new ImportHelpWriter();
                    helpWriter.WriteImportHelp(table, helper, rowWriter);
                    // The XML writer is flushed and closed before the enclosing StreamWriter is
                    // disposed.
                    xw.Flush();
                    xw.Close();
                }
            }
        }

        public string OutputPath
        {
            get
            {
                return outputPath;
            }
            private set
            {
                outputPath = value;
            }
        }
    }
}
