using System;
using System.Text;
using Support;

namespace CymeNex.DataEntry
{
    /// <summary>
    /// Another class which might aid in the retrieval of non-database fields for data entry form calculations safely.
    /// </summary>
    public class DataEntryFieldUnbound : DataEntryField_BASE
    {
        /// <summary>
        /// Unbound fields have no database field, so any code that reaches for one fails at once
        /// instead of working on a null.
        /// </summary>
        public override Database.Field Field
        {
            get { throw new NotSupportedException(StringTable.GetString(48274)); }
        }

        public override string FormatDataEntryValue(string text)
        {
            return text;
        }

        /// <summary>
        /// Any value is accepted and shown as typed, because there is no field definition to check
        /// it against.
        /// </summary>
        public override bool IsDataEntryValueValid()
        {
            return true;
        }
    }
}
