/*
 * Owns a table's fields and rows, and keeps its name and deleted flag as histories keyed by
 * UpdateStamp, latest entry winning. Public Add* methods require an open store, validate, and then
 * call internal GetOrAdd* or Apply* methods that take supplied ids and write to the change log
 * only when a store exists. Field lists are built from the field dictionary, usually hiding
 * deleted fields except one named field id, so a deleted current selection stays listed. Name
 * checks compare against every table the parent database lists, case-insensitively.
 */
using CymeNex.Database.FieldDefinitions;
using Support;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CymeNex.Database
{
    public class Table
    {
        /// <summary>
        /// Enforced in ValidateName; the error text there also states 100, so both must change
        /// together.
        /// </summary>
        private const int TableNameMaxChars = 100;
        /// <summary>
        /// Row cap that AddRow applies only while the database is not linked.
        /// </summary>
        private const int TableRowMaxCount = 30;
        private Guid _tableId;
        private DatabaseContext _parentDatabase;
        /// <summary>
        /// Created on first use of AssociatedStorage and reused after that.
        /// </summary>
        private ViewRepository _storedFiles;
        private Dictionary<Guid, Field> _tableFields = new Dictionary<Guid, Field>();
        private Dictionary<Guid, Row> _tableRows = new Dictionary<Guid, Row>();
        private SortedDictionary<UpdateStamp, string> _name = new SortedDictionary<UpdateStamp, string>();
        private SortedDictionary<UpdateStamp, bool> _deletedFlag = new SortedDictionary<UpdateStamp, bool>();

        internal Table(DatabaseContext parentDatabase, Guid tableGuid)
        {
            if (tableGuid == Guid.Empty) { throw new ApplicationException("Table ID is not a valid GUID"); }
            _parentDatabase = parentDatabase;
            _tableId = tableGuid;
            // When a store is open, each newly constructed table is reported to the change log
            // with its id, so constructing a Table has a side effect on the store.
            if (ChangeLog != null) { ChangeLog.WriteDatabaseRemoval(tableGuid); }
        }

        public Guid Id
        {
            get { return _tableId; }
        }

        public DatabaseContext ParentDatabase
        {
            get { return _parentDatabase; }
        }

        public IReadOnlyList<RelationshipInfo> Relationships => _parentDatabase.GetReferencingFields(this);

        /// <summary>
        /// Throws if the database has no store. Otherwise it creates the repository once and
        /// returns the same instance on later calls.
        /// </summary>
        public ViewRepository AssociatedStorage
        {
            get
            {
                if (_storedFiles == null)
                {
                    if (_parentDatabase.Store == null) { throw new ApplicationException("This database does not have associated storage engaged"); }
                    _storedFiles = new ViewRepository(this);
                }
                return _storedFiles;
            }
        }

        /// <summary>
        /// Validation runs before the field is created, so a bad name or description adds nothing
        /// to the table or the store.
        /// </summary>
        public Field AddField(FieldDefinition fieldDefinition, string name, string description)
        {
            if (ChangeLog == null) { throw new ApplicationException("A field cannot be added to a table when no database is open"); }
            if (fieldDefinition == null) { throw new ApplicationException("A field cannot be added to a table when the FieldDefinition is null"); }
            // Guid.Empty is the field id to exclude, since no field exists yet.
            Field.ValidateName(this, Guid.Empty, name);
            Field.ValidateDescription(this, Guid.Empty, description);
            // The field is registered first, then receives its definition, name and description
            // updates, in that order.
            Field newField = GetOrAddField(Guid.NewGuid());
            newField.AddFieldDefinitionUpdate(fieldDefinition);
            newField.AddNameUpdate(name);
            newField.AddDescriptionUpdate(description);
            return newField;
        }

        /// <summary>
        /// Returns the existing field for a known id. Otherwise it creates and registers one and
        /// reports it to the store when one is open.
        /// </summary>
        internal Field GetOrAddField(Guid fieldId)
        {
            if (_tableFields.ContainsKey(fieldId)) { return _tableFields[fieldId]; }
            Field newField = new Field(this, fieldId);
            _tableFields.Add(fieldId, newField);
            if (ChangeLog != null) { _parentDatabase.Store.WriteFieldAddition(this.Id, newField.Id); }
            return newField;
        }

        /// <summary>
        /// The row cap counts deleted rows too: with 30 rows of any state and no link, the 31st
        /// call throws; a linked database has no cap here.
        /// </summary>
        public Row AddRow()
        {
            if (ChangeLog == null) { throw new ApplicationException("A row cannot be added to a table when no database is open"); }
            if (!_parentDatabase.IsLinked && _tableRows.Count >= TableRowMaxCount) { throw new ReportDisabledException("Maximum number of " + TableRowMaxCount.ToString() + " Rows allowed in Kit"); }
            return GetOrAddRow(Guid.NewGuid());
        }

        /// <summary>
        /// Known ids return the existing row without writing. New rows are reported to the change
        /// log when a store is open.
        /// </summary>
        internal Row GetOrAddRow(Guid rowId)
        {
            if (_tableRows.ContainsKey(rowId)) { return _tableRows[rowId]; }
            Row newRow = new Row(this, rowId);
            _tableRows.Add(rowId, newRow);
            if (ChangeLog != null) { ChangeLog.WriteTableRemoval(_tableId, rowId); }
            return newRow;
        }

        /// <summary>
        /// Rejects a name over 100 characters, a blank or whitespace-only name, or one matching
        /// another table's NameOriginal case-insensitively. The table's own id is skipped, so it
        /// can be renamed to a different casing of its own name.
        /// </summary>
        internal static void ValidateName(DatabaseContext currentDatabase, Guid tableId, string name)
        {
            if (name.Length > TableNameMaxChars) { throw new ReportDisabledException("Table name must not exceed 100 characters"); }
            if (name.Trim() == "") { throw new ReportDisabledException("Name must not be blank or white space"); }
            foreach (IdentifierListItem idAndName in currentDatabase.ListTables())
            {
                // For example, "Orders" is rejected when another listed table holds "ORDERS".
                if (idAndName.Id != tableId && currentDatabase.GetTable(idAndName.Id).NameOriginal.ToUpper() == name.ToUpper()) { throw new ReportDisabledException("Table name must not match any Table names, including deleted Tables"); }
            }
        }

        /// <summary>
        /// Compared with NameOriginal, not the decorated Name, so re-setting the stored name is a
        /// no-op.
        /// </summary>
        public void AddNameUpdate(string name)
        {
            if (name == NameOriginal) { return; }
            if (ChangeLog == null) { throw new ApplicationException("An update to a table name cannot be registered when no database is open"); }
            ValidateName(_parentDatabase, Id, name);
            ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
        }

        /// <summary>
        /// Idempotent per update id; the same update applied twice adds one history entry.
        /// </summary>
        internal void ApplyNameUpdate(Guid updateId, DateTime updateDateTime, string storedNewName)
        {
            if (!UpdateStamp.ContainsId(updateId, _name.Keys))
            {
                UpdateStamp newUpdate = new UpdateStamp(updateId, updateDateTime);
                _name.Add(newUpdate, storedNewName);
                if (ChangeLog != null)
                {
                    ChangeLog.WriteFieldTextValue(_tableId, newUpdate, storedNewName);
                }
            }
        }

        internal int NameUpdateCount => _name.Count;

        /// <summary>
        /// A no-op flag change returns before the store check.
        /// </summary>
        public void AddDeletedFlagUpdate(bool deletedFlag)
        {
            if (deletedFlag == IsDeleted) { return; }
            if (ChangeLog == null) { throw new ApplicationException("An update to a table deleted flag cannot be registered when no database is open"); }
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
                    ChangeLog.WriteFieldFlagValue(_tableId, newUpdate, newDeleteFlag);
                }
            }
        }

        internal int DeletedFlagUpdateCount => _deletedFlag.Count;

        internal IEnumerable<Field> AllFields => _tableFields.Values;

        public IReadOnlyList<IdentifierListItem> GetTableFieldList()
        {
            return GetIdentifierList(Guid.Empty);
        }

        /// <summary>
        /// Lists non-deleted fields plus includeField even if it is deleted, sorted.
        /// </summary>
        internal IReadOnlyList<IdentifierListItem> GetIdentifierList(Guid includeField, bool includeEmptyItem = false)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>();
            // The empty item is added before Sort, so its final position depends on
            // IdentifierListItem's ordering.
            if (includeEmptyItem) { returnItems.Add(new IdentifierListItem(Guid.Empty, "")); }
            foreach (Guid tableFieldId in _tableFields.Keys) { if (!_tableFields[tableFieldId].IsDeleted || includeField == tableFieldId) { returnItems.Add(new IdentifierListItem(tableFieldId, _tableFields[tableFieldId].Name)); } }
            returnItems.Sort();
            return returnItems;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a field is listed when it is stored and not
        /// deleted, or when it is includeField. includeField is listed even if it is calculated or
        /// deleted.
        /// </summary>
        internal IReadOnlyList<IdentifierListItem> GetStoredFieldList(Guid includeField)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>();
            foreach (Guid tableFieldId in _tableFields.Keys)
            {
                if (_tableFields[tableFieldId].FieldDefinition is FieldDefinitionStored && !_tableFields[tableFieldId].IsDeleted || includeField == tableFieldId)
                {
                    returnItems.Add(new IdentifierListItem(tableFieldId, _tableFields[tableFieldId].Name));
                }
            }
            returnItems.Sort();
            return returnItems;
        }

        /// <summary>
        /// Returns a new sorted list each call; includeDeleted true returns every field.
        /// </summary>
        public IReadOnlyList<Field> GetTableFields(bool includeDeleted)
        {
            List<Field> returnItems = new List<Field>();
            foreach (Guid tableFieldId in _tableFields.Keys) { if (!_tableFields[tableFieldId].IsDeleted || includeDeleted) { returnItems.Add(_tableFields[tableFieldId]); } }
            returnItems.Sort();
            return returnItems;
        }

        public bool DoesTableFieldExist(Guid tableFieldId)
        {
            return _tableFields.ContainsKey(tableFieldId);
        }

        public Field GetTableField(Guid tableFieldId)
        {
            if (!_tableFields.ContainsKey(tableFieldId)) { throw new ApplicationException("Field ID " + tableFieldId.ToString() + " is not in the Projects " + Id.ToString()); }
            return _tableFields[tableFieldId];
        }

        /// <summary>
        /// Matches with "is", so subclasses of T count. Deleted fields count too, and the first
        /// match in dictionary order is used.
        /// </summary>
        internal bool HasFieldOfType<T>() where T : FieldDefinition
        {
            foreach (Field field in _tableFields.Values) { if (field.FieldDefinition is T) { return true; } }
            return false;
        }

        internal Field GetFieldOfType<T>() where T : FieldDefinition
        {
            foreach (Field field in _tableFields.Values) { if (field.FieldDefinition is T) { return field; } }
            throw new ApplicationException("No Field of type " + typeof(T).Name + " exists within the Projects " + Id.ToString());
        }

        /// <summary>
        /// Keeps the field sort order from GetTableFields and does not sort again. A field matches
        /// if any bit of attribute is set in its ValueAlignment, or if it is includeField.
        /// </summary>
        internal IReadOnlyList<IdentifierListItem> GetFieldsWithFlag(AccessFlags attribute, Guid includeField)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>();
            foreach (Field field in GetTableFields(true)) { if ((field.FieldDefinition.ValueAlignment & attribute) != 0 && !field.IsDeleted || field.Id == includeField) { returnItems.Add(new IdentifierListItem(field.Id, field.Name)); } }
            return returnItems;
        }

        internal IReadOnlyList<IdentifierListItem> GetFieldsWithoutFlags(Guid includeField)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>();
            foreach (Field field in GetTableFields(true)) { if (field.FieldDefinition.ValueAlignment == 0 && !field.IsDeleted || field.Id == includeField) { returnItems.Add(new IdentifierListItem(field.Id, field.Name)); } }
            return returnItems;
        }

        /// <summary>
        /// Uses an exact runtime type match, so subclasses of type are excluded, unlike
        /// HasFieldOfType.
        /// </summary>
        internal IReadOnlyList<IdentifierListItem> GetFieldsOfDefinitionType(Type type, Guid includeField)
        {
            List<IdentifierListItem> returnItems = new List<IdentifierListItem>();
            foreach (Field field in GetTableFields(true)) { if (field.FieldDefinition.GetType() == type && !field.IsDeleted || field.Id == includeField) { returnItems.Add(new IdentifierListItem(field.Id, field.Name)); } }
            return returnItems;
        }

        /// <summary>
        /// Counts every row, deleted ones included; TableRows likewise returns all rows in no set
        /// order.
        /// </summary>
        public int TableRowCount
        {
            get { return _tableRows.Count; }
        }

        public IEnumerable<Row> TableRows
        {
            get { return _tableRows.Values; }
        }

        public bool DoesTableRowExist(Guid rowId)
        {
            return _tableRows.ContainsKey(rowId);
        }

        public Row GetTableRow(Guid rowId)
        {
            if (!_tableRows.ContainsKey(rowId)) { throw new ApplicationException("Row ID " + rowId.ToString() + " is not in the Projects " + Id.ToString()); }
            return _tableRows[rowId];
        }

        /// <summary>
        /// The latest stored name, or the error text before any name update.
        /// </summary>
        public string NameOriginal
        {
            get
            {
                if (_name.Count == 0) { return "App Open Error - Call Developer"; }
                return _name.Last().Value;
            }
        }

        /// <summary>
        /// When more than one table shares this name, each gets a suffix followed by its own id and
        /// a closing parenthesis, so both stay distinguishable in lists.
        /// </summary>
        public string Name
        {
            get
            {
                string returnValue = NameOriginal;
                if (_parentDatabase.CountTablesNamed(returnValue) > 1) { returnValue = returnValue + LanguageUtilities.AppendForNameMakingUnique + _tableId.ToString() + ")"; }
                return returnValue;
            }
        }

        public bool IsDeleted
        {
            get
            {
                if (_deletedFlag.Count == 0) { return false; }
                return _deletedFlag.Last().Value;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against each field's stored name, deleted fields included.
        /// </summary>
        internal uint CountFieldsNamed(string nameToMatch)
        {
            uint returnCount = 0;
            foreach (Guid fieldId in _tableFields.Keys)
            {
                if (nameToMatch == _tableFields[fieldId].NameOriginal) { returnCount++; }
            }
            return returnCount;
        }

        /// <summary>
        /// Counts other live rows whose formatted edit value equals the given value after both are
        /// uppercased and trimmed. For example, " abc " matches a row that formats to "ABC". The
        /// passed value itself is normalized but not formatted.
        /// </summary>
        internal uint CountDuplicateValues(Field field, Row rowToExclude, string storedValue)
        {
            storedValue = storedValue.ToUpper().Trim();
            uint returnCount = 0;
            foreach (Row row in TableRows)
            {
                if (row != rowToExclude && !row.IsDeleted && field.FormatDisplayValue(row.Values[field.Id].EditValueLatest).ToUpper().Trim() == storedValue) { returnCount++; }
            }
            return returnCount;
        }

        /// <summary>
        /// The parent database's store; null means no database is open.
        /// </summary>
        internal ISyncSession ChangeLog => _parentDatabase.Store;
    }
}
