/*
 * Holds one importable field's id, display name and a combined notes text, all fixed once the
 * constructor has run. The constructor builds the notes from the field description first and then
 * the import description. Each part is trimmed and skipped if empty. Each part is followed by one
 * of two string-table suffixes, chosen by whether the text already ends with a given string-table
 * ending.
 */
using System;
using System.Text;

namespace CymeNex.Import
{
    public class ImportHelpImportFieldListItem
    {
        Guid fieldId;
        string name;
        string notes;

        public Guid FieldId
        {
            get
            {
                return fieldId;
            }

            private set
            {
                fieldId = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            private set
            {
                name = value;
            }
        }

        public string Notes
        {
            get
            {
                return notes;
            }

            private set
            {
                notes = value;
            }
        }

        public ImportHelpImportFieldListItem(Guid fieldId, string name,
            string importDescription, string fieldDescription)
        {
            this.FieldId = fieldId;
            this.Name = name;
            this.Notes = "";
            // Trimming first makes whitespace-only descriptions count as empty and lets the
            // EndsWith test see the real last character; a null description throws here.
            importDescription = importDescription.Trim();
            fieldDescription = fieldDescription.Trim();

            if (fieldDescription != "")
            {
                // The suffix depends on the ending, so a description that already ends with that
                // string gets the other suffix; the same rule is repeated below for the import
                // description.
                if (fieldDescription.EndsWith(Support.StringTable.GetString(7013)))
                {
                    this.Notes += fieldDescription + Support.StringTable.GetString(10917);
                }
                else
                {
                    this.Notes += fieldDescription + Support.StringTable.GetString(26806);
                }
            }

            if(importDescription != "")
            {
                if (importDescription.EndsWith(Support.StringTable.GetString(7013)))
                {
                    this.Notes += importDescription + Support.StringTable.GetString(10917);
                }
                else
                {
                    this.Notes += importDescription + Support.StringTable.GetString(26806);
                }
            }
            // The final trim removes leading or trailing whitespace left by the appended suffixes,
            // and leaves an empty string when both descriptions were empty.
            this.Notes = this.Notes.Trim();
        }
    }
}
