/*
 * Gives default-value rules the values a Form would show initially, without reading a saved row.
 * Calculated fields are computed with this provider as their value history, and other fields take
 * the Form's initial value. Update times are always null and the Id is always empty.
 */
using System;

namespace Support
{
    /// <summary>
    /// Supplies field values of a Form that has no saved row yet, for use by default-value rules.
    /// </summary>
	internal class FormValueProvider : IValueHistory
	{
        /// <summary>
        /// The Form whose values are supplied.
        /// </summary>
        private CymeNex.Design.Form.Form form;

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public FormValueProvider(CymeNex.Design.Form.Form form)
		{
            this.form = form;
		}

        public Guid Id
        {
            get
            {
                return Guid.Empty;
            }
        }

        public string GetStoredValueLatest(Guid fieldId)
        {
            // Only the overload that takes a call depth gives values; this one always throws.
            throw new ApplicationException(StringTable.GetString(16598));
        }

        public string GetStoredValueLatest(Guid fieldId, uint callDepth)
        {
            CymeNex.Database.Field tableField = form.AssociatedTable.GetTableField(fieldId);
            string text;
            if (tableField.IsCalculated)
            {
                try
                {
                    // This provider is passed on with callDepth unchanged, so a calculation reads
                    // its inputs through this same method.
                    text = tableField.CalculatedDefinition.CalculateStoredValue(this, callDepth);
                }
                catch (OverflowException)
                {
                    // An overflow during calculation gives this fixed text instead of an
                    // exception.
                    text = StringTable.GetString(16524);
                }
            }
            else
            {
                CymeNex.Design.Form.FormField formField = form.FindField(fieldId);
                if (formField == null)
                {
                    // A field not placed on the Form gives an empty value.
                    return "";
                }

                return form.ResolveFieldValue(formField, callDepth);
            }

            return text;
        }

        public DateTime? GetEarliestValueUpdate(Guid fieldId)
        {
            return null;
        }

        public DateTime? GetLatestValueUpdate(Guid fieldId)
        {
            return null;
        }
	}
}
