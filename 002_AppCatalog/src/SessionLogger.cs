using System;
using System.IO;
  

namespace App.Catalog
{
    /// <summary>
    /// Facilitate writing to extended log in low traffic applications.
    /// </summary>
    class SessionLogger
    {
        /// <summary>
        /// A single unique instance.
        /// </summary>
        private static SessionLogger mSingleton;

        /// <summary>
        /// Text file writer.
        /// </summary>
        private StreamWriter mStreamWriter;
        private string mLogFilename;

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionLogger"/> class.
        /// </summary>
        /// <param name="logTime">The log time.</param>
        /// <param name="guid">The guid.</param>
        private SessionLogger( DateTime logTime, Guid guid ) {
            // Purging runs before this session's file is created, so the new file is never a
            // candidate.
            this.PurgeOldLogs( logTime );

            // make a unique file name
            this.mLogFilename = this.GetFileName(logTime,guid);

            // Create an instance of StreamWriter to write text to a file.
            this.mStreamWriter = AppEnvironment.Instance.DataFolder.CreateWriter( this.mLogFilename );
            // AutoFlush writes every line to the file at once, so the file is current when opened
            // from View Log.
            this.mStreamWriter.AutoFlush = true;

            // write some information
            this.mStreamWriter.WriteLine( "Application named '" + AppEnvironment.Instance.DataFolderName + "' Logging");
            this.mStreamWriter.WriteLine();
            this.mStreamWriter.WriteLine( logTime.ToLocalTime().ToString() + " AKA " + logTime.ToString() +
                " - will purge log files >= 7 days old.");
            this.mStreamWriter.WriteLine();
        }

        /// <summary>
        /// Gets the log path folder.
        /// </summary>
        /// <value>The log path folder.</value>
        public static string LogDirectory {
            get { return AppEnvironment.Instance.DataFolder.Root; }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static SessionLogger Current {
            // The first call fixes the file's time and guid; the values made on later calls are
            // discarded.
            get { return GetOrCreate( DateTime.Now, Guid.NewGuid() ); }
        }

        /// <summary>
        /// Gets the instance, creating it if needed.
        /// </summary>
        /// <param name="logTime">The log time.</param>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        static internal SessionLogger GetOrCreate( DateTime logTime, Guid guid) {
            if ( mSingleton == null ) {
                mSingleton = new SessionLogger( logTime, guid );
            }
            return mSingleton;
        }

        /// <summary>
        /// Clears the instance.
        /// </summary>
        static internal void Close() {
            if ( mSingleton != null ) {
                // After Close, the next use of Current creates a new file with a new name and
                // purges again.
                mSingleton.mStreamWriter.Dispose();
                mSingleton.mStreamWriter = null;
                mSingleton = null;
            }
        }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <value>The log file path.</value>
        public string LogFilePath {
            // Joined by plain concatenation, so this path is right only when Root ends with a
            // directory separator.
            get { return AppEnvironment.Instance.DataFolder.Root + this.mLogFilename; } 
        }

        /// <summary>
        /// Writes the exception.
        /// </summary>
        /// <param name="X">The X.</param>
        public void LogException( Exception X ) {
            this.WriteLine( "Exception message : " + X.Message);
            this.WriteLine( "Type of exception : " + X.GetType().ToString());
            this.WriteLine( "Stack Trace" );
            this.WriteLine( X.StackTrace );
            this.WriteBlankLine();

            // also log any inner exceptions...
            var inner = X.InnerException;
            var tabs = "";
            while( inner != null ) { 
                // Each inner level adds one more tab to its message and stack lines, so depth
                // shows as indentation.
                tabs += "\t";
                this.WriteLine( tabs + "Inner Exception message : " + inner.Message );
                this.WriteLine( "Type of exception : " + inner.GetType().ToString() );
                this.WriteLine( tabs + "Stack Trace" );
                this.WriteLine( tabs + inner.StackTrace );
                this.WriteBlankLine();

                inner = inner.InnerException;
            }
        }

        /// <summary>
        /// Writes the text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void Write( string text ) {
            this.mStreamWriter.Write( text );
        }

        /// <summary>
        /// Writes the line.
        /// </summary>
        /// <param name="line">The line.</param>
        public void WriteLine( string line ) {
            this.mStreamWriter.WriteLine( line );
        }

        /// <summary>
        /// Writes the separator line.
        /// </summary>
        public void WriteBlankLine() {
            this.WriteLine( "" );
        }

        /// <summary>
        /// Ignores the line.
        /// </summary>
        /// <param name="line">The line.</param>
        public void NoOpLog( string line ) {

        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="time1">The time1.</param>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        private string GetFileName( DateTime time1, Guid guid) {
            // The name is "_log_", a date stamp, then the guid as 32 hex digits without hyphens,
            // so sessions on the same day get different files.
            var id1 = time1.ToString( "MM-dd-yy_T" ).Replace( " ", "" ).Replace( "A", "" ).Replace( "M", "" ).Replace( ":", "_" );
            var guid2 = guid.ToString( "N" );
            return "_log_" + id1 + "_" + guid2 + ".txt";
        }

        /// <summary>
        /// Purges the old logs.
        /// </summary>
        /// <param name="logTime">The log time.</param>
        private void PurgeOldLogs( DateTime logTime ) {
            // find the date of a file we should start keeping...
            var lastLogKeep = this.GetFileName( logTime.AddDays( -7 ), new Guid() );
            // The cutoff is the name, without extension, that this logger would give a file logged
            // seven days before logTime.
            lastLogKeep = Path.GetFileNameWithoutExtension(lastLogKeep);

            // look through our log files and delete outmoded ones...
            foreach ( var fName in Directory.EnumerateFiles( AppEnvironment.Instance.DataFolder.Root, "*.txt" ) ) {
                // Names are compared as culture-sensitive strings, not as dates. Any .txt file in
                // the data folder whose name sorts below the cutoff is deleted, and files that
                // cannot be deleted are left in place.
                if ( Path.GetFileNameWithoutExtension( fName ).CompareTo( lastLogKeep ) < 0 ) {
                    try {
                        File.Delete( fName );
                    }
                    catch ( Exception ) {
                        // don't care
                    }
                }
            }
        }
    }
}
