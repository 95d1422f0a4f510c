/*
 * Saves a view report as an XML file in the application's log storage and keeps the file path,
 * view name and generation time for the caller. The registration check is bypassed, so the file is
 * also written for unlinked databases, with ReportBuilder's placeholder rows and replaced totals.
 */
using CymeNex.Database;
using CymeNex.Design.View;
using System;
using System.Text;

namespace Support
{
    internal class ViewExportService
    {
        private string filePath;
        private string viewName;
        private DateTime generatedAt;

        public ViewExportService()
        {
        }

        // Returns the number of rows written
        public int ExportView(CymeNex.Design.View.View view, SortOptions options)
        {
            GeneratedAt = DateTime.Now;
            
            var reportWriter = new XmlReportWriter(GeneratedAt);
            // The file name is a fixed prefix, the view id formatted with a table entry, and a
            // fixed suffix, so exporting the same view again targets the same name.
            string fileName = StringTable.GetString(18285) + view.Id.ToString(StringTable.GetString(8457)) + StringTable.GetString(29621);
            // FilePath is set before writing, but ViewName is set only after the stream is
            // disposed. A failure during writing therefore leaves ViewName from any earlier
            // export.
            FilePath = AppContext.Instance.LogStorage.ResolvePath(StringTable.GetString(30291)) + fileName;
            int count;
            using (System.IO.StreamWriter streamWriter = AppContext.Instance.LogStorage.CreateTextWriter(StringTable.GetString(30291), fileName))
            {
                count = reportWriter.WriteReportTo(streamWriter, view, options, false);
            }
            ViewName = reportWriter.GetViewName(view);
            return count;
        }

        public string FilePath
        {
            get { return filePath; }
            private set { filePath = value; }
        }

        public string ViewName
        {
            get { return viewName; }
            private set { viewName = value; }
        }

        internal DateTime GeneratedAt
        {
            get { return generatedAt; }
            private set { generatedAt = value; }
        }
    }
}
