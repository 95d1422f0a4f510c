using System;
using System.Text;
using System.IO;


namespace Support
{
    /// <summary>
    /// Singleton that controls all activity on the file log.
    /// </summary>
    class LogWriter
    {
        /// <summary>
        /// Created on first use and cleared by Close, so the next call to Current opens a new file.
        /// </summary>
        static private LogWriter _log;
        private StreamWriter _stream;
        private string _errorFileName;

        static private readonly string iso8601DateTimeFormat = StringTable.GetString(3299);
        static private readonly string iso8601DateSeparator = StringTable.GetString(3297);
        static private readonly string iso8601DateSeparatorCheck = StringTable.GetString(10585);
        static private readonly string iso8601TimeSeparator = StringTable.GetString(3311);
        static private readonly string iso8601TimeSeparatorAlt = StringTable.GetString(9954);
        static private readonly string iso8601UniversalIDSeparatorCheck = StringTable.GetString(8457);
        static private readonly string iso8601FilePrefix = StringTable.GetString(3309);
        static private readonly string iso8601UniversalIDSeparator = StringTable.GetString(9954);
        static private readonly string iso8601FileExtension = StringTable.GetString(3219);
        static private readonly string iso8601FileSearchPattern = StringTable.GetString(3230);


        static public string LogDirectory {
            get {
                return AppContext.Instance.LogStorage.RootDirectory;
            }
        }


        /// <summary>
        /// Get the singleton log file and open it if it isn't.
        /// </summary>
        static public LogWriter Current {
            get {
                // The time and Guid are used only when the file is first created; later calls
                // return the open instance.
                return GetInstance(DateTime.Now, Guid.NewGuid());
            }
        }


        /// <summary>
        /// Takes the time and Guid as parameters so that a caller can fix the file name.
        /// </summary>
        internal static LogWriter GetInstance(DateTime now, Guid universalID) {

            if (_log == null)
                _log = new LogWriter(now, universalID);

            return _log;
        }


        /// <summary>
        /// Disposing the stream and clearing the instance lets the next access start a fresh file.
        /// </summary>
        internal static void Close() {
            if (_log != null) {
                _log._stream.Dispose();
                _log._stream = null;
                _log = null;
            }
        }


        /// <summary>
        /// On startup, constructor removes log files older than seven days and opens a new log file.
        /// </summary>
        private LogWriter(DateTime now, Guid universalID) {
            // Old files are purged before the new file is created, so the new file cannot be
            // deleted by its own purge.
            CheckOldFilesFor7DayStorage(now);

            _errorFileName = FormatErrorFileName(now, universalID);
            _stream = AppContext.Instance.LogStorage.CreateTextWriter(_errorFileName);
            // Flushes every line, so the log survives a crash without a call to Close.
            _stream.AutoFlush = true;

            _stream.WriteLine("Opened Kit: " + AppContext.Instance.BasePath + StringTable.GetString(3109));
            _stream.WriteLine();
            _stream.WriteLine(now.ToLocalTime().ToString() + " Local -> " + now.ToString() + " UTC");
            _stream.WriteLine();
        }


        public string LogFilePath {
            get {
                return AppContext.Instance.LogStorage.RootDirectory + _errorFileName;
            }
        }


        /// <summary>
        /// Write an exception stack trace and any inner exceptions into the log file.
        /// </summary>
        /// <param name="e"></param>
        public void LogException(Exception e) {
            WriteLine("Exception thrown: " + e.Message);
            WriteLine("  " + e.GetType().ToString());
            WriteLine("In the call stack:");
            WriteLine(e.StackTrace);
            WriteBlankLine();

            Exception innerException = e.InnerException;
            string countTabs = "";
            // Each nested level is indented one step further, so the chain of causes reads as a
            // tree.
            while (innerException != null) {
                countTabs += "   ";

                WriteLine(countTabs + "Inner exception thrown: " + innerException.Message);
                WriteLine("  " + innerException.GetType().ToString());
                WriteLine(countTabs + "In the call stack:");
                WriteLine(countTabs + innerException.StackTrace);
                WriteBlankLine();

                innerException = innerException.InnerException;
            }
        }


        /// <summary>
        /// Append the String, to the file log, without a carriage return.
        /// </summary>
        /// <param name="value">String to add/append to a file.</param>
        public void Write(string value) {
            _stream.Write(value);
        }


        /// <summary>
        /// Append the String, with a carriage return, to the file log.
        /// </summary>
        /// <param name="value">String to add to and carriage return to.</param>
        public void WriteLine(string value) {
            _stream.WriteLine(value);
        }


        /// <summary>
        /// Writes an empty line.
        /// </summary>
        public void WriteBlankLine() {
            WriteLine("");
        }


        public void FlushLog(string value) {
        }


        /// <summary>
        /// Uses the same format as the purge cutoff, so the file names compare in time order.
        /// </summary>
        private string FormatErrorFileName(DateTime date, Guid universalID) {
            string dateString = date.ToString(iso8601DateTimeFormat);
            dateString = dateString.Replace(iso8601DateSeparator, "");
            dateString = dateString.Replace(iso8601DateSeparatorCheck, "");
            dateString = dateString.Replace(iso8601TimeSeparator, iso8601TimeSeparatorAlt);

            string uniqueKey = universalID.ToString(iso8601UniversalIDSeparatorCheck);

            return iso8601FilePrefix + dateString + iso8601UniversalIDSeparator + uniqueKey + iso8601FileExtension;
        }


        private void CheckOldFilesFor7DayStorage(DateTime now) {

            // The empty Guid makes the cutoff name depend only on the date. Any file whose name
            // sorts before it is older than seven days.
            string lastEntries = FormatErrorFileName(now.AddDays(-7), default(Guid));
            lastEntries = Path.GetFileNameWithoutExtension(lastEntries);

            foreach (string filePath in Directory.EnumerateFiles(AppContext.Instance.LogStorage.RootDirectory, iso8601FileSearchPattern))
            {
                // Comparison is by plain string order, so it only matches time order for names
                // built by FormatErrorFileName.
                if (Path.GetFileNameWithoutExtension(filePath).CompareTo(lastEntries) < 0) {
                    try {
                        File.Delete(filePath);
                    } catch (Exception) {
                        // files that cannot be deleted are left in place
                    }
                }
            }
        }
    }
}
