/*
 * Loads a delimited text file into a DataTable whose cells are all strings. LoadCsv opens the file
 * for reading while other processes may keep it open for writing. ReadTable then pulls one record
 * at a time from CsvLineReader until it returns null. The table gains columns as wider records
 * appear, and afterwards the columns are named: the first from the string table, the rest lettered
 * by GetColumnLetter.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Support;

namespace App.Contracts
{
    internal class CsvImporter
    {
        public DataTable LoadCsv(string filePath)
        {
            using (var sr = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var quoteText = new StreamReader(sr, Encoding.Default, true)) // Specify 'true' so that the encoding can be auto-detected.
                {
                    return ReadTable(quoteText);
                }
            }
        }

        /// <summary>
        /// Column 0 holds the record number from the reader under the row-number column name. The
        /// remaining columns are named A, B, and so on. For example, the line "x;y" becomes
        /// ["1","x","y"] under that name, "A", "B".
        /// </summary>
        public DataTable ReadTable(TextReader csvSource)
        {
            DataTable result = new DataTable();
            CsvLineReader iterator = new CsvLineReader(csvSource);
            // Record numbers start at 1 and are handed to the reader, which places each one in
            // column 0 of its record.
            var row = 1;

            var strings = iterator.ReadRecord(row);
            while (strings != null)
            {
                // Records may differ in length, so the table widens to the longest record seen so
                // far. Rows added earlier hold DBNull in the new columns until the clean-up pass
                // below.
                while (result.Columns.Count < strings.Count)
                {
                    result.Columns.Add("");
                }
                result.Rows.Add(strings.ToArray());

                row++;
                strings = iterator.ReadRecord(row);
            }

            // Starting at -1 gives the row-number column its string-table name, so the first data
            // column gets index 0, which is A.
            var i = -1;
            foreach (DataColumn aColumn in result.Columns)
            {
                if (i == -1)
                {
                    aColumn.ColumnName = StringTable.GetString(14708);
                }
                else
                {
                    aColumn.ColumnName = GetColumnLetter(i);
                }
                i++;
            }
            // Rows shorter than the widest record keep DBNull in their trailing cells. Replacing
            // those with empty strings means every cell ends up a string.
            foreach (DataRow aRow in result.Rows)
            {
                for (int j = 0; j <= aRow.ItemArray.Length - 1; j++)
                {
                    if (aRow[j] == DBNull.Value)
                    {
                        aRow[j] = "";
                    }
                }
            }

            return result;
        }

        protected string GetColumnLetter(int columnNumber)
        {
            string columnName = "";
            AppendColumnName(ref columnName, columnNumber);
            return columnName;
        }

        /// <summary>
        /// Builds the name right to left in spreadsheet style. 0 gives A and 25 gives Z. For 26,
        /// the remainder 0 gives A, and (26-0)/26-1 = 0 gives another A, so the result is AA.
        /// Likewise 27 gives AB, 52 gives BA, and 701 gives ZZ.
        /// </summary>
        private void AppendColumnName(ref string value, int currentValue)
        {
            if (currentValue >= 26)
            {
                var moduly = currentValue % 26;
                var nextValue = (currentValue - moduly) / 26 - 1;
                value = Convert.ToString((char)(Convert.ToInt16('A') + moduly)) + value;
                AppendColumnName(ref value, nextValue);
            }
            else
            {
                value = Convert.ToString((char)(Convert.ToInt16('A') + currentValue)) + value;
            }
        }
    }
}
