using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace App.Contracts
{
    /// <summary>
    /// Reads one record per call. A line break inside quotes is kept in the value, so a record can
    /// span lines.
    /// </summary>
    internal class CsvLineReader
    {
        private TextReader mReader;

        /// <summary>
        /// Get the list separator for the current culture from the regional settings.
        /// </summary>
        private int mDelimiter
        {
            // This is re-read on every access from the current culture. Convert.ToChar throws
            // FormatException if the separator is not exactly one character.
            get { return Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator); }
        }

        public CsvLineReader(TextReader csvReader)
        {
            mReader = csvReader;
        }

        public List<string> ReadRecord(int row)
        {
            StringBuilder aColumn = new StringBuilder(256);
            var parsed = new List<string>();
            var inString = false;

            // End of stream.
            if (mReader.Peek() == -1)
            {
                return null;
            }

            // Add count of rows read as the first column.
            parsed.Add(row.ToString());

            int currentValue = mReader.Read();
            while (currentValue != -1) // End of reader
            {
                if (inString)
                {
                    if (currentValue == '"')
                    {
                        // A doubled quote inside a quoted value becomes one literal quote.
                        if (mReader.Peek() == '"')
                        {
                            aColumn.Append(Convert.ToChar(currentValue));
                            mReader.Read();
                        }
                        else
                        {
                            inString = false;
                        }
                    }
                    else
                    {
                        aColumn.Append(Convert.ToChar(currentValue));
                    }
                }
                // If we are not in a string and see a text mDelimiter, add the contents of the column so far and prepare for the new one
                else if (currentValue == mDelimiter)
                {
                    parsed.Add(EscapeSecurityString(aColumn));
                    aColumn.Length = 0;
                }
                // If we are not in a string (we checked above) and we find a quote and the current value is empty, we are now in a string
                else if (currentValue == '"' & aColumn.Length == 0)
                {
                    inString = true;
                }
                // end of line
                else if (currentValue == '\r' | currentValue == '\n')
                {
                    parsed.Add(EscapeSecurityString(aColumn));

                    // Skip \r\n since we were previously on the \r of a \r\n.  But also handle \n\r, just in case.
                    if (mReader.Peek() == '\r')
                    {
                        mReader.Read();
                        if (mReader.Peek() == '\n')
                        {
                            mReader.Read();
                        }
                    }
                    else
                        if (mReader.Peek() == '\n')
                    {
                        mReader.Read();
                    }

                    return parsed;
                }
                //All other characters, append to the output string
                else
                {
                    aColumn.Append(Convert.ToChar(currentValue));
                }

                currentValue = mReader.Read();
            }

            // Commit the last column.
            parsed.Add(EscapeSecurityString(aColumn));

            return parsed;
        }

        private string EscapeSecurityString(StringBuilder aColumn)
        {
            // Tabs become spaces and the value is trimmed, quoted values included, so leading and
            // trailing spaces inside quotes are lost.
            return aColumn.ToString().Replace('\t', ' ').Trim();
        }
    }
}
