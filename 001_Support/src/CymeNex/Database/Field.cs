/*
 * Keeps a table column's properties as four append-only histories of stamped updates: name,
 * description, deleted flag and field definition. Each property is answered from the entry that
 * sorts last under UpdateStamp ordering, or from a fallback when its history is empty. The public
 * Add methods first require a sync session and skip no-op changes. Where a check exists, they
 * validate, then call the matching internal Apply method with a fresh Guid and the UTC time. Apply
 * records each update id once and writes it to the session when one is present. Formatting,
 * parsing, comparison and random values are delegated to the current FieldDefinition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Support;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace CymeNex.Database
{
    public class Field : IComparer<ValueListItem>, IComparer<string>, IComparable<Field>
    {
        /// <summary>
        /// Limits are counted in string characters, so a name of exactly 100 characters passes and
        /// 101 is rejected.
        /// </summary>
        private const int MaxNameLength = 100;
        private const int MaxDescriptionLength = 1000;

        private Guid _Id;
        private Table _ParentTable;
        /// <summary>
        /// The SortedDictionary keeps each history ordered by UpdateStamp, so Last() yields the
        /// current value without a separate "current" field.
        /// </summary>
        private SortedDictionary<UpdateStamp, string> _NameUpdates = new SortedDictionary<UpdateStamp, string>();
        private SortedDictionary<UpdateStamp, string> _DescriptionUpdates = new SortedDictionary<UpdateStamp, string>();
        private SortedDictionary<UpdateStamp, bool> _DeletedFlagUpdates = new SortedDictionary<UpdateStamp, bool>();
        private SortedDictionary<UpdateStamp, FieldDefinition> _FieldDefinitionUpdates = new SortedDictionary<UpdateStamp, FieldDefinition>();

        /// <summary>
        /// An empty id is rejected, because the id is the key that ties updates, row values and
        /// lookups to this field.
        /// </summary>
        internal Field(Table parentTable, Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ApplicationException(StringTable.GetString(47979));
            }

            _ParentTable = parentTable;
            _Id = id;
        }

        public Guid Id
        {
            get { return _Id; }
        }

        public Table ParentTable
        {
            get { return _ParentTable; }
        }

        /// <summary>
        /// The name must not be null. Length is checked first, then blank or whitespace-only names,
        /// then uniqueness within the table.
        /// </summary>
        internal static void ValidateName(Table table, Guid fieldId, string name)
        {
            if (name.Length > MaxNameLength)
            {
                throw new ReportDisabledException(StringTable.GetString(31466) + MaxNameLength.ToString() + StringTable.GetString(31360));
            }

            if (name.Trim() == "")
            {
                throw new ReportDisabledException(StringTable.GetString(47881));
            }

            // Uniqueness ignores case and skips the field with fieldId. A field can therefore
            // change only the case of its own name. For example, "amount" can become "Amount",
            // while a second field can't take "AMOUNT".
            foreach (Field field in table.AllFields)
            {
                if (field.Id != fieldId && field.NameOriginal.ToUpper() == name.ToUpper())
                {
                    throw new ReportDisabledException(StringTable.GetString(47907));
                }
            }
        }

        internal static void ValidateDescription(Table table, Guid fieldId, string description)
        {
            if (description.Length > MaxDescriptionLength)
            {
                throw new ReportDisabledException(StringTable.GetString(48029) + MaxDescriptionLength.ToString() + StringTable.GetString(31360));
            }
        }

        /// <summary>
        /// The equality test is exact and case-sensitive, so a case-only rename still goes on to
        /// validation and is recorded.
        /// </summary>
        public void AddNameUpdate(string name)
        {
            if (name == NameOriginal)
            {
                return;
            }

            if (Persistence == null)
            {
                throw new ApplicationException(StringTable.GetString(48060));
            }

            ValidateName(ParentTable, _Id, name);
            ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
        }

        /// <summary>
        /// Internal callers can apply an update with a known id and timestamp. Applying the same id
        /// again changes nothing and writes nothing, which makes repeated application idempotent.
        /// </summary>
        internal void ApplyNameUpdate(Guid updateId, DateTime timestamp, string name)
        {
            if (!UpdateStamp.ContainsId(updateId, _NameUpdates.Keys))
            {
                UpdateStamp stamp = new UpdateStamp(updateId, timestamp);
                _NameUpdates.Add(stamp, name);
                // With no session the update still takes effect in memory. Only the public Add
                // methods insist on a session.
                if (Persistence != null)
                {
                    Persistence.WriteRowTextValue(_ParentTable.Id, _Id, stamp, name);
                }
            }
        }

        internal int NameChangeCount
        {
            get { return _NameUpdates.Count; }
        }

        public void AddDescriptionUpdate(string description)
        {
            if (description == Description)
            {
                return;
            }

            if (Persistence == null)
            {
                throw new ApplicationException(StringTable.GetString(47208));
            }

            ValidateDescription(ParentTable, _Id, description);
            ApplyDescriptionUpdate(Guid.NewGuid(), DateTime.UtcNow, description);
        }

        internal void ApplyDescriptionUpdate(Guid updateId, DateTime timestamp, string description)
        {
            if (!UpdateStamp.ContainsId(updateId, _DescriptionUpdates.Keys))
            {
                UpdateStamp stamp = new UpdateStamp(updateId, timestamp);
                _DescriptionUpdates.Add(stamp, description);
                if (Persistence != null)
                {
                    Persistence.WriteRowTextUpdate(_ParentTable.Id, _Id, stamp, description);
                }
            }
        }

        internal int DescriptionChangeCount
        {
            get { return _DescriptionUpdates.Count; }
        }

        /// <summary>
        /// The prefix comes from StringTable and is tested against the raw NameOriginal, not the
        /// disambiguated Name.
        /// </summary>
        public bool IsHidden
        {
            get { return NameOriginal.StartsWith(StringTable.GetString(47309)); }
        }

        public void AddDeletedFlagUpdate(bool deletedFlag)
        {
            if (deletedFlag == IsDeleted)
            {
                return;
            }

            if (Persistence == null)
            {
                throw new ApplicationException(StringTable.GetString(47307));
            }

            ApplyDeletedFlagUpdate(Guid.NewGuid(), DateTime.UtcNow, deletedFlag);
        }

        internal void ApplyDeletedFlagUpdate(Guid updateId, DateTime timestamp, bool deletedFlag)
        {
            if (!UpdateStamp.ContainsId(updateId, _DeletedFlagUpdates.Keys))
            {
                UpdateStamp stamp = new UpdateStamp(updateId, timestamp);
                _DeletedFlagUpdates.Add(stamp, deletedFlag);
                if (Persistence != null)
                {
                    Persistence.WriteRowFlagUpdate(_ParentTable.Id, _Id, stamp, deletedFlag);
                }
            }
        }

        /// <summary>
        /// The session check comes before the null check, so a missing session is reported even
        /// when newDefinition is null. Before any update, the comparison is made against the
        /// fallback definition.
        /// </summary>
        public void AddFieldDefinitionUpdate(FieldDefinition newDefinition)
        {
            if (Persistence == null)
            {
                throw new ApplicationException(StringTable.GetString(47279));
            }

            if (newDefinition == null)
            {
                throw new ApplicationException(StringTable.GetString(47365));
            }

            if (FieldDefinition.IsSameDefinition(newDefinition))
            {
                return;
            }

            // The first definition may be of either kind. After that, a change between calculated
            // and non-calculated is refused, while changes within the same kind are allowed.
            if (_FieldDefinitionUpdates.Count != 0 && FieldDefinition.IsCalculated != newDefinition.IsCalculated)
            {
                throw new ApplicationException(StringTable.GetString(47561));
            }

            ApplyFieldDefinitionUpdate(Guid.NewGuid(), DateTime.UtcNow, newDefinition);
        }

        internal void ApplyFieldDefinitionUpdate(Guid updateId, DateTime timestamp, FieldDefinition definition)
        {
            if (!UpdateStamp.ContainsId(updateId, _FieldDefinitionUpdates.Keys))
            {
                UpdateStamp stamp = new UpdateStamp(updateId, timestamp);
                _FieldDefinitionUpdates.Add(stamp, definition);
                if (Persistence != null)
                {
                    // Only the definition's type id and parameter pairs are persisted, not the
                    // object itself.
                    Persistence.WriteRecordFieldsUpdate(_ParentTable.Id, _Id, stamp, definition.FieldDefinitionTypeId, definition.ParameterIdPairs);
                }
            }
        }

        internal bool IsCalculated
        {
            get { return FieldDefinition is FieldDefinitionCalculated; }
        }

        internal bool IsSearchable
        {
            get { return FieldDefinition.HasNoEditor; }
        }

        /// <summary>
        /// Returns a StringTable fallback text when the field has never been named.
        /// </summary>
        public string NameOriginal
        {
            get
            {
                if (_NameUpdates.Count == 0)
                {
                    return StringTable.GetString(47541);
                }
                return _NameUpdates.Last().Value;
            }
        }

        /// <summary>
        /// Display names are made unique on demand. If two or more fields share NameOriginal, this
        /// field's id is appended between two StringTable fragments. For example, two fields both
        /// named "Total" each get their own Guid appended, while a lone "Total" stays as it is.
        /// </summary>
        public string Name
        {
            get
            {
                string name = NameOriginal;
                if (_ParentTable.CountFieldsNamed(name) > 1u)
                {
                    name = name + StringTable.GetString(47547) + _Id.ToString() + StringTable.GetString(3109);
                }
                return name;
            }
        }

        public string Description
        {
            get
            {
                if (_DescriptionUpdates.Count == 0)
                {
                    return "";
                }
                return _DescriptionUpdates.Last().Value;
            }
        }

        public bool IsDeleted
        {
            get
            {
                if (_DeletedFlagUpdates.Count == 0)
                {
                    return false;
                }
                return _DeletedFlagUpdates.Last().Value;
            }
        }

        public string IsDeletedDescription
        {
            get
            {
                if (IsDeleted)
                {
                    return StringTable.GetString(18427);
                }
                return "";
            }
        }

        /// <summary>
        /// With an empty history, a new FieldDefinitionCalculated_UndefinedDefault instance is
        /// built on every read, so successive reads return different objects.
        /// </summary>
        public FieldDefinition FieldDefinition
        {
            get
            {
                if (_FieldDefinitionUpdates.Count == 0)
                {
                    return new FieldDefinitionCalculated_UndefinedDefault();
                }
                return _FieldDefinitionUpdates.Last().Value;
            }
        }

        /// <summary>
        /// The cast is checked, so a field of the other kind throws a message naming the field
        /// instead of returning null. StoredDefinition below does the same for stored fields.
        /// </summary>
        internal FieldDefinitionCalculated CalculatedDefinition
        {
            get
            {
                FieldDefinitionCalculated definition = FieldDefinition as FieldDefinitionCalculated;
                if (definition == null)
                {
                    throw new ApplicationException(StringTable.GetString(47524) + Name + StringTable.GetString(47532));
                }
                return definition;
            }
        }

        internal FieldDefinitionStored StoredDefinition
        {
            get
            {
                FieldDefinitionStored definition = FieldDefinition as FieldDefinitionStored;
                if (definition == null)
                {
                    throw new ApplicationException(StringTable.GetString(47524) + Name + StringTable.GetString(46618));
                }
                return definition;
            }
        }

        public string FieldDefinitionName
        {
            get { return FieldDefinition.Description; }
        }

        public TextAlignment FieldTextAlignment
        {
            get { return FieldDefinition.FieldTextAlignment; }
        }

        public bool FieldFillsRemainingSpace
        {
            get { return FieldDefinition.FieldFillsRemainingSpace; }
        }

        public bool FieldIsHyperlink
        {
            get { return FieldDefinition.FieldIsHyperlink; }
        }

        /// <summary>
        /// FormatStoredValue and ParseStoredValue use the definition's default format and parse.
        /// FormatDisplayValue uses FormatChecked, the method DataEntryField uses after a value has
        /// converted to storage successfully.
        /// </summary>
        internal string FormatStoredValue(string storedValue)
        {
            return FieldDefinition.FormatDefault(storedValue);
        }

        internal object ParseStoredValue(string storedValue)
        {
            return FieldDefinition.ParseDefault(storedValue);
        }

        internal string FormatDisplayValue(string storedValue)
        {
            return FieldDefinition.FormatChecked(storedValue);
        }

        /// <summary>
        /// Builds the choices offered for editing this field: the empty value first, then each
        /// distinct latest stored value from every row.
        /// </summary>
        public IReadOnlyList<string> PreviousEditValues
        {
            get
            {
                List<string> storedValues = new List<string>();
                storedValues.Add("");
                foreach (Row row in ParentTable.TableRows)
                {
                    string storedValue = row.Values[_Id].StoredValueLatest;
                    if (!storedValues.Contains(storedValue))
                    {
                        storedValues.Add(storedValue);
                    }
                }
                // Sorting uses Compare(string, string) on this field, so the order follows the
                // definition's CompareSafely rather than plain text order.
                storedValues.Sort(this);

                List<string> displayValues = new List<string>();
                // Deduplication is repeated on display text. Two different stored values that
                // format to the same text appear once, at the place of the first.
                foreach (string storedValue in storedValues)
                {
                    string displayValue = FormatDisplayValue(storedValue);
                    if (!displayValues.Contains(displayValue))
                    {
                        displayValues.Add(displayValue);
                    }
                }
                return displayValues;
            }
        }

        /// <summary>
        /// The calculated check gives its own message before StoredDefinition would throw for a
        /// non-stored definition.
        /// </summary>
        internal string GenerateRandomValue(Random random, int size)
        {
            if (IsCalculated)
            {
                throw new ApplicationException(StringTable.GetString(46836));
            }
            return StoredDefinition.GenerateRandomValue(random, size);
        }

        /// <summary>
        /// Items are ordered by their sort-field stored values under this field's definition. A tie
        /// is broken by string.CompareTo on StoredValue, which is culture-sensitive.
        /// </summary>
        public int Compare(ValueListItem x, ValueListItem y)
        {
            int result = Compare(x.SortFieldStoredValue, y.SortFieldStoredValue);
            if (result == 0)
            {
                return x.StoredValue.CompareTo(y.StoredValue);
            }
            return result;
        }

        public int Compare(string storedValueX, string storedValueY)
        {
            return FieldDefinition.CompareSafely(storedValueX, storedValueY);
        }

        /// <summary>
        /// Orders by raw name and then by id, so fields with equal names still sort in a fixed,
        /// repeatable order.
        /// </summary>
        public int CompareTo(Field other)
        {
            int result = NameOriginal.CompareTo(other.NameOriginal);
            if (result == 0)
            {
                return Id.CompareTo(other.Id);
            }
            return result;
        }

        /// <summary>
        /// The session is borrowed from the parent table on each access. A null result is what the
        /// Add methods treat as "no session".
        /// </summary>
        internal ISyncSession Persistence
        {
            get { return _ParentTable.ChangeLog; }
        }
    }
}
