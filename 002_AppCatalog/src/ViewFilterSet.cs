/*
 * Holds a view's ordered per-field filter entries and an optional group field and value, and tests
 * the source's records against them. GetMatchingRecords scans every source item, stores the
 * passing ones in a RowSorter, counts candidates that pass the basic checks, and sorts the result.
 * TryExcludeRecord and ToggleRecord then update that stored set one record at a time, so
 * GetMatchingRecords must run first. Every decision goes through IsExcludedCore, including the
 * value lists built for each field's picker. The stored matches and the candidate count feed the
 * description text.
 */
using System;
using System.Collections.Generic;
using CymeNex;
using CymeNex.Design.View;
using CymeNex.Interfaces;
using CymeNex.Database;

namespace App.Catalog
{
    internal class ViewFilterSet
    {
        private const int MaxTitleLength = 100;

        private const string KeySeparator = "#";

        private Guid id;

        private DateTime timestamp;

        private string name = "";

        private Guid groupFieldId = Guid.Empty;

        private string groupFieldValue = "";

        private bool isNegated;

        private bool isHidden;

        private const string InvalidGroupMessage = "*** Invalid View Group - Field is not a Reference ***";

        private const string InvalidAdditionalFilterMessage = "*** Invalid Additional Filter - Field is not a Reference ***";

        private Record source;

        private List<ViewFilterEntry> filters;

        /// <summary>
        /// Null until GetMatchingRecords runs. It serves as the match list exposed by
        /// MatchedRecords, and it is also passed to its own Sort.
        /// </summary>
        private RowSorter matchedRecords;

        /// <summary>
        /// Number of records that passed the source, flag, group and parent checks, whether or not
        /// the Sorter or the entries then excluded them. BuildDescription compares it with the
        /// match count.
        /// </summary>
        private int candidateCount;

        public ViewFilterSet(Record source): this(Guid.NewGuid(), source)
        {
        }

        /// <summary>
        /// The copy gets a new id, cloned entries, and the group and negation settings. Name,
        /// hidden flag, timestamp and matches are not copied.
        /// </summary>
        public ViewFilterSet(ViewFilterSet other): this(Guid.NewGuid(), other.Source)
        {
            foreach (ViewFilterEntry entry in other.filters)
            {
                filters.Add(new ViewFilterEntry(entry));
            }

            groupFieldId = other.groupFieldId;
            groupFieldValue = other.groupFieldValue;
            isNegated = other.isNegated;
        }

        internal ViewFilterSet(Guid id, Record source)
        {
            this.id = id;
            // Starts at a fixed constant until the internal setter replaces it.
            timestamp = new DateTime(1, 1, 1, 1, 1, 1, DateTimeKind.Utc);
            this.source = source;
            filters = new List<ViewFilterEntry>();
            matchedRecords = null;
        }

