using System;
using System.Collections.Generic;

namespace CymeNex.Design.Form
{
    /// <summary>
    /// Abstract base class of Form and FormGroup, holding an ordered list of FormFields.
    /// </summary>
    public abstract class FormFieldContainer
    {
        /// <summary>
        /// Called whenever the design of this container changes.
        /// </summary>
        internal abstract void OnDesignChanged();

        /// <summary>
        /// Gets the Form that holds this container.
        /// </summary>
        protected internal abstract Form ParentForm
        {
            get;
        }

        /// <summary>
        /// Gets the Fields in this FormFieldContainer.
        /// </summary>
        public IReadOnlyList<FormField> Fields
        {
            get
            {
                return this.fields;
            }
        }

        /// <summary>
        /// Adds a FormField for the specified Field Id to this FormFieldContainer, or returns null if no such field exists or the field is deleted.
        /// </summary>
        /// <exception cref="System.ApplicationException">The table field associated with fieldId already has a FormField associated with it in the Form or its Groups, and can thus not be added.</exception>
        public FormField AddField(Guid fieldId)
        {
            // Adds with default size 3, no line break and no copying.
            FormField result = this.CreateField(fieldId, 3u, false, false, false);
            return result;
        }

        /// <summary>
        /// Adds a FormField for the specified Field Id with the specified layout to this FormFieldContainer, or returns null if no such field exists or the field is deleted.
        /// </summary>
        /// <exception cref="System.ApplicationException">The table field associated with fieldId already has a FormField associated with it in the Form or its Groups, and can thus not be added.</exception>
        public FormField AddField(Guid fieldId, uint size, bool startNewLine, bool copiedIntoDuplicate)
        {
            FormField result = this.CreateField(fieldId, size, startNewLine, copiedIntoDuplicate, false);
            return result;
        }

        /// <summary>
        /// Creates and adds a FormField for the specified Field Id, or returns null if no such field exists or the field is deleted.
        /// </summary>
        internal FormField CreateField(Guid fieldId, uint size, bool startNewLine, bool copiedIntoDuplicate, bool copiedIntoAccessory)
        {
            // An unknown field Id returns null rather than throwing.
            if (!ParentForm.AssociatedTable.DoesTableFieldExist(fieldId))
            {
                return null;
            }
            // A field may appear only once in the Form and its Groups together; a second add
            // throws.
            if (ParentForm.ContainsField(fieldId))
            {
                throw new ApplicationException(Support.StringTable.GetString(49021));
            }
            // Deleted fields are checked after the duplicate check, so a deleted field already on
            // the Form still throws.
            if (ParentForm.AssociatedTable.GetTableField(fieldId).IsDeleted)
            {
                return null;
            }
            FormField result = new FormField(ParentForm, fieldId, size, startNewLine, copiedIntoDuplicate, copiedIntoAccessory);
            this.fields.Add(result);

            OnDesignChanged();
            return result;
        }

        /// <summary>
        /// Removes the specified FormField from this FormFieldContainer.
        /// </summary>
        public void RemoveField(FormField field)
        {
            fields.Remove(field);
            OnDesignChanged();
        }

        /// <summary>
        /// Returns whether the specified FormField object can be moved up in this Form or FormGroup.
        /// </summary>
        public bool CanMoveFieldUp(FormField field)
        {
            int? num = IndexOfField(field);
            // A field not in this container gives null and cannot move.
            return num > 0;
        }

        /// <summary>
        /// If possible, moves the specified FormField up in this Form or FormGroup.
        /// </summary>
        public void MoveFieldUp(FormField field)
        {
            int? num = IndexOfField(field);
            if (num.HasValue)
            {
                // The first field stays put; any other swaps with its predecessor.
                if (num.Value != 0)
                {
                    fields.RemoveAt(num.Value);
                    fields.Insert(num.Value - 1, field);
                    OnDesignChanged();
                }
            }
        }

        /// <summary>
        /// Returns whether the specified FormField object can be moved down in this Form or FormGroup.
        /// </summary>
        public bool CanMoveFieldDown(FormField field)
        {
            int? num = IndexOfField(field);
            return num < fields.Count - 1;
        }

        /// <summary>
        /// If possible, moves the specified FormField down in this Form or FormGroup.
        /// </summary>
        public void MoveFieldDown(FormField field)
        {
            int? num = IndexOfField(field);
            if (num.HasValue)
            {
                // The last field stays put; any other swaps with its successor.
                if (num.Value != fields.Count - 1)
                {
                    fields.RemoveAt(num.Value);
                    fields.Insert(num.Value + 1, field);
                    OnDesignChanged();
                }
            }
        }

        private int? IndexOfField(FormField field)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                if (fields[i] == field)
                {
                    return i;
                }
            }
            return null;
        }

        private List<FormField> fields = new List<FormField>();
    }
}
