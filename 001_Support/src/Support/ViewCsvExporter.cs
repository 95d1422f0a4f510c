/*
 * Writes a view's rows as delimited text: a heading line of field names, then one line per row,
 * with fields separated by the current culture's list separator. Each value is escaped and
 * enclosed between string table entries. Yes/no fields are the exception: they are written as one
 * of two fixed entries chosen from the stored value. Export is refused with
 * ReportDisabledException when the view's database is not linked.
 */
using CymeNex.Database;
using CymeNex.Design.View;
using System;
using System.Collections.Generic;
using System.Text;

namespace Support
{
    internal class ViewCsvExporter
    {
        private CymeNex.Design.View.View view;
        private string separator;

        public ViewCsvExporter (CymeNex.Design.View.View view)
        {
            this.view = view;
            // The separator depends on the culture, for example "," under en-US and ";" under many
            // European cultures, so the same view can produce different files on different
            // machines.
            Separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }

        // Writes the CSV to the TextWriter and returns the number of records written
        public int WriteCsv (System.IO.TextWriter writer, SortOptions options)
        {
            if (view.ParentTable.ParentDatabase.IsLinked == false)
                throw new ReportDisabledException(StringTable.GetString(19099));
            
            // All ViewColumns are written here, not the report column subset that ReportBuilder
            // uses.
            for (int column = 0; column < view.ViewColumns.Count; column++)
            {
                if (column > 0)
                    writer.Write(Separator);
                writer.Write(StringTable.GetString(8630) + EscapeCsv(view.ViewColumns[column].FieldName) + StringTable.GetString(8630));
            }
            writer.WriteLine();

            IReadOnlyList<CymeNex.Database.Row> rows = view.GetViewRows(options, null);
            foreach (Row row in rows)
            {
                for (int column = 0; column < view.ViewColumns.Count; column++)
                {
                    if (column > 0)
                        writer.Write(Separator);
                    ViewColumn viewColumn = view.ViewColumns[column];
                    if (viewColumn.Field.FieldDefinition.ValueAlignment == AccessFlags.YesNo)
                    {
                        // The yes/no test reads StoredValueLatest, while the other branches write
                        // EditValueLatest.
                        if (viewColumn.Field.FieldDefinition.IsTrue(row.Values[viewColumn.Field.Id].StoredValueLatest))
                            writer.Write(StringTable.GetString(19287));
                        else
                            writer.Write(StringTable.GetString(19282));
                    }
                    else if (viewColumn.Field.FieldDefinition.ValueAlignment == AccessFlags.Text)
                    {
                        // Text fields get a different opening entry from other fields but the same
                        // closing entry.
                        writer.Write(StringTable.GetString(19292) + EscapeCsv(row.Values[viewColumn.Field.Id].EditValueLatest) + StringTable.GetString(8630));
                    }
                    else
                    {
                        writer.Write(StringTable.GetString(8630) + EscapeCsv(row.Values[viewColumn.Field.Id].EditValueLatest) + StringTable.GetString(8630));
                    }
                    
                }
                writer.WriteLine();
            }
            // The returned count excludes the heading line.
            return rows.Count;
        }

        private string Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        private string EscapeCsv(string value)
        {
           // Replaces every occurrence of the entry used to enclose values with another entry; the
           // value is not otherwise altered.
           return value.Replace(StringTable.GetString(8630), StringTable.GetString(19289));
        }
    }
}
