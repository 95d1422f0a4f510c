/*
 * Loads a CSV file into an untyped DataTable of strings by reading records from CsvRecordReader
 * until it returns null. Column 0 holds each record's row number and gets a string-table name. The
 * remaining columns are named with spreadsheet-style letters. Records shorter than the widest one
 * are padded with empty strings, so no cell is left as DBNull.
 */
using System;
using System.IO;
using System.Data;
using System.Text;


namespace Support
{
    class CsvTableLoader
    {
        public DataTable LoadFile(string path)
        {
            // FileShare.ReadWrite lets the file be opened while another program still holds it
            // open for writing; the StreamReader falls back to Encoding.Default unless a byte
            // order mark says otherwise.
            using (var f = File.Open(path,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(f, Encoding.Default, true))
                {
                    return ReadTable(sr);
                }
            }
        }

        public DataTable ReadTable(TextReader reader)
        {
            var table = new DataTable();
            var recordReader = new CsvRecordReader(reader);

            var rowNumber = 1;

            var record = recordReader.ReadRecord(rowNumber);
            while (record != null)
            {
                // Columns grow as wider records appear; rows added earlier get DBNull in the new
                // columns, which the pass below turns into empty strings.
                while (table.Columns.Count < record.Count)
                {
                    table.Columns.Add("");
                }

                table.Rows.Add(record.ToArray());

                rowNumber += 1;
                record = recordReader.ReadRecord(rowNumber);
            }

            // Starting at -1 gives the row-number column its fixed name and makes the next column
            // index 0, which is "A".
            var columnNumber = -1;
            foreach (DataColumn c in table.Columns)
            {
                if (columnNumber == -1)
                {
                    c.ColumnName = StringTable.GetString(14708);
                }
                else
                {
                    c.ColumnName = ColumnName(columnNumber);
                }
                columnNumber += 1;
            }

            foreach (DataRow r in table.Rows)
            {
                for (int i = 0; i <= r.ItemArray.Length - 1; i++)
                {
                    if (r[i] == System.DBNull.Value)
                    {
                        r[i] = "";
                    }
                }
            }

            return table;
        }

        protected string ColumnName(int index)
        {
            var columnName = "";
            AppendColumnLetters(ref columnName, index);
            return columnName;
        }

        /// <summary>
        /// Bijective base 26, built from the last letter backwards. For index 26 the remainder 0
        /// gives "A", then index becomes (26-0)/26-1 = 0, which prefixes "A" to give "AA". For
        /// index 701 the remainder 25 gives "Z", then index 25 gives another "Z", so the result is
        /// "ZZ".
        /// </summary>
        void AppendColumnLetters(ref string name, int index)
        {
            if (index >= 26)
            {
                var remainder = index % 26;
                index = (index - remainder) / 26 - 1;
                name = System.Convert.ToString((char)(65 + remainder)) + name; //unit value
                AppendColumnLetters(ref name, index); //tens value
            }
            else
            {
                name = System.Convert.ToString((char)(65 + index)) + name;
            }
        }
    }
}
