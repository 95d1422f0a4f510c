/*
 * Supplies a value for an entry from one item of another record, chosen by ColumnId. It finds a
 * field in that record with the entry's caption and the same field type class.
 */
using System;

namespace App.Catalog
{
    internal class LookupRule : ValueRule
    {
        private Record m_record;

        public LookupRule(Record record, Guid columnId)
            : base(columnId)
        {
            m_record = record;
        }

        public override bool IsGlobal
        {
            get
            {
                return false;
            }
        }

        public override bool Applies(FieldEntry entry)
        {
            if (FindMatchingField(entry) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The record argument is not read. The value comes from the item at ColumnId in the record
        /// given to the constructor, as text for the matched field, and an entry the rule does not
        /// apply to throws.
        /// </summary>
        public override string GetStoredValue(Record record, FieldEntry entry)
        {
            if (!Applies(entry))
            {
                throw new ApplicationException(ResourceStrings.GetString(54664));
            }
            FieldRecord field = FindMatchingField(entry);
            if (field == null)
            {
                return "";
            }
            return m_record.GetItem(ColumnId).GetText(field.ItemId);
        }

        private FieldRecord FindMatchingField(FieldEntry entry)
        {
            if (ColumnId == Guid.Empty)
            {
                return null;
            }
            if (entry == null)
            {
                return null;
            }
            if (entry.Definition.HasTextLink)
            {
                return null;
            }
            foreach (FieldRecord field in m_record.GetFields(false))
            {
                if (field.DisplayName == entry.Caption && field.CurrentLink.GetType() == entry.Definition.CurrentLink.GetType())
                {
                    // List references must also point at the same table instance. The first
                    // name-and-type match that fails this test ends the search with no match
                    // instead of trying later fields.
                    if (field.CurrentLink.GetType() == typeof(ListReferenceField) && entry.Definition.CurrentLink.GetType() == typeof(ListReferenceField) && !ReferenceEquals(((ListReferenceField)field.CurrentLink).Table, ((ListReferenceField)entry.Definition.CurrentLink).Table))
                    {
                        return null;
                    }
                    return field;
                }
            }
            return null;
        }
    }
}
