/*
 * Creates a ViewFilterSet for a record with one pinned, enabled entry per field. Fields come from
 * the form's own entries, or else from the second form item's entries, or else from the record's
 * fields. Each entry goes through AddFilter, so fields it rejects are left out and a repeated
 * field throws.
 */
namespace App.Catalog
{
    internal class ViewFilterSetBuilder
    {
        public ViewFilterSet Build(Record record)
        {
            FormRoot form = record.Proxy.GetForm();
            if (form.Entries.Count == 0)
            {
                // Index 1 is used, so the form needs at least two items, and that item must have
                // entries.
                if ((form.Items.Count > 1) && (form.Items[1].Entries.Count > 0))
                {
                    return this.BuildFromEntries(record, form.Items[1]);
                }
            }
            else
            {
                return this.BuildFromEntries(record, form);
            }
            ViewFilterSet filterSet = new ViewFilterSet(record);
            foreach (FieldRecord current in record.GetFields(false))
            {
                filterSet.AddFilter(new ViewFilterEntry(current, true, true));
            }
            return filterSet;
        }
        private ViewFilterSet BuildFromEntries(Record record, EntryListBase entries)
        {
            ViewFilterSet filterSet = new ViewFilterSet(record);
            foreach (FieldEntry current in entries.Entries)
            {
                filterSet.AddFilter(new ViewFilterEntry(current.Definition, true, true));
            }
            return filterSet;
        }
    }
}
