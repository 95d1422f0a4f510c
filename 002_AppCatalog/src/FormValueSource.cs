/*
 * Gives text lookups over a form without reading entry values directly. Formula fields are
 * evaluated against this source, and other placed fields are read through the form's virtual
 * GetFieldText, which returns an empty string in FormRoot itself. GetText without an index always
 * throws, and the parent, created and modified values are empty.
 */
using System;

namespace App.Catalog
{
    internal class FormValueSource : IRecordMeta
    {
        private FormRoot m_form;

        public FormValueSource(FormRoot form)
        {
            m_form = form;
        }

        public Guid ParentId
        {
            get
            {
                return Guid.Empty;
            }
        }

        public string GetText(Guid fieldId)
        {
            throw new ApplicationException(ResourceStrings.GetString(54755));
        }

        public string GetTextAt(Guid fieldId, uint index)
        {
            FieldRecord field = m_form.Source.GetField(fieldId);
            string text;
            if (field.HasTextLink)
            {
                try
                {
                    // Evaluating against this source rather than the form keeps any nested lookups
                    // inside the formula going through GetFieldText.
                    text = field.TextLink.Evaluate(this, index);
                }
                catch (OverflowException)
                {
                    text = ResourceStrings.GetString(54585);
                }
            }
            else
            {
                FieldEntry entry = m_form.FindField(fieldId);
                if (entry == null)
                {
                    return "";
                }
                return m_form.GetFieldText(entry, index);
            }
            return text;
        }

        public DateTime? GetCreated(Guid fieldId)
        {
            return null;
        }

        public DateTime? GetModified(Guid fieldId)
        {
            return null;
        }
    }
}
