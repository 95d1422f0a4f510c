using System;
using System.IO;
using System.Data;

namespace App.Catalog
{
	/// <summary>
	/// Reads a RFC 4180 compliant CSV file and converts it into a ADO.NET DataTable
	/// </summary>
	/// <remarks>
	/// The ADO.NET DataTable columns will have the same names as the Excel sheet columns, for example the first column will be called "A" and the 27th "AA". 
	/// Rows are numbered from "1".
	/// </remarks>
	internal class CsvImporter
	{
		/// <summary>
		/// Reads a RFC 4180 CSV file and returns a data table. If the file does not exist an exception is thrown.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public DataTable ReadFile( string fileName)
		{
			// FileShare.ReadWrite lets the file be read while another program still has it open
			// for writing.
			using (FileStream  fs = System.IO.File.Open(fileName, FileMode.Open , FileAccess.Read, FileShare.ReadWrite))
			{
				// Encoding.Default is used only when no byte order mark is found at the start of
				// the file.
				using (StreamReader   sr = new System.IO.StreamReader(fs, System.Text.Encoding.Default, true))
				{
					return ReadTable(sr);
				}
			}
		}

		/// <summary>
		/// Reads a RFC 4180 CSV from a text reader and returns a data table.
		/// </summary>
		/// <param name="tr"></param>
		/// <returns></returns>
		public DataTable ReadTable(TextReader  tr)
		{
			System.Data.DataTable dt = new System.Data.DataTable();
			
			CsvLineReader rl = new CsvLineReader(tr);
			int rowNumber = 1;
			// Each record starts with its row number, so the first column of the table always
			// holds "1", "2" and so on.
			System.Collections.Generic.List<string> values = rl.ReadRecord(rowNumber);
			while ( values != null)
			{
				// Rows may have different lengths, so columns are added as needed; shorter rows
				// leave DBNull in the extra cells.
				while ( dt.Columns.Count < values.Count)
				{
					dt.Columns.Add("");
				}
				dt.Rows.Add(values.ToArray() );
				rowNumber++;
				values = rl.ReadRecord(rowNumber);
			}
			//headers
			int columnIndex = -1;
			// Column names are set after all rows are read, because the final column count is only
			// known then; until then every column is added with an empty name.
			foreach (DataColumn dc in dt.Columns )
			{
				// The row number column is named "#", and data columns begin at "A", so the second
				// table column gets index 0.
				if (columnIndex == -1)
				{
					dc.ColumnName = "#";
				}
				else
				{
					dc.ColumnName = ColumnLetters(columnIndex); 
				}
				columnIndex++;
			}
			//for safety in any case set all DBNull to ""
			foreach (DataRow dr in dt.Rows)
			{
				for (int w = 0; w <= dr.ItemArray.Length - 1; w++)
				{
					if (dr[w] == System.DBNull.Value)
					{
						dr[w] = "";
					}
				}
			}
			return dt;
		}

		/// <summary>
		/// Converts a column index to a column name.
		/// </summary>
		/// <param name="columnIndex">Zero will be "A", 26 will be "AA".</param>
		/// <returns></returns>
		protected string ColumnLetters (int columnIndex)
		{
			string ret = "";
			ColumnNameFromColumnIndexHelper(ref ret, columnIndex);
			return ret;
		}

		/// <summary>
		/// Converts a column index to a column name.
		/// </summary>
		/// <param name="columnIndexRemainder">This value is recursively modified by the function.</param>
		/// <param name="columnName">The name will be built up by this string.</param>
		private void ColumnNameFromColumnIndexHelper (ref string columnName, int columnIndexRemainder)
		{
			// Bijective base 26 with no zero digit: 26 gives "AA" (26 % 26 = 0, so the last letter
			// is "A" and the remainder is 26 / 26 - 1 = 0, another "A"), and 701 gives "ZZ".
			if (columnIndexRemainder >= 26)
			{
				int AZindex = columnIndexRemainder % 26;
				columnIndexRemainder = (columnIndexRemainder - AZindex) / 26 - 1;
				columnName = System.Convert.ToString(((char) (65 + AZindex))) + columnName;
				ColumnNameFromColumnIndexHelper(ref columnName, columnIndexRemainder);
			}
			else
			{
				columnName =  System.Convert.ToString(((char) (65 + columnIndexRemainder))) + columnName;
			}
		}
	}

