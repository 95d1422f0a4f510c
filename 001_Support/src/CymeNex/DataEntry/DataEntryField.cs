using System;
using System.Data;
using System.Linq;
using System.Text;
using Support;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace CymeNex.DataEntry
{
    /* This class represents a field within the DataEntryForm class which has data entry controls bound to fields of this type.
     * The fields of type DataEntryField are being bound to fields from the database, as defined by fields from type FieldDefinition, which the name implies define the field within the database.
     */
    public class DataEntryField : DataEntryField_BASE
    {
        public DataEntryField(Table associatedTable, Guid fieldId)
        {
            _AssociatedTable = associatedTable;
            _FieldId = fieldId;
        }

        private Table _AssociatedTable;
        private Guid _FieldId;

        public Guid FieldId
        {
            get { return _FieldId; }
        }

        /// <summary>
        /// The field is looked up from the table on every read, so it always reflects the table's
        /// current state rather than a copy taken at construction.
        /// </summary>
        public override Field Field
        {
            get
            {
                return _AssociatedTable.GetTableField(FieldId);
            }
        }

        public override bool IsDataEntryValueValid()
        {
            string temp;
            return IsDataEntryValueValid(out temp);
        }

        /// <summary>
        /// Validity means the current control value converts to the stored form; the converted
        /// value itself is discarded here.
        /// </summary>
        internal virtual bool IsDataEntryValueValid(out string validationErrorMessage)
        {
            string temp;
            return Field.FieldDefinition.TryConvertToStorageSafely(CurrentValue, out temp, out validationErrorMessage);
        }

        /// <summary>
        /// Text that does not convert is returned unchanged, so the user's typing is kept for
        /// correction instead of being replaced.
        /// </summary>
        public override string FormatDataEntryValue(string text)
        {
            string temp, tempPass;
            if (Field.FieldDefinition.TryConvertToStorageSafely(text, out tempPass, out temp))
            {
                return Field.FormatDisplayValue(tempPass);
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// Get field value.
        /// </summary>
        /// <param name="ignoreValidationError">Whether to ignore validation errors and simply return an empty string.</param>
        /// <exception cref="ApplicationException">Thrown if there is a field data entry problem.</exception>
        public string ConvertDataEntryToStoredValue(bool ignoreValidationError = false)
        {
            if (IsStorable)
            {
                string storedValue;
                string validationErrorMessage;
                if ( Field.FieldDefinition.TryConvertToStorageSafely(CurrentValue, out storedValue, out validationErrorMessage) )
                {
                    return storedValue;
                }
                else if (ignoreValidationError)
                {
                    return "";
                }
                else
                {
                    // The message is the field name, a fixed separator text and the converter's
                    // own reason, in that order.
                    throw new ApplicationException(Field.Name + StringTable.GetString(27806) + validationErrorMessage);
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The base field is tied to no row; types that override this supply one.
        /// </summary>
        internal virtual Row CurrentRow
        {
            get
            {
                return null;
            }
        }

        internal virtual bool IsStorable
        {
            get
            {
                return true;
            }
        }
    }
}
