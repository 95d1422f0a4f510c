/*
 * Splits text from a TextReader into records, one record per call. The current culture's list
 * separator divides fields, double quotes quote a field, and CR or LF ends a record. Each returned
 * list starts with the caller's row number as text, followed by the cleaned fields. Null means the
 * input is used up. The reader's position carries over between calls, so records must be read in
 * order from one instance.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace Support
{
    class CsvRecordReader
    {
        TextReader reader;
        /// <summary>
        /// Read on every comparison; Convert.ToChar throws if the culture's list separator is not
        /// exactly one character long.
        /// </summary>
        char ListSeparator { get { return (Convert.ToChar(CultureInfo.CurrentCulture.TextInfo.ListSeparator)); } }

        public CsvRecordReader(TextReader textReader)
        {
            reader = textReader;
        }

        public List<string> ReadRecord(int rowNumber)
        {
            var field = new StringBuilder(256);
            var s = new List<string>();
            var inQuotes = false;

            // Returning null only when nothing is left means a newline at the very end of the
            // input yields no extra empty record.
            if (reader.Peek() == -1)
            {
                return null;
            }

            s.Add(rowNumber.ToString());

            int r;
            r = reader.Read();
            while (r != -1)
            {
                if (inQuotes)
                {
                    // Inside quotes a doubled quote adds one literal quote, and a single quote
                    // ends quoting; for example "a""b" becomes a"b. Characters after the closing
                    // quote still join the same field until a separator.
                    if (r == 34)
                    {
                        if (reader.Peek() == 34)
                        {
                            field.Append(Convert.ToChar(r));
                            reader.Read();
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(Convert.ToChar(r));
                    }
                }
                else
                {
                    if (r == ListSeparator)
                    {
                        s.Add(CleanField(field));
                        field.Length = 0;
                    }
                    else if (r == 34 & field.Length == 0)
                    {
                        inQuotes = true;
                    }
                    else
                    {
                        // Only reached outside quotes, so line breaks inside a quoted field stay
                        // part of the field. After a CR or LF, one more CR, CR LF, or LF is
                        // consumed, so CRLF and LFCR both end one record.
                        if ((r == 13) | (r == 10))
                        {
                            s.Add(CleanField(field));
                            if (reader.Peek() == 13)
                            {
                                reader.Read();
                                if (reader.Peek() == 10)
                                {
                                    reader.Read();
                                }
                            }
                            else if (reader.Peek() == 10)
                            {
                                reader.Read();
                            }
                            return s;
                        }
                        field.Append(Convert.ToChar(r));
                    }
                }

                r = reader.Read();
            }

            // Last record of input with no trailing line break.
            s.Add(CleanField(field));

            return s;
        }

        /// <summary>
        /// Tabs become spaces before trimming, so whitespace around a value is dropped even if it
        /// was inside quotes.
        /// </summary>
        string CleanField(StringBuilder field)
        {
            return field.ToString().Replace('\t', ' ').Trim();
        }
    }
}
