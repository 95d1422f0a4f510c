/*
 * Collects text for one validation pass. AddMessage appends plain text, AddError appends prefixed
 * text and sets HasErrors, and Reset clears both before a new pass.
 */
namespace App.Catalog
{
    internal class ErrorLog
    {
        private bool m_hasErrors;
        private string m_messages = "";

        internal void Reset()
        {
            HasErrors = false;
            Messages = "";
        }

        internal void AddMessage(string message)
        {
            // Each message is followed by the same resource separator, so Messages grows as one
            // string until Reset.
            Messages = Messages + message + ResourceStrings.GetString(35217);
        }

        internal void AddError(string message)
        {
            HasErrors = true;
            Messages = Messages + ResourceStrings.GetString(54607) + message + ResourceStrings.GetString(35217);
        }

        internal bool HasErrors
        {
            get
            {
                return m_hasErrors;
            }
            private set
            {
                m_hasErrors = value;
            }
        }

        internal string Messages
        {
            get
            {
                return m_messages;
            }
            private set
            {
                m_messages = value;
            }
        }

        public ErrorLog()
        {
        }
    }
}
