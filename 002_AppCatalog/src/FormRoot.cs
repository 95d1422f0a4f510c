/*
 * Holds a form built over a Record: an ordered list whose first item is the form itself, with its
 * own ungrouped entries, followed by named groups, plus registries of unavailable and
 * default-value rules keyed by field id. Groups are added, removed and reordered here, and each
 * change ends in OnItemsChanged. Bind creates a view for every entry against a query session; then
 * Commit resets each entry's status, resolves lookups, applies any matching unavailable rule and
 * reports the error log to the selection state. GetTextAt and GetText read an entry's formatted
 * value, or evaluate a formula field.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal partial class FormRoot : EntryListBase, IRecordMeta
    {
        private const int MaxGroups = 10;
        private const int MaxItems = 11;
        private const int MaxNameLength = 32;

        private DateTime m_timestamp;
        private Record m_source;
        /// <summary>
        /// Index 0 holds this form, added in the constructor. RemoveItem and the move methods act
        /// only on NamedEntryList items, and MoveUp stops at index 1, so they keep the form first.
        /// </summary>
        private List<EntryListBase> m_items;
        private KeyedRegistry<UnavailableRule> m_triggers;
        private KeyedRegistry<DefaultValueRule> m_callbacks;
        private bool m_usesSpecialLookup;
        /// <summary>
        /// Set by Bind. Until then, Commit updates the error log and statuses but notifies no
        /// selection state.
        /// </summary>
        private ISelectionState m_selectionState;
        private ErrorLog m_errors = new ErrorLog();

        public event RefreshHandler Refreshed;

        internal ErrorLog Errors
        {
            get
            {
                return m_errors;
            }
            private set
            {
                m_errors = value;
            }
        }

        public FormRoot(Record source)
        {
            // A fixed, constructed UTC value until the internal setter replaces it.
            m_timestamp = new DateTime(1, 1, 1, 1, 1, 1, DateTimeKind.Utc);
            m_source = source;
            m_items = new List<EntryListBase>();
            m_items.Add(this);
            m_triggers = new KeyedRegistry<UnavailableRule>();
            m_callbacks = new KeyedRegistry<DefaultValueRule>();
            // Read once here, so later changes to the option set do not change UsesSpecialLookup.
            m_usesSpecialLookup = Source.Proxy.Settings.GetOptionSet().UseCustomValues;
        }

        public bool UsesSpecialLookup
        {
            get
            {
                return m_usesSpecialLookup;
            }
        }

        public DateTime Timestamp
        {
            get
            {
                return m_timestamp;
            }
            internal set
            {
                m_timestamp = value;
            }
        }

        public Record Source
        {
            get
            {
                return m_source;
            }
        }

        public virtual bool IsSingleRow
        {
            get
            {
                return false;
            }
        }

        public virtual Guid RecordId
        {
            get
            {
                return Guid.Empty;
            }
        }

        public RecordEntry Record
        {
            get
            {
                // The base RecordId is always Guid.Empty, so Record is null on this class; only a
                // subclass that overrides RecordId gets an item from Source.
                if (RecordId == Guid.Empty)
                {
                    return null;
                }
                return Source.GetItem(RecordId);
            }
        }

        internal virtual string GetFieldText(FieldEntry entry, uint index)
        {
            return "";
        }

        public virtual string Title
        {
            get
            {
                return Source.DisplayName + ResourceStrings.GetString(54602);
            }
        }

        /// <summary>
        /// Numbers only the named groups, starting at 1, so the form at index 0 is not counted. The
        /// first group with a blank name, or a name over 32 characters, stops the check with an
        /// exception.
        /// </summary>
        public void Validate()
        {
            int groupNumber = 0;
            foreach (EntryListBase item in m_items)
            {
                NamedEntryList group = item as NamedEntryList;
                if (group != null)
                {
                    groupNumber++;
                    if (group.Name.Trim() == "")
                    {
                        throw new UnlicensedException(ResourceStrings.GetString(54610) + groupNumber.ToString() + ResourceStrings.GetString(33277));
                    }
                    if (group.Name.Length > MaxNameLength)
                    {
                        throw new UnlicensedException(ResourceStrings.GetString(54645) + groupNumber.ToString() + ResourceStrings.GetString(54404) + MaxNameLength.ToString() + ResourceStrings.GetString(37873));
                    }
                }
            }
        }

        public NamedEntryList AddGroup(string name)
        {
            // The count includes the form itself, so 11 items means 10 groups, which matches the
            // MaxGroups value in the message.
            if (m_items.Count >= MaxItems)
            {
                throw new UnlicensedException(ResourceStrings.GetString(54430) + MaxGroups.ToString() + ResourceStrings.GetString(54449));
            }
            NamedEntryList group = new NamedEntryList(this, name);
            m_items.Add(group);
            OnItemsChanged();
            return group;
        }

        public void RemoveItem(EntryListBase item)
        {
            // Anything other than a named group, including the form itself, is ignored and raises
            // no change.
            if (item is NamedEntryList)
            {
                m_items.Remove(item);
                OnItemsChanged();
            }
        }

        public bool CanMoveUp(EntryListBase item)
        {
            if (item is NamedEntryList)
            {
                int? index = IndexOfItem(item);
                // Index 1 is the highest place a group can hold, because index 0 is the form.
                return index.HasValue && index.Value > 1;
            }
            return false;
        }

        public bool CanMoveDown(EntryListBase item)
        {
            if (item is NamedEntryList)
            {
                int? index = IndexOfItem(item);
                return index.HasValue && index.Value < m_items.Count - 1;
            }
            return false;
        }

        public void MoveUp(EntryListBase item)
        {
            if (!(item is NamedEntryList))
            {
                return;
            }
            NamedEntryList group = (NamedEntryList)item;
            int? index = IndexOfItem(group);
            // Uses the same lower limit as CanMoveUp. An item that is not in the list gives no
            // index and is left alone.
            if (!index.HasValue || index.Value < 2)
            {
                return;
            }
            // Removing the group and reinserting it at one index lower swaps it with the item
            // above. A group at index 3 ends at 2, and the group that was at 2 moves to 3.
            m_items.RemoveAt(index.Value);
            m_items.Insert(index.Value - 1, group);
            OnItemsChanged();
        }

        public void MoveDown(EntryListBase item)
        {
            if (!(item is NamedEntryList))
            {
                return;
            }
            NamedEntryList group = (NamedEntryList)item;
            int? index = IndexOfItem(group);
            if (!index.HasValue || index.Value == m_items.Count - 1)
            {
                return;
            }
            m_items.RemoveAt(index.Value);
            m_items.Insert(index.Value + 1, group);
            OnItemsChanged();
        }

        public IReadOnlyList<EntryListBase> Items
        {
            get
            {
                return m_items;
            }
        }

        /// <summary>
        /// Returns the source fields that are not yet placed in any list and whose CurrentFlag is
        /// false. Special fields are skipped unless asked for, and the result is in the order
        /// FieldRecord's own comparison gives.
        /// </summary>
        public IReadOnlyList<FieldRecord> GetRootFields(bool includeSpecial)
        {
            List<FieldRecord> fields = new List<FieldRecord>();
            foreach (FieldRecord field in m_source.Fields)
            {
                if (!ContainsField(field.ItemId) && !field.CurrentFlag)
                {
                    if (!field.IsSpecial || includeSpecial)
                    {
                        fields.Add(field);
                    }
                }
            }
            fields.Sort();
            return fields;
        }

        /// <summary>
        /// Placed fields come first, in list order and then entry order, followed by the sorted
        /// unplaced fields. The two parts do not overlap, because GetRootFields skips fields that
        /// are already placed.
        /// </summary>
        internal IReadOnlyList<FieldRecord> GetAllFields(bool includeSpecial)
        {
            List<FieldRecord> fields = new List<FieldRecord>();
            foreach (EntryListBase item in m_items)
            {
                foreach (FieldEntry entry in item.Entries)
                {
                    FieldRecord field = entry.Definition;
                    if (!field.CurrentFlag)
                    {
                        if (!field.IsSpecial || includeSpecial)
                        {
                            fields.Add(field);
                        }
                    }
                }
            }
            foreach (FieldRecord field in GetRootFields(includeSpecial))
            {
                fields.Add(field);
            }
            return fields;
        }

        public KeyedRegistry<UnavailableRule> Triggers
        {
            get
            {
                return m_triggers;
            }
        }

        public KeyedRegistry<DefaultValueRule> Callbacks
        {
            get
            {
                return m_callbacks;
            }
        }

        /// <summary>
        /// Stores the session's selection state for Commit, then makes a view for each entry. The
        /// form's own entries bind against the session itself; each group's entries bind against a
        /// query named after the group, flagged when that group is the active list. Selection is
        /// set only when a selection list is passed. Commit runs last, so statuses and the error
        /// log match the new views.
        /// </summary>
        public void Bind(IQuerySession session, EntryListBase activeList, List<FieldEntry> selectedEntries)
        {
            m_selectionState = session.Session;
            OptionSet options = Source.Proxy.Settings.GetOptionSet();
            bool refreshed = false;
            foreach (EntryListBase item in Items)
            {
                // The form sits in its own item list, so this branch handles its ungrouped
                // entries; every other item is cast to NamedEntryList.
                if (item is FormRoot)
                {
                    foreach (FieldEntry entry in Entries)
                    {
                        IBindableView view = CreateView(session, entry, options);
                        if (selectedEntries != null)
                        {
                            view.SetSelected(selectedEntries.Contains(entry));
                        }
                        // The flag is shared across all lists, so Refresh is called on at most one
                        // view, the first one created.
                        if (!refreshed)
                        {
                            view.Refresh();
                            refreshed = true;
                        }
                    }
                    continue;
                }
                NamedEntryList group = (NamedEntryList)item;
                IQueryBuilder builder = session.BuildQuery(group.Name, ReferenceEquals(activeList, group));
                foreach (FieldEntry entry in group.Entries)
                {
                    IBindableView view = CreateView(builder, entry, options);
                    if (selectedEntries != null)
                    {
                        view.SetSelected(selectedEntries.Contains(entry));
                    }
                    if (!refreshed)
                    {
                        view.Refresh();
                        refreshed = true;
                    }
                }
            }
            Commit();
        }

        protected internal override FormRoot Host
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Picks how to build the view. A formula field uses its text link. A list-reference field
        /// that matches the option set's profile id, with custom values on and hidden set, gets a
        /// search filter built from the option caption and name. Any other field converts its
        /// sample link with the entry's display value. The view is attached to the entry before it
        /// is returned.
        /// </summary>
        private IBindableView CreateView(IQueryBuilder builder, FieldEntry entry, OptionSet options)
        {
            // IncludeAll is called on the builder before the view is created, whatever kind of
            // view follows.
            if (entry.AllowAll)
            {
                builder.IncludeAll();
            }
            IBindableView view;
            if (entry.Definition.HasTextLink)
            {
                view = entry.Definition.TextLink.CreateView(builder, entry.Definition.DisplayName);
            }
            else if (options.UseCustomValues && options.ProfileId == ((BoundField)entry).FieldId && options.IsHidden && entry.Definition.CurrentLink is ListReferenceField)
            {
                view = ((ListReferenceField)entry.Definition.CurrentLink).BuildSearchFilter(builder, entry.Definition.DisplayName, entry.DisplayValue, options.Caption, options.Name, IsSingleRow);
            }
            else
            {
                view = entry.Definition.SampleLink.ConvertTo(builder, entry.Definition.DisplayName, entry.DisplayValue);
            }
            entry.Attach(view);
            return view;
        }

        internal bool ContainsField(Guid fieldId)
        {
            return FindField(fieldId) != null;
        }

        internal void Commit()
        {
            // All statuses are reset in a first pass before any is resolved. While the second pass
            // runs, entries not yet reached therefore read as reset rather than keeping state from
            // the last commit.
            Errors.Reset();
            foreach (EntryListBase item in Items)
            {
                foreach (FieldEntry entry in item.Entries)
                {
                    entry.Status.Reset();
                }
            }
            foreach (EntryListBase item in Items)
            {
                foreach (FieldEntry entry in item.Entries)
                {
                    entry.ResolveLookup(this);
                    // A field with an unavailable rule gets a message and lets the rule set its
                    // status; any other field is simply marked resolved.
                    UnavailableRule trigger = m_triggers.Find(((BoundField)entry).FieldId);
                    if (trigger != null)
                    {
                        Errors.AddMessage(ResourceStrings.GetString(54475) + entry.Caption + ResourceStrings.GetString(54482) + trigger.FormatQuery(entry.Definition));
                        trigger.Apply(this, entry.Status);
                    }
                    else
                    {
                        entry.Status.MarkResolved();
                    }
                }
            }
            if (m_selectionState != null)
            {
                // Only AddError sets HasErrors, so the trigger messages added above through
                // AddMessage do not by themselves send the log to the selection state.
                if (Errors.HasErrors)
                {
                    m_selectionState.SelectItem(Errors.Messages);
                    return;
                }
                m_selectionState.Reset();
            }
        }

        /// <summary>
        /// A linear search over every entry of every list. The first entry with the id wins, and
        /// null means the field is not placed.
        /// </summary>
        internal FieldEntry FindField(Guid fieldId)
        {
            foreach (EntryListBase item in Items)
            {
                foreach (FieldEntry entry in item.Entries)
                {
                    if (((BoundField)entry).FieldId == fieldId)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by reference, not by equality, and returns null when the item is absent.
        /// </summary>
        private int? IndexOfItem(EntryListBase item)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                if (ReferenceEquals(m_items[i], item))
                {
                    return i;
                }
            }
            return null;
        }

        public virtual Guid OwnerId
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Formula fields are evaluated against this form at the given index, and an overflow
        /// becomes a fixed resource text. Other fields read the placed entry: an absent entry, a
        /// missing stored value or a failed format each give an empty string. An unresolved entry
        /// adds an error to the log, but its value is still read and returned.
        /// </summary>
        public string GetTextAt(Guid fieldId, uint index)
        {
            FieldRecord field = Host.Source.GetField(fieldId);
            string text;
            if (field.HasTextLink)
            {
                try
                {
                    text = field.TextLink.Evaluate(this, index);
                }
                catch (OverflowException)
                {
                    text = ResourceStrings.GetString(54585);
                }
            }
            else
            {
                FieldEntry entry = FindField(fieldId);
                if (entry == null)
                {
                    return "";
                }
                if (!entry.Status.IsResolved)
                {
                    Errors.AddError(ResourceStrings.GetString(36327) + entry.Caption + ResourceStrings.GetString(54493));
                }
                if (!entry.HasStoredValue)
                {
                    return "";
                }
                string value, error;
                if (!entry.Definition.SampleLink.TryFormatValue(((FieldBase)entry).Context, out value, out error))
                {
                    return "";
                }
                return value;
            }
            return text;
        }

        /// <summary>
        /// Reads index 0, and turns an EmptyReportException from that read into a resource text
        /// instead of letting it propagate.
        /// </summary>
        public string GetText(Guid fieldId)
        {
            try
            {
                return GetTextAt(fieldId, 0u);
            }
            catch (EmptyReportException)
            {
                return ResourceStrings.GetString(55174);
            }
        }

        public virtual DateTime? GetCreated(Guid fieldId)
        {
            return null;
        }

        public virtual DateTime? GetModified(Guid fieldId)
        {
            return null;
        }

        public delegate void RefreshHandler(object sender, EventArgs e);
    }
}