	/// <summary>
	/// Provides a StreamReader wrapper which reads CSV lines, while handling newlines within the double quotes.
	/// </summary>
	/// <remarks>
	/// Parses the data in accordance to the RFC 4180 CSV specifications.
	/// </remarks>
	internal class CsvLineReader
	{
		//a reader for reading one character at a time and checking if there is another character ahead
		private System.IO.TextReader  sr;

		/// <summary>
		/// Chr(34) double quote
		/// </summary>
		internal const int DoubleQuote = 34;

		/// <summary>
		/// Chr(10) is a new line
		/// </summary>
		internal const int LineFeedChr = 10;

		/// <summary>
		/// Chr(13) is a carriage return
		/// </summary>
		internal const int CarriageReturnChr = 13;

		/// <summary>
		/// Reads a field seperator character from the local culture's settings
		/// </summary>
		/// <returns></returns>
		private int FieldSeparatorChr
		{
			get 
			{
				// The separator follows the current culture, for example ";" where the list
				// separator is a semicolon, so the same file can split differently on other
				// machines. Convert.ToChar throws if the separator is longer than one character.
				return System.Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator);
			}
		}

		public CsvLineReader(System.IO.TextReader   str)
		{
			sr = str;
		}

		/// <summary>
		/// Reads a line from a text stream past the end of line delimiter, and returns a parsed line's values in a list, or returns null if the end of stream is reached.
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.List<string> ReadRecord( int rowNumber)
		{
			System.Text.StringBuilder sbValue = new System.Text.StringBuilder(256);

			System.Collections.Generic.List<string> lstValues = new System.Collections.Generic.List<string>();
			//check if EOF has been reached
			bool isQuote = false;
			// An empty stream or a finished stream gives null, and that ends the loop in
			// ReadTable.
			if (sr.Peek() == -1)
			{
				return null;
			}
			//set the first value to be the row count, then start reading the data at A
			lstValues.Add(rowNumber.ToString());
			int chr = sr.Read();
			while ( chr != -1)
			{
				if (isQuote)
				{
					if (chr == DoubleQuote)
					{
						// Inside quotes, two double quotes stand for one literal quote; a single
						// quote closes the quoted part.
						if (sr.Peek() == DoubleQuote)
						{
							sbValue.Append( System.Convert.ToChar(chr));
							sr.Read(); //"read past" the second quote
						}
						else
						{
							isQuote = false;
						}
					}
					else
					{
						sbValue.Append( System.Convert.ToChar(chr));
					}
				}
				else
				{
					if (chr == FieldSeparatorChr)
					{
						lstValues.Add(ReadValueString(sbValue));
						sbValue.Length = 0;
					}
					else if (chr == DoubleQuote && sbValue.Length == 0) //don't start a string in the middle of something
					{
						isQuote = true;
					}
					else if (chr == CarriageReturnChr || chr == LineFeedChr)
					{
						// A bare CR, a bare LF, CR LF and LF CR each end one record.
						lstValues.Add(ReadValueString(sbValue));
						//read past the next LFCR if it follows
						if (sr.Peek() == CarriageReturnChr)
						{
							sr.Read();
							if (sr.Peek() == LineFeedChr)
							{
								//read past the next LFCR
								sr.Read();
							}
						}
						else if (sr.Peek() == LineFeedChr)
						{
							sr.Read();
						}
						return lstValues;
					}
					else
					{
						sbValue.Append( System.Convert.ToChar( chr));
					}
				}
				//read past the next char
				chr = sr.Read();
			}
			// The last record may end without a newline; its final value is still added.
			lstValues.Add(ReadValueString(sbValue));
			return lstValues; //EOF reached, send the data
		}

		/// <summary>
		/// Returns a string read into the string builder after doing all required post-processing
		/// </summary>
		/// <param name="sb"></param>
		/// <returns></returns>
		private string ReadValueString (System.Text.StringBuilder sb)
		{
			// Tabs become spaces and the value is trimmed, so leading and trailing blanks are lost
			// even inside quotes.
			return sb.ToString().Replace('\t', ' ').Trim();
		}
	}
}
