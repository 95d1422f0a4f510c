/*
 * Binds one field of a Record, identified by its Guid, to the view that FieldBase holds, and
 * validates or formats that view's current value through the field definition's current link.
 * Definition is looked up again from the record on every access, so a field replaced in the record
 * is picked up without rebuilding the binding. Subclasses change the validation, the schema and
 * the stored-value test by overriding the virtual members.
 */
using System;
using System.Text;
using CymeNex.DataEntry;

namespace App.Catalog
{
    internal class BoundField : FieldBase
    {
        private Record record;

        private System.Guid fieldId;

        public BoundField(Record record, System.Guid fieldId) {
            this.record = record;
            this.fieldId = fieldId;
        }

        public System.Guid FieldId
        {
            get
            {
                return this.fieldId;
            }
        }

        public override FieldRecord Definition
        {
            get
            {
                return this.record.GetField(this.FieldId);
            }
        }

        /// <summary>
        /// Validity is the success of TryValidate, and the message it produces is discarded.
        /// </summary>
        public override bool IsValid() {
            string message;
            return this.TryValidate(out message);
        }

        internal virtual bool TryValidate(out string message) {
            string formatted;
            return this.Definition.CurrentLink.TryFormatValue(this.Context, out formatted, out message);
        }

        /// <summary>
        /// Text that the current link can format comes back in the field's edit form. Text it
        /// rejects comes back unchanged rather than raising.
        /// </summary>
        public override string ResolveText(string text) {
            string message, formatted;
            if (this.Definition.CurrentLink.TryFormatValue(text, out formatted, out message))
                return this.Definition.ConvertToEdit(formatted);
            else
                return text;
        }

        /// <summary>
        /// Returns "" when there is no stored value. When formatting fails, lenient mode returns ""
        /// and strict mode throws ApplicationException carrying the field's display name and the
        /// link's message.
        /// </summary>
        public string GetValue(bool lenient = false) {
            if (!this.HasStoredValue)
                return "";
            string message, formatted;
            if (this.Definition.CurrentLink.TryFormatValue(this.Context, out formatted, out message))
                return formatted;
            if (lenient)
                return "";
            throw new System.ApplicationException(this.Definition.DisplayName + ResourceStrings.GetString(41461) + message);
        }

        internal virtual RecordEntry Schema
        {
            get
            {
                return null;
            }
        }

        internal virtual bool HasStoredValue
        {
            get
            {
                return true;
            }
        }
    }
}