        public virtual Guid Id
        {
            get
            {
                return id;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }

            internal set
            {
                timestamp = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public bool IsNegated
        {
            get
            {
                return isNegated;
            }

            set
            {
                isNegated = value;
            }
        }

        public bool IsHidden
        {
            get
            {
                return isHidden;
            }

            set
            {
                isHidden = value;
            }
        }

        public Record Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        /// The checks run in this order and throw UnlicensedException at the first failure: modify
        /// permission, at least one entry, a non-blank title, a title of at most 100 characters,
        /// and, if a group field is set, a current link that is a ListReferenceField.
        /// </summary>
        public void Validate()
        {
            if (!source.Database.CanModify)
            {
                throw new UnlicensedException("You do not have permissions to change this View.");
            }

            if (filters.Count == 0)
            {
                throw new UnlicensedException("The View must contain at least 1 Column.");
            }

            if (Name.Trim() == "")
            {
                throw new UnlicensedException("The View must have a Title.");
            }

            if (Name.Length > 100)
            {
                throw new UnlicensedException("The View Title cannot be longer than " + 100.ToString() + " characters.");
            }

            if (groupFieldId != Guid.Empty && !(source.GetField(groupFieldId).CurrentLink is ListReferenceField))
            {
                throw new UnlicensedException("*** Invalid View Group - Field is not a Reference ***");
            }
        }

        /// <summary>
        /// An entry whose field the source lacks, or whose field has CurrentFlag set, is dropped
        /// without notice. A second entry for a field already present throws, and that check runs
        /// before the CurrentFlag check.
        /// </summary>
        public void AddFilter(ViewFilterEntry entry)
        {
            if (!source.HasField(entry.Field.ItemId))
            {
                return;
            }

            if (ContainsField(entry.Field.ItemId))
            {
                throw new ApplicationException("Column already included in the view: " + entry.Field.DisplayName + " (" + entry.Field.ItemId.ToString() + ")");
            }

            if (entry.Field.CurrentFlag)
            {
                return;
            }

            filters.Add(entry);
        }

        public void RemoveFilter(ViewFilterEntry entry)
        {
            filters.Remove(entry);
        }

        public bool CanMoveUp(ViewFilterEntry entry)
        {
            // The lifted comparison on int? is false when the entry is absent and IndexOf returns
            // null.
            int? index = IndexOf(entry);
            int? first = 0;
            return index > first;
        }

        public void MoveUp(ViewFilterEntry entry)
        {
            int? index = IndexOf(entry);
            if (index == null || index == 0)
            {
                return;
            }

            // Removing the entry and inserting it one slot earlier swaps it with its neighbour;
            // for example, moving C up in [A,B,C] gives [A,C,B].
            filters.RemoveAt(index.Value);
            filters.Insert(index.Value - 1, entry);
        }

        public bool CanMoveDown(ViewFilterEntry entry)
        {
            int? index = IndexOf(entry);
            int? last = filters.Count - 1;
            return index < last;
        }

        public void MoveDown(ViewFilterEntry entry)
        {
            int? index = IndexOf(entry);
            if (index == null || index == filters.Count - 1)
            {
                return;
            }

            filters.RemoveAt(index.Value);
            filters.Insert(index.Value + 1, entry);
        }

        /// <summary>
        /// Adds a passing record to the stored matches and returns whether it was added. A record
        /// already present returns false and is not counted again. A new record raises
        /// candidateCount when it passes the basic checks.
        /// </summary>
        public bool TryExcludeRecord(RecordEntry record, FilterContext context)
        {
            if (matchedRecords.Contains(record))
            {
                return false;
            }

            var added = false;
            bool counted;
            if (!IsExcluded(record, context, out counted))
            {
                matchedRecords.Add(record);
                added = true;
            }

            if (counted)
            {
                candidateCount++;
            }

            return added;
        }

        /// <summary>
        /// Re-evaluates one record: it is removed from the matches if it now fails and added if it
        /// now passes. candidateCount is then rebuilt from the whole source, because the record's
        /// earlier counted state is not kept.
        /// </summary>
        public void ToggleRecord(RecordEntry record, FilterContext context)
        {
            bool counted;
            if (IsExcluded(record, context, out counted))
            {
                if (matchedRecords.Contains(record))
                {
                    matchedRecords.Remove(record);
                }
            }
            else if (!matchedRecords.Contains(record))
            {
                matchedRecords.Add(record);
            }

            RecountCandidates(context);
        }

        public void ApplyRecordToggle(RecordEntry record, FilterContext context)
        {
            ToggleRecord(record, context);
        }

        public IReadOnlyList<ViewFilterEntry> Filters
        {
            get
            {
                return filters;
            }
        }

        /// <summary>
        /// Builds a new list on each read, holding only the enabled entries in their current order.
        /// </summary>
        public IReadOnlyList<ViewFilterEntry> ActiveFilters
        {
            get
            {
                var active = new List<ViewFilterEntry>();
                foreach (ViewFilterEntry entry in Filters)
                {
                    if (entry.IsEnabled)
                    {
                        active.Add(entry);
                    }
                }

                return active;
            }
        }

        /// <summary>
        /// Lists fields that are not already filtered and do not have CurrentFlag set, dropping
        /// special ones unless includeSpecial is set. Form order is used when requested and the
        /// proxy has a form; otherwise the source's fields are re-sorted with the list's default
        /// ordering.
        /// </summary>
        public IReadOnlyList<FieldRecord> GetAvailableFields(bool useFormOrder, bool includeSpecial)
        {
            var list = new List<FieldRecord>();
            IEnumerable<FieldRecord> collection;
            var flag = false;
            if (useFormOrder && source.Proxy.HasForm)
            {
                collection = source.Proxy.GetForm().GetAllFields(includeSpecial);
            }
            else
            {
                collection = source.Fields;
                flag = true;
            }

            foreach (FieldRecord field in collection)
            {
                if (ContainsField(field.ItemId) || field.CurrentFlag)
                {
                    continue;
                }

                if (field.IsSpecial && !includeSpecial)
                {
                    continue;
                }

                list.Add(field);
            }

            if (flag)
            {
                list.Sort();
            }

            return list;
        }

        /// <summary>
        /// Returns null when no entry has that field id. GetFilterCondition and
        /// ApplyFilterSelection use the result directly, so they need an existing entry.
        /// </summary>
        public ViewFilterEntry FindFilter(Guid fieldId)
        {
            foreach (ViewFilterEntry entry in filters)
            {
                if (entry.Field.ItemId == fieldId)
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Any exception while building the text is caught and turned into a message instead of
        /// reaching the caller. Without modify permission, a note is appended.
        /// </summary>
        public string Describe(FilterContext context)
        {
            try
            {
                if (Source.Database.CanModify)
                {
                    return BuildDescription(context);
                }

                return BuildDescription(context) + " This is a Filtered version of the View. You do not have permissions to change this View.";
            }
            catch (Exception ex)
            {
                return "Unable to express fields: " + ex.Message;
            }
        }

        /// <summary>
        /// Returns empty before the first GetMatchingRecords. Example with modify permission, and
        /// no group or parent: 3 matches out of 10 candidates gives "3 records found. (10 No
        /// filter.)". When matches equal candidates, "No filter." is dropped, and any other filter
        /// text follows after a space.
        /// </summary>
        private string BuildDescription(FilterContext context)
        {
            if (matchedRecords == null)
            {
                return "";
            }

            var text = FormatCount(matchedRecords.Count);
            if (matchedRecords.Count == 1)
            {
                text += " record found.";
            }
            else
            {
                text += " records found.";
            }

            string text2;
            if (groupFieldId == Guid.Empty)
            {
                if (context.ReferenceFieldId == Guid.Empty)
                {
                    text2 = "No filter.";
                }
                else
                {
                    text2 = "Filtered to " + DescribeParentFilter(context) + ".";
                }
            }
            else
            {
                FieldRecord field = source.GetField(groupFieldId);
                text2 = "Filtered to " + field.DisplayName + " " + field.ConvertToDisplay(groupFieldValue) + ".";
                if (context.ReferenceFieldId != Guid.Empty)
                {
                    text2 = text2 + " Filtered to parent " + DescribeParentFilter(context) + ".";
                }
            }

            if (matchedRecords.Count == candidateCount)
            {
                if (text2 == "No filter.")
                {
                    return text;
                }

                return text + " " + text2;
            }

            return text + " (" + FormatCount(candidateCount) + " " + text2 + ")";
        }

        public Guid GroupFieldId
        {
            get
            {
                return groupFieldId;
            }

            set
            {
                groupFieldId = value;
            }
        }

        /// <summary>
        /// Offers every reference field without CurrentFlag that has a display field, plus an empty
        /// choice. The current field is added when it is not already listed, so the current choice
        /// stays selectable. The list is sorted before it is returned.
        /// </summary>
        public IReadOnlyList<IdentifiedName> GetGroupChoices(Guid currentFieldId)
        {
            var list = new List<IdentifiedName>();
            foreach (FieldRecord field in source.Fields)
            {
                if (!field.CurrentFlag && field.CurrentLink is ListReferenceField && ((ListReferenceField)field.CurrentLink).DisplayField != null)
                {
                    list.Add(new IdentifiedName(field.ItemId, field.DisplayName));
                }
            }

            list.Add(new IdentifiedName(Guid.Empty, ""));
            if (!IdentifiedName.ContainsId(list, currentFieldId))
            {
                FieldRecord current = source.GetField(currentFieldId);
                list.Add(new IdentifiedName(current.ItemId, current.DisplayName));
            }

            list.Sort();
            return list;
        }

        public string GroupFieldValue
        {
            get
            {
                return groupFieldValue;
            }

            set
            {
                groupFieldValue = value;
            }
        }

        /// <summary>
        /// An empty field id yields a single blank item. A non-reference field yields only the
        /// given value, marked "(Invalid)", so the current value can still be shown.
        /// </summary>
        public IReadOnlyList<ValueListItem> GetValueList(Guid fieldId, string value)
        {
            if (fieldId == Guid.Empty)
            {
                var list = new List<ValueListItem>();
                list.Add(new ValueListItem("", "", ""));
                return list;
            }

            var reference = source.GetField(fieldId).CurrentLink as ListReferenceField;
            if (reference != null)
            {
                return reference.GetListItems(value);
            }

            var list2 = new List<ValueListItem>();
            list2.Add(new ValueListItem(value, value + " (Invalid)", ""));
            return list2;
        }

        /// <summary>
        /// Builds a new option on every read: a "No Group" placeholder when no group field is set,
        /// and a marker option when GetField throws ApplicationException. A reference field gives
        /// the real field and value, and any other field gives a field-less marker.
        /// </summary>
        public GroupingOption GroupingOption
        {
            get
            {
                if (GroupFieldId == Guid.Empty)
                {
                    return new GroupingOption(null, "", "No Group");
                }

                FieldRecord field;
                try
                {
                    field = source.GetField(GroupFieldId);
                }
                catch (ApplicationException)
                {
                    return new GroupingOption(null, "*** Unknown Group Field ***", "*** Unknown Field " + GroupFieldId.ToString());
                }

                if (field.CurrentLink is ListReferenceField)
                {
                    return new GroupingOption(field, GroupFieldValue);
                }

                return new GroupingOption(null, GroupFieldValue, "*** Invalid View Group - Field is not a Reference ***: " + GroupFieldValue);
            }
        }

        public FilterCondition GetFilterCondition(Guid fieldId)
        {
            return FindFilter(fieldId).Condition;
        }

        public IReadOnlyList<ViewFilterListItem> GetFilterListItems(FilterContext context, Guid fieldId)
        {
            return BuildFilterListItems(context, fieldId, GetFilterCondition(fieldId), false);
        }

        public IReadOnlyList<ViewFilterListItem> GetFilterListItemsFor(FilterContext context, Guid fieldId, FilterCondition condition)
        {
            return BuildFilterListItems(context, fieldId, condition, true);
        }

        /// <summary>
        /// Sets the entry's condition, or its default when condition is null, and clears its
        /// selections. Selected values are then recorded only if at least one item is unticked.
        /// Example: with a and c ticked and b not, [a, c] is selected. With every item ticked
        /// nothing is recorded, which IsValueExcluded treats as no restriction.
        /// </summary>
        public void ApplyFilterSelection(Guid fieldId, FilterCondition condition, IEnumerable<ViewFilterListItem> items)
        {
            ViewFilterEntry entry = FindFilter(fieldId);
            if (condition != null)
            {
                entry.Condition = condition;
            }
            else
            {
                entry.ResetCondition();
            }

            entry.ClearSelections();
            if (items != null)
            {
                var flag = false;
                foreach (ViewFilterListItem current in items)
                {
                    if (!current.SelectedFlag)
                    {
                        flag = true;
                        break;
                    }
                }

                if (flag)
                {
                    foreach (ViewFilterListItem current2 in items)
                    {
                        if (current2.SelectedFlag)
                        {
                            entry.SelectValue(current2.StoredValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes from scratch: a new RowSorter, candidateCount reset to zero, and a test of
        /// each source item. Returns null when cancellation is seen during the scan, leaving
        /// matchedRecords partly filled. It also returns null when sorting throws an
        /// InvalidOperationException that wraps an OperationCanceledException; other such
        /// exceptions are rethrown.
        /// </summary>
        public IReadOnlyList<RecordEntry> GetMatchingRecords(FilterContext context, System.Threading.CancellationToken? token = null)
        {
            matchedRecords = new RowSorter(this, token);
            candidateCount = 0;
            foreach (RecordEntry record in source.Items)
            {
                // A null token skips the cancellation check.
                if (token != default(System.Threading.CancellationToken?))
                {
                    if (token.Value.IsCancellationRequested)
                    {
                        return null;
                    }
                }

                bool counted;
                if (!IsExcluded(record, context, out counted))
                {
                    matchedRecords.Add(record);
                }

                if (counted)
                {
                    candidateCount++;
                }
            }

            try
            {
                // Sorted first with the sorter passed as its own ordering, then re-sorted by the
                // context Sorter's comparer when a Sorter is set.
                matchedRecords.Sort(matchedRecords);
                if (context.Sorter != null)
                {
                    matchedRecords.Sort(context.Sorter.CreateComparer(token));
                }
            }
            catch (InvalidOperationException ex)
            {
                if (ex.InnerException != null && ex.InnerException is OperationCanceledException)
                {
                    return null;
                }

                throw;
            }

            return matchedRecords;
        }

        /// <summary>
        /// Each entry's field is looked up again in the source by id, so the list holds the
        /// source's current field records.
        /// </summary>
        public IReadOnlyList<FieldRecord> FilterFields
        {
            get
            {
                var list = new List<FieldRecord>();
                foreach (ViewFilterEntry entry in filters)
                {
                    FieldRecord field = source.GetField(entry.Field.ItemId);
                    list.Add(field);
                }

                return list;
            }
        }

        /// <summary>
        /// Puts every entry back to its default condition with no selections; order and the pinned
        /// and enabled flags are unchanged.
        /// </summary>
        public void ResetFilters()
        {
            foreach (ViewFilterEntry entry in filters)
            {
                entry.ResetCondition();
                entry.ClearSelections();
            }
        }

        /// <summary>
        /// Labels are added in a fixed order: the ShowAll marker, the group's display name, the
        /// parent filter, then each entry that has a condition, as field name plus display text.
        /// </summary>
        public IReadOnlyList<string> GetDescriptionParts(FilterContext context)
        {
            var list = new List<string>();
            if (context.ShowAll)
            {
                list.Add("Show Deleted");
            }

            if (groupFieldId != Guid.Empty)
            {
                list.Add(GroupingOption.DisplayName);
            }

            if (context.ReferenceFieldId != Guid.Empty)
            {
                list.Add(DescribeParentFilter(context));
            }

            foreach (ViewFilterEntry entry in filters)
            {
                if (entry.HasCondition)
                {
                    list.Add(entry.Field.DisplayName + " " + entry.DisplayText);
                }
            }

            return list;
        }

        internal IReadOnlyList<RecordEntry> MatchedRecords
        {
            get
            {
                return matchedRecords;
            }
        }

        /// <summary>
        /// Turns the parent reference into text. A missing field, a missing parent record or a
        /// non-reference field gives a marker string instead of an exception. Without a display
        /// field, the text names the referenced table and field instead of the record.
        /// </summary>
        private string DescribeParentFilter(FilterContext context)
        {
            FieldRecord field;
            try
            {
                field = source.GetField(context.ReferenceFieldId);
            }
            catch (ApplicationException)
            {
                return "*** Unknown Field " + context.ReferenceFieldId.ToString();
            }

            var reference = field.CurrentLink as ListReferenceField;
            if (reference != null)
            {
                if (reference.DisplayField == null)
                {
                    return reference.Table.DisplayName + " (" + field.DisplayName + ")";
                }

                RecordEntry parent;
                try
                {
                    parent = reference.Table.GetItem(context.ReferenceValueId);
                }
                catch (ApplicationException)
                {
                    return "*** Unknown Parent Record " + context.ReferenceValueId.ToString();
                }

                return field.DisplayName + " " + parent.Values[reference.DisplayField.ItemId].DisplayValueLatest;
            }

            return "*** Invalid Parent Field - Not a Reference ***";
        }

        /// <summary>
        /// Runs the full exclusion test on every source item and uses only its counted output.
        /// </summary>
        private void RecountCandidates(FilterContext context)
        {
            candidateCount = 0;
            bool counted;
            foreach (RecordEntry record in source.Items)
            {
                IsExcluded(record, context, out counted);
                if (counted)
                {
                    candidateCount++;
                }
            }
        }

        /// <summary>
        /// Collects the distinct stored values of one field across records that pass every test.
        /// For this field's own entry, the supplied condition replaces the entry's condition and
        /// selections. Each value's display text comes from its first passing record, and empty
        /// values show "(None)". Selection flags come from the entry unless ignoreSelection is set,
        /// and the entry orders the result.
        /// </summary>
        private IReadOnlyList<ViewFilterListItem> BuildFilterListItems(FilterContext context, Guid fieldId, FilterCondition condition, bool ignoreSelection)
        {
            var sortedDictionary = new SortedDictionary<string, ViewFilterListItem>();
            ViewFilterEntry entry = FindFilter(fieldId);
            foreach (RecordEntry record in source.Items)
            {
                if (IsExcludedFor(record, context, fieldId, condition))
                {
                    continue;
                }

                var key = record.Values[fieldId].StoredValueLatest;
                if (sortedDictionary.ContainsKey(key))
                {
                    continue;
                }

                var flag = false;
                if (entry != null && !ignoreSelection && entry.IsValueSelected(key))
                {
                    flag = true;
                }

                string displayValue;
                if (key == "")
                {
                    displayValue = "(None)";
                }
                else
                {
                    displayValue = record.Values[fieldId].DisplayValueLatest;
                }

                sortedDictionary.Add(key, new ViewFilterListItem(key, displayValue, flag));
            }

            var list = new List<ViewFilterListItem>();
            foreach (ViewFilterListItem item in sortedDictionary.Values)
            {
                list.Add(item);
            }

            list.Sort(entry);
            return list;
        }

        private bool IsExcluded(RecordEntry record, FilterContext context, out bool counted)
        {
            return IsExcludedCore(record, context, Guid.Empty, null, out counted);
        }

        private bool IsExcludedFor(RecordEntry record, FilterContext context, Guid fieldId, FilterCondition condition)
        {
            bool flag;
            return IsExcludedCore(record, context, fieldId, condition, out flag);
        }

        /// <summary>
        /// Tests run in order: the record must belong to the source, its Flag must equal ShowAll,
        /// and it must match the group value and the parent reference when these are set. Failing
        /// any of these means excluded with counted false. A group or parent field that cannot be
        /// found (ApplicationException) skips that test. From here on the record counts as a
        /// candidate. It is still excluded if the context Sorter matches it or any entry rejects
        /// its value.
        /// </summary>
        private bool IsExcludedCore(RecordEntry record, FilterContext context, Guid fieldId, FilterCondition condition, out bool counted)
        {
            if (!source.HasItem(record.Id2))
            {
                counted = false;
                return true;
            }

            if (record.Flag != context.ShowAll)
            {
                counted = false;
                return true;
            }

            if (groupFieldId != Guid.Empty)
            {
                try
                {
                    var field = source.GetField(groupFieldId);
                    if (record.Values[field.ItemId].StoredValueLatest != groupFieldValue)
                    {
                        counted = false;
                        return true;
                    }
                }
                catch (ApplicationException)
                {
                }
            }

            if (context.ReferenceFieldId != Guid.Empty)
            {
                try
                {
                    var field2 = source.GetField(context.ReferenceFieldId);
                    // The parent id is formatted with ListReferenceField.FormatGuid so it can be
                    // compared as a string with the stored value.
                    var text = ListReferenceField.FormatGuid(context.ReferenceValueId);
                    if (record.Values[field2.ItemId].StoredValueLatest != text)
                    {
                        counted = false;
                        return true;
                    }
                }
                catch (ApplicationException)
                {
                }
            }

            counted = true;
            if (context.Sorter != null && context.Sorter.IsMatch(record))
            {
                return true;
            }

            foreach (ViewFilterEntry entry in filters)
            {
                var text2 = record.Values[entry.Field.ItemId].StoredValueLatest;
                // Other entries apply both their condition and their selections; the entry for
                // fieldId is tested only against the supplied condition.
                if (entry.Field.ItemId != fieldId)
                {
                    if (entry.SelectedValues.Count >= 0 && entry.IsValueExcluded(text2))
                    {
                        return true;
                    }

                    continue;
                }
                else if (condition.ExcludesValue(entry.Field, text2))
                {
                    return true;
                }
            }

            return false;
        }

        private bool ContainsField(Guid fieldId)
        {
            foreach (ViewFilterEntry entry in filters)
            {
                if (entry.Field.ItemId == fieldId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares by reference and returns null when the entry is not in the list.
        /// </summary>
        private int? IndexOf(ViewFilterEntry entry)
        {
            for (int i = 0; i < filters.Count; i++)
            {
                if (filters[i] == entry)
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// Without modify permission, every count in the description is replaced by a permission
        /// message.
        /// </summary>
        private string FormatCount(int count)
        {
            if (Source.Database.CanModify)
            {
                return count.ToString();
            }

            return "(You do not have permissions to change this View.)";
        }
    }
}
