/*
 * Gathers, for one named import source, a list of messages and a list of import field items. Only
 * code in the same assembly can add to them. Other callers see them through read-only views that
 * return the live lists, so later additions show through views already obtained.
 */
using System.Collections.Generic;

using CymeNex.Import;

namespace Support
{
    class ImportContext
    {
        List<ImportHelpImportFieldListItem> fields;
        List<string> messages;

        string sourceName;
        public string SourceName
        {
            get
            {
                return sourceName;
            }
            internal set
            {
                sourceName = value;
            }
        }

        public IReadOnlyList<string> Messages
        {
            get
            {
                return messages;
            }
        }

        public IReadOnlyList<ImportHelpImportFieldListItem> Fields
        {
            get
            {
                return fields;
            }
        }

        internal ImportContext(string name)
        {
            SourceName = name;
            // Both lists start empty, never null, so the views can be read straight after
            // construction.
            fields = new List<ImportHelpImportFieldListItem>();
            messages = new List<string>();
        }

        internal void AddMessage(string message)
        {
            messages.Add(message);
        }

        internal void AddField(ImportHelpImportFieldListItem field)
        {
            fields.Add(field);
        }
    }
}
