/*
 * Models one table row and its file attachments as histories of timestamped updates. Each name and
 * deleted flag is a SortedDictionary keyed by UpdateStamp, and its current value is the entry with
 * the latest stamp. Public Add* methods require an open store (ChangeLog, reached from attachment
 * to Row to Table to the database's Store), return early on a no-op change, and pass a new id and
 * UTC time to the matching internal Apply* method. Apply* methods ignore an update id they already
 * hold and write to the change log only when one exists, so they also work with no store open.
 */
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using Support;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CymeNex.Database
{
    /// <summary>
    /// One file attached to a row. Its name and deleted state are update histories, and it sorts by
    /// name for display lists.
    /// </summary>
    public class RowAttachment : IComparable<RowAttachment>
    {
        /// <summary>
        /// Both ValidateName and Row.AddAttachment use this limit, so changing it changes both the
        /// rejection and the truncation length.
        /// </summary>
        internal const int MaxNameLength = 100;
        private Guid _rowAttachmentId;
        private Row _parentRow;
        /// <summary>
        /// Ordered by UpdateStamp (timestamp, then id), so Last() is the latest-timed entry and
        /// First() the earliest, whatever order the updates were applied in.
        /// </summary>
        private SortedDictionary<UpdateStamp, string> _name = new SortedDictionary<UpdateStamp, string>();
        private SortedDictionary<UpdateStamp, bool> _deletedFlag = new SortedDictionary<UpdateStamp, bool>();

        /// <summary>
        /// Guid.Empty is rejected because ids are dictionary keys in the parent row and are passed
        /// to the change log.
        /// </summary>
        internal RowAttachment(Row parentRow, Guid rowAttachmentId)
        {
            if (rowAttachmentId == Guid.Empty) { throw new ApplicationException("Row Attachment ID not valid"); }
            _rowAttachmentId = rowAttachmentId;
            _parentRow = parentRow;
        }

        public Guid Id => _rowAttachmentId;

        public Row ParentRow => _parentRow;

        /// <summary>
        /// Throws on more than MaxNameLength characters (100 passes, 101 fails) and on a blank or
        /// whitespace-only name.
        /// </summary>
        internal static void ValidateName(string name)
        {
            if (name.Length > MaxNameLength) { throw new ReportDisabledException("Attachment name must not exceed " + MaxNameLength.ToString() + " characters"); }
            if (name.Trim() == "") { throw new ReportDisabledException("Name must not be blank or white space"); }
        }

        /// <summary>
        /// The equality check comes before the store check, so setting the current name again
        /// succeeds even with no database open.
        /// </summary>
        public void AddNameUpdate(string name)
        {
            if (name == Name) { return; }
            if (ChangeLog == null) { throw new ApplicationException("An update to an attachment name cannot be registered when no database is open"); }
            ValidateName(name);
            ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
        }

        /// <summary>
        /// Takes the id and time from the caller. If the id is already in the history, nothing is
        /// added or written, so applying the same update twice leaves one entry.
        /// </summary>
        internal void ApplyNameUpdate(Guid updateId, DateTime updateDateTime, string storedNewName)
        {
            if (!UpdateStamp.ContainsId(updateId, _name.Keys))
            {
                UpdateStamp newUpdate = new UpdateStamp(updateId, updateDateTime);
                _name.Add(newUpdate, storedNewName);
                if (ChangeLog != null)
                {
                    ChangeLog.WriteAttachmentTextUpdate(ParentRow.ParentTable.Id, ParentRow.Id, _rowAttachmentId, newUpdate, storedNewName);
                }
            }
        }

        /// <summary>
        /// Works like AddNameUpdate but for the deleted flag; re-setting the current flag returns
        /// without touching the store.
        /// </summary>
        public void AddDeletedFlagUpdate(bool deletedFlag)
        {
            if (deletedFlag == IsDeleted) { return; }
            if (ChangeLog == null) { throw new ApplicationException("An update to an attachment deleted flag cannot be registered when no database is open"); }
            ApplyDeletedFlagUpdate(Guid.NewGuid(), DateTime.UtcNow, deletedFlag);
        }

        internal void ApplyDeletedFlagUpdate(Guid updateId, DateTime updateDateTime, bool newDeleteFlag)
        {
            if (!UpdateStamp.ContainsId(updateId, _deletedFlag.Keys))
            {
                UpdateStamp newUpdate = new UpdateStamp(updateId, updateDateTime);
                _deletedFlag.Add(newUpdate, newDeleteFlag);
                if (ChangeLog != null)
                {
                    ChangeLog.WriteAttachmentFlagUpdate(ParentRow.ParentTable.Id, ParentRow.Id, Id, newUpdate, newDeleteFlag);
                }
            }
        }

        /// <summary>
        /// With no name update yet, a fixed error text is returned instead of throwing.
        /// </summary>
        public string Name
        {
            get
            {
                if (_name.Count == 0) { return "App Open Error - Call Developer"; }
                return _name.Last().Value;
            }
        }

        /// <summary>
        /// The text before the last dot: "a.b.txt" gives "a.b", "README" has no dot and is returned
        /// whole, and ".hidden" (dot at index 0) gives the error text.
        /// </summary>
        public string NameWithoutExtension
        {
            get
            {
                string fullName = Name;
                int lastDefinedPosition = fullName.LastIndexOf('.');
                if (lastDefinedPosition == -1) { return fullName; }
                if (lastDefinedPosition == 0) { return "App Open Error - Call Developer"; }
                return fullName.Substring(0, lastDefinedPosition);
            }
        }

        /// <summary>
        /// No flag history means not deleted. Otherwise the flag with the latest timestamp wins:
        /// true at 10:00 applied before false at 09:00 still reads as deleted.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (_deletedFlag.Count == 0) { return false; }
                return _deletedFlag.Last().Value;
            }
        }

        /// <summary>
        /// Uses the earliest name update as the import moment, converted to local time and
        /// formatted with the cached UI culture's short date and long time patterns. Returns "" if
        /// there is no name yet.
        /// </summary>
        public string DateTimeImportedDisplay
        {
            get
            {
                if (_name.Count == 0) { return ""; }
                DateTime updateTimeUTC = _name.First().Key.Timestamp;
                updateTimeUTC = updateTimeUTC.ToLocalTime();
                return updateTimeUTC.ToString(LanguageUtilities.CultureUICurrentCached.DateTimeFormat.ShortDatePattern + " " + LanguageUtilities.CultureUICurrentCached.DateTimeFormat.LongTimePattern);
            }
        }

        /// <summary>
        /// These store-backed members throw when no database is open, rather than returning a
        /// default.
        /// </summary>
        public bool DoesAttachmentExist
        {
            get
            {
                if (ChangeLog == null) { throw new ApplicationException("Attachment existence cannot be checked when no database is open"); }
                return ChangeLog.AttachmentExists(_parentRow.Id, Id);
            }
        }

        public Stream GetAttachmentStreamReader()
        {
            if (ChangeLog == null) { throw new ApplicationException("Attachment stream fetch cannot be done when no database is open"); }
            return ChangeLog.OpenStream(_parentRow.Id, Id);
        }

        public string AttachmentFileSystemPath
        {
            get
            {
                if (ChangeLog == null) { throw new ApplicationException("Attachment path fetch cannot be done when no database is open"); }
                return ChangeLog.ReadText(_parentRow.Id, Id);
            }
        }

        /// <summary>
        /// Compares by name without extension, then full name, then the formatted import text, then
        /// id, so two distinct attachments never compare equal. Example: "b.doc" and "b.txt" tie on
        /// "b", and the full name puts "b.doc" first.
        /// </summary>
        public int CompareTo(RowAttachment other)
        {
            int compare;
            compare = NameWithoutExtension.CompareTo(other.NameWithoutExtension);
            if (compare == 0)
            {
                compare = Name.CompareTo(other.Name);
                if (compare == 0)
                {
                    // This compares the formatted local-time strings, not the underlying DateTime
                    // values.
                    compare = DateTimeImportedDisplay.CompareTo(other.DateTimeImportedDisplay);
                    if (compare == 0)
                    {
                        return Id.CompareTo(other.Id);
                    }
                    else
                    {
                        return compare;
                    }
                }
                else
                {
                    return compare;
                }
            }
            else
            {
                return compare;
            }
        }

        /// <summary>
        /// Null when the owning database has no store; every public store-dependent member checks
        /// this first.
        /// </summary>
        internal ISyncSession ChangeLog => _parentRow.ChangeLog;
    }

    /// <summary>
    /// One entry of a value list: the stored value, display text that internal code may change
    /// later, and a sort key value.
    /// </summary>
    public class ValueListItem
    {
        public ValueListItem(string storedValue, string displayValue, string sortFieldStoredValue)
        {
            StoredValue = storedValue;
            DisplayValue = displayValue;
            // Keeps the constructor's display text, so it can still be read after DisplayValue is
            // reassigned internally.
            DisplayValueOriginal = displayValue;
            SortFieldStoredValue = sortFieldStoredValue;
        }

        public string StoredValue { get; private set; }
        public string DisplayValue { get; internal set; }
        public string DisplayValueOriginal { get; private set; }
        public string SortFieldStoredValue { get; private set; }
    }

    /// <summary>
    /// A table row. Its field values live in RowValues, and its attachments and deleted flag are
    /// held here. The store is reached through the parent table.
    /// </summary>
    public class Row : IValueHistory
    {
        private Guid _rowId;
        private Table _parentTable;
        private RowValues _values;
        /// <summary>
        /// Keyed by attachment id. Entries are never removed here; deletion is a flag on the
        /// attachment.
        /// </summary>
        private Dictionary<Guid, RowAttachment> _attachmentIds = new Dictionary<Guid, RowAttachment>();
        private SortedDictionary<UpdateStamp, bool> _deletedFlag = new SortedDictionary<UpdateStamp, bool>();

        internal Row(Table parentTable, Guid rowId)
        {
            if (rowId == Guid.Empty) { throw new ApplicationException("Row ID not valid"); }
            _rowId = rowId;
            _parentTable = parentTable;
            _values = new RowValues(this);
        }

        public Table ParentTable => _parentTable;

        /// <summary>
        /// The caller supplies the update time. Calculated fields are refused, and a value equal to
        /// the current stored value is dropped before a new update id is made.
        /// </summary>
        public void AddValueUpdate(Field field, DateTime updateDateTime, string storedValue)
        {
            if (ChangeLog == null) { throw new ApplicationException("A row update cannot be registered when no database is open"); }
            if (field.IsCalculated) { throw new ApplicationException("A row update cannot be registered on a Field that cannot be edited"); }
            if (storedValue == _values[field.Id].StoredValueLatest) { return; }
            ApplyValueUpdate(field, Guid.NewGuid(), updateDateTime, storedValue);
        }

        /// <summary>
        /// GetTableField throws for a field that is not in this row's table, so a foreign field is
        /// rejected before RowValues is changed.
        /// </summary>
        internal void ApplyValueUpdate(Field field, Guid updateId, DateTime updateDateTime, string storedValue)
        {
            ParentTable.GetTableField(field.Id); //Check that passed Field is part of this Table
            _values.SetValue(Id, field, updateId, updateDateTime, storedValue);
        }

        /// <summary>
        /// Creates a new attachment from a data source. The file name is cut to the length limit
        /// and validated before anything is written, so a blank name adds nothing.
        /// </summary>
        public RowAttachment AddAttachment(IBinaryDataSource attachmentSource)
        {
            if (ChangeLog == null) { throw new ApplicationException("A row attachment cannot be added when no database is open"); }
            if (attachmentSource == null) { throw new ApplicationException("A null RowAttachmentSource was passed"); }
            if (!attachmentSource.Exists) { throw new ApplicationException("The file specified as part of the RowAttachmentSource does not exist"); }
            string attachmentName = attachmentSource.FileName;
            // A 130-character file name keeps its first 100 characters, so after this only the
            // blank check in ValidateName can fail.
            if (attachmentName.Length > RowAttachment.MaxNameLength) { attachmentName = attachmentName.Substring(0, RowAttachment.MaxNameLength); }
            RowAttachment.ValidateName(attachmentName);
            Guid newAttachmentId = Guid.NewGuid();
            // A fresh id always takes the new-attachment branch: data is imported, the attachment
            // is registered, and the addition is written.
            RowAttachment returnRowAttachment = GetOrAddAttachment(newAttachmentId, attachmentSource);
            // The name is set after registration. A new attachment's Name is the error text, so
            // the first real name is recorded as an update.
            returnRowAttachment.AddNameUpdate(attachmentName);
            return returnRowAttachment;
        }

        /// <summary>
        /// Looks up the attachment by id or creates it, importing the source bytes into the store
        /// when possible. Calling it again with an existing id returns the same object.
        /// </summary>
        internal RowAttachment GetOrAddAttachment(Guid attachmentRowId, IBinaryDataSource attachmentSource)
        {
            RowAttachment returnAttachment;
            if (_attachmentIds.ContainsKey(attachmentRowId))
            {
                // For a known id, data is imported only if the store has none for it and the
                // source exists. A null reader skips the import without error.
                if (ChangeLog != null && !ChangeLog.AttachmentExists(Id, attachmentRowId) && attachmentSource.Exists)
                {
                    using (BinaryReader reader = attachmentSource.OpenReader())
                    {
                        if (reader != null)
                        {
                            ChangeLog.ImportData(Id, attachmentRowId, reader);
                            reader.BaseStream.Dispose();
                        }
                    }
                }
                return _attachmentIds[attachmentRowId];
            }
            else
            {
                // For a new id, data is imported whenever a store is open and the source exists.
                // The attachment is still created when there is no store or no source file.
                if (ChangeLog != null && attachmentSource.Exists)
                {
                    using (BinaryReader reader = attachmentSource.OpenReader())
                    {
                        if (reader != null)
                        {
                            ChangeLog.ImportData(Id, attachmentRowId, reader);
                            reader.BaseStream.Dispose();
                        }
                    }
                }
                returnAttachment = new RowAttachment(this, attachmentRowId);
                _attachmentIds.Add(attachmentRowId, returnAttachment);
                if (ChangeLog != null) { ChangeLog.WriteAttachmentAddition(_parentTable.Id, Id, returnAttachment.Id); }
                return returnAttachment;
            }
        }

        /// <summary>
        /// Same pattern as the attachment flag: a no-op change returns before the store check.
        /// </summary>
        public void AddDeletedFlagUpdate(bool deletedFlag)
        {
            if (deletedFlag == IsDeleted) { return; }
            if (ChangeLog == null) { throw new ApplicationException("A row update cannot be registered when no database is open"); }
            ApplyDeletedFlagUpdate(Guid.NewGuid(), DateTime.UtcNow, deletedFlag);
        }

        /// <summary>
        /// A repeated update id is ignored. New flags are written to the change log with the table
        /// and row ids.
        /// </summary>
        internal void ApplyDeletedFlagUpdate(Guid updateId, DateTime updateDateTime, bool newDeleteFlag)
        {
            if (!UpdateStamp.ContainsId(updateId, _deletedFlag.Keys))
            {
                UpdateStamp newUpdate = new UpdateStamp(updateId, updateDateTime);
                _deletedFlag.Add(newUpdate, newDeleteFlag);
                if (ChangeLog != null)
                {
                    ChangeLog.WriteRowFlagSet(ParentTable.Id, _rowId, newUpdate, newDeleteFlag);
                }
            }
        }

        public RowValues Values => _values;

        /// <summary>
        /// The value of one field, as the grids bind it ("[fieldId].DisplayValueLatest").
        /// </summary>
        public Value this[Guid fieldId] => _values[fieldId];

        /// <summary>
        /// Latest-timestamp flag wins; a row with no flag history is live.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (_deletedFlag.Count == 0) { return false; }
                return _deletedFlag.Last().Value;
            }
        }

        public RowAttachment GetAttachment(Guid rowAttachmentId)
        {
            if (!_attachmentIds.ContainsKey(rowAttachmentId)) { throw new ApplicationException("Attachment ID " + rowAttachmentId.ToString() + " is not in the Projects " + Id.ToString()); }
            return _attachmentIds[rowAttachmentId];
        }

        /// <summary>
        /// Returns a new list each call, holding only attachments whose deleted state equals the
        /// filter, sorted by RowAttachment.CompareTo.
        /// </summary>
        public IReadOnlyList<RowAttachment> GetAttachments(bool deletedFlagFilter)
        {
            List<RowAttachment> returnList = new List<RowAttachment>();
            foreach (Guid attachmentId in _attachmentIds.Keys) { if (_attachmentIds[attachmentId].IsDeleted == deletedFlagFilter) { returnList.Add(_attachmentIds[attachmentId]); } }
            returnList.Sort();
            return returnList;
        }

        internal ISyncSession ChangeLog => _parentTable.ChangeLog;

        public Guid Id => _rowId;

        /// <summary>
        /// Passes the call depth down to the value, so calculated fields can track nesting while
        /// they resolve other fields.
        /// </summary>
        public string GetStoredValueLatest(Guid fieldId, uint callDepth)
        {
            return Values[fieldId].GetStoredValueLatest(callDepth);
        }

        /// <summary>
        /// Starts at depth 0. A circular calculation comes back as a marker string instead of an
        /// exception.
        /// </summary>
        public string GetStoredValueLatest(Guid fieldId)
        {
            return Values[fieldId].StoredValueLatest;
        }

        /// <summary>
        /// For a given field, returns that field's earliest update time, or null if the field is
        /// deleted or has none. A field outside the table throws. Guid.Empty asks for the earliest
        /// across all non-deleted fields.
        /// </summary>
        public DateTime? GetEarliestValueUpdate(Guid fieldId)
        {
            if (fieldId != Guid.Empty)
            {
                Field queryField = ParentTable.GetTableField(fieldId);
                if (queryField.IsDeleted) { return null; }
                if (_values[queryField.Id].EarliestUpdate.HasValue) { return _values[queryField.Id].EarliestUpdate.Value.Timestamp; } else { return null; }
            }
            DateTime? earliestUpdate = null;
            // Takes the minimum over fields that have updates. Fields A at 09:00, B at 08:00 and C
            // with none give 08:00; if no field has updates, the result is null.
            foreach (Field queryField in ParentTable.GetTableFields(false))
            {
                if (_values[queryField.Id].EarliestUpdate.HasValue)
                {
                    if (!earliestUpdate.HasValue || _values[queryField.Id].EarliestUpdate.Value.Timestamp < earliestUpdate)
                    {
                        earliestUpdate = _values[queryField.Id].EarliestUpdate.Value.Timestamp;
                    }
                }
            }
            return earliestUpdate;
        }

        /// <summary>
        /// Mirror of GetEarliestValueUpdate, taking the maximum instead. Fields A at 09:00 and B at
        /// 08:00 give 09:00.
        /// </summary>
        public DateTime? GetLatestValueUpdate(Guid fieldId)
        {
            if (fieldId != Guid.Empty)
            {
                Field queryField = ParentTable.GetTableField(fieldId);
                if (queryField.IsDeleted) { return null; }
                if (_values[queryField.Id].LatestUpdate.HasValue) { return _values[queryField.Id].LatestUpdate.Value.Timestamp; } else { return null; }
            }
            DateTime? latestUpdate = null;
            foreach (Field queryField in ParentTable.GetTableFields(false))
            {
                if (_values[queryField.Id].LatestUpdate.HasValue)
                {
                    if (!latestUpdate.HasValue || _values[queryField.Id].LatestUpdate.Value.Timestamp > latestUpdate)
                    {
                        latestUpdate = _values[queryField.Id].LatestUpdate.Value.Timestamp;
                    }
                }
            }
            return latestUpdate;
        }
    }
}
