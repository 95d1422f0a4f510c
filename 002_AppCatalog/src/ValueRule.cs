/*
 * Base for rules that give an entry a value from the item at ColumnId. Each subclass decides which
 * entries it applies to and whether it is global.
 */
using System;

namespace App.Catalog
{
    internal abstract class ValueRule
    {
        private Guid m_columnId;

        public abstract bool IsGlobal
        {
            get;
        }

        public abstract bool Applies(FieldEntry entry);

        public ValueRule(Guid columnId)
        {
            m_columnId = columnId;
        }

        protected Guid ColumnId
        {
            get
            {
                return m_columnId;
            }
        }

        public virtual string GetStoredValue(Record record, FieldEntry entry)
        {
            if (Applies(entry))
            {
                // Reads the latest stored value for the entry's field id. The entry must be a
                // BoundField, and an entry the rule does not apply to throws.
                return record.GetItem(m_columnId).Values[((BoundField)entry).FieldId].StoredValueLatest;
            }
            throw new ApplicationException(ResourceStrings.GetString(54664));
        }
    }
}
