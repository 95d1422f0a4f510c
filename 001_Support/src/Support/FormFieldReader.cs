using System;
using CymeNex.Database;
using CymeNex.Design.Form;

namespace Support
{
    /// <summary>
    /// The base for fields (just values).
    /// </summary>
    public abstract class FormFieldReader
    {
        private Guid rowId;
        public abstract bool IsReadOnly { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rowId">The Row identified by this IReadOnlyValueEntity (or Guid.Empty to indicate none).</param>
        public FormFieldReader(Guid rowId)
        {
            this.rowId = rowId;
        }

        /// <summary>
        /// Access the Row identified by this IReadOnlyValueEntity (or Guid.Empty if there is none).
        /// </summary>
        protected Guid OwnerId
        { get { return rowId; } }

        /// <summary>
        /// Access the stored Value of this Row (associated to the FormField).
        /// </summary>
        /// <param name="table">The table where the Row is stored.</param>
        /// <param name="field">The FormField.</param>
        /// <returns>The stored value.</returns>
        public virtual string ReadValue(Table table, FormField field)
        {
            // The row is looked up by the Id given at construction. A field that does not apply
            // throws rather than returning a value.
            if (IsApplicable(field))
                return table.GetTableRow(rowId).Values[field.FieldId].StoredValueLatest;
            else
                throw new ApplicationException();
        }
        
        /// <summary>
        /// Check if a FormField is valid for this IReadOnlyValueEntity.
        /// </summary>
        /// <param name="field">The FormField.</param>
        /// <returns>True if valid, otherwise false.</returns>
        public abstract bool IsApplicable(FormField field);
    }
}
