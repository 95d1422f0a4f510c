/*
 * Keeps an ordered list of field entries for a form host and lets callers add, remove and reorder
 * them, calling NotifyChanged after each add, remove or actual move. Subclasses supply the host,
 * whose Source decides which fields exist, and decide what a change notification does. Entries are
 * located by reference identity when they are moved.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Catalog
{
    internal abstract class EntryListBase
    {
        protected EntryListBase() {
        }

        private System.Collections.Generic.List<FieldEntry> entries = new System.Collections.Generic.List<FieldEntry>();

        protected internal abstract FormRoot Host
        {
            get;
        }

        internal abstract void NotifyChanged();

        public System.Collections.Generic.IReadOnlyList<FieldEntry> Entries
        {
            get
            {
                return this.entries;
            }
        }

        /// <summary>
        /// Adds the entry with month 3, the same value as FieldEntry.DefaultMonth, and with every
        /// flag false.
        /// </summary>
        public FieldEntry AddDefault(System.Guid fieldId) {
            return this.CreateEntry(fieldId, 3u, false, false, false);
        }

        public FieldEntry AddEntry(System.Guid fieldId, uint month, bool allowAll, bool isHidden) {
            return this.CreateEntry(fieldId, month, allowAll, isHidden, false);
        }

        /// <summary>
        /// Returns null and adds nothing when the source has no such field or the field's
        /// CurrentFlag is set. Throws when Host.ContainsField reports that the field is already on
        /// the form. The month is stored as given, because the 1 to 12 check lives only in
        /// FieldEntry.Month's setter. The entry is appended before NotifyChanged runs, so listeners
        /// already see it in Entries.
        /// </summary>
        internal FieldEntry CreateEntry(System.Guid fieldId, uint month, bool allowAll, bool isHidden, bool isLocked) {
            if (!this.Host.Source.HasField(fieldId))
                return null;
            if (this.Host.ContainsField(fieldId))
                throw new System.ApplicationException(ResourceStrings.GetString(54922));
            if (this.Host.Source.GetField(fieldId).CurrentFlag)
                return null;
            FieldEntry entry = new FieldEntry(this.Host, fieldId, month, allowAll, isHidden, isLocked);
            this.entries.Add(entry);
            this.NotifyChanged();
            return entry;
        }

        /// <summary>
        /// NotifyChanged runs even when the entry was not in the list.
        /// </summary>
        public void RemoveEntry(FieldEntry entry) {
            this.entries.Remove(entry);
            this.NotifyChanged();
        }

        /// <summary>
        /// GetValueOrDefault gives 0 for a missing entry, and HasValue is false in that case, so
        /// the result is false either way. Example: index 0 or a missing entry gives false, and
        /// index 2 gives true.
        /// </summary>
        public bool CanMoveUp(FieldEntry entry) {
            int? i = this.IndexOf(entry);
            int j = 0;
            return i.GetValueOrDefault() > j & i.HasValue;
        }

        /// <summary>
        /// Removing the entry and reinserting it at i - 1 swaps it with its predecessor. A missing
        /// entry or the first entry leaves the list and listeners untouched.
        /// </summary>
        public void MoveUp(FieldEntry entry) {
            int? i = this.IndexOf(entry);
            if (!i.HasValue || i.Value == 0)
                return;
            this.entries.RemoveAt(i.Value);
            this.entries.Insert(i.Value - 1, entry);
            this.NotifyChanged();
        }

        /// <summary>
        /// Example with three entries: index 1 gives true, while index 2 or a missing entry gives
        /// false.
        /// </summary>
        public bool CanMoveDown(FieldEntry entry) {
            int? i = this.IndexOf(entry);
            int j = this.entries.Count - 1;
            return i.GetValueOrDefault() < j & i.HasValue;
        }

        /// <summary>
        /// Mirrors MoveUp: the entry swaps with its successor, and the last entry or a missing one
        /// is left alone with no notification.
        /// </summary>
        public void MoveDown(FieldEntry entry) {
            int? i = this.IndexOf(entry);
            if (!i.HasValue || i.Value == this.entries.Count - 1)
                return;
            this.entries.RemoveAt(i.Value);
            this.entries.Insert(i.Value + 1, entry);
            this.NotifyChanged();
        }

        private int? IndexOf(FieldEntry entry) {
            for (int i = 0; i < this.entries.Count; i++) {
                if (object.ReferenceEquals(this.entries[i], entry))
                    return i;
            }
            return null;
        }
    }
}
