namespace Support
{
    /// <summary>
    /// Collects the lines of a log and records whether any of them is an error.
    /// </summary>
    internal class MessageLog
    {
        /// <summary>
        /// Empties the log and resets the error flag.
        /// </summary>
        internal void Clear()
        {
            // Resetting the flag here is what lets a later refresh hide the log button again.
            HasErrors = false;
            LogText = "";
        }

        /// <summary>
        /// Appends a line to the log.
        /// </summary>
        internal void AppendLine(string line)
        {
            // Each line is ended with the same separator string, including the last one.
            LogText = LogText + line + StringTable.GetString(16094);
        }

        /// <summary>
        /// Appends an error line to the log and sets the error flag.
        /// </summary>
        internal void AppendError(string line)
        {
            // Setting the flag is what makes RefreshControls show the log button.
            HasErrors = true;
            LogText = LogText + StringTable.GetString(16562) + line + StringTable.GetString(16094);
        }

        /// <summary>
        /// Gets whether an error has been appended since the log was last cleared.
        /// </summary>
        internal bool HasErrors
        {
            get
            {
                return hasErrors;
            }
            private set
            {
                hasErrors = value;
            }
        }
        private bool hasErrors;

        /// <summary>
        /// Gets the text of the log.
        /// </summary>
        internal string LogText
        {
            get
            {
                return logText;
            }
            private set
            {
                logText = value;
            }
        }
        private string logText = "";
    }
}
