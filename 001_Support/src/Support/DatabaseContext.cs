/*
 * Owns the in-memory tables of one database id, keyed by table id, plus an optional sync session
 * (Store). The session persists changes and backs the lazily created Settings, Options and
 * TableManager helpers. Listing, field search, relationship search and name counting all scan the
 * same dictionary. Edit permission comes from an optional Link that can be set only once. Dispose
 * drops the table dictionary, Options and Settings, and disposes the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DatabasePersistence;

namespace Support
{
    public class DatabaseContext : IDisposable, IEditPermission
    {
        private Guid _DatabaseId;
        private ISyncSession _Store;
        private IEditPermission _Link;
        private DatabaseSettings _Settings;
        private SyncLocationStore _Options;
        private DocumentExporter _TableManager;
        private bool _IsDisposed;
        private Dictionary<Guid, Table> _Tables = new Dictionary<Guid, Table>();

        /// <summary>
        /// An empty id is rejected, which the store-taking constructor inherits through
        /// this(databaseId).
        /// </summary>
        internal DatabaseContext(Guid databaseId)
        {
            if (databaseId == Guid.Empty)
            {
                throw new ApplicationException(StringTable.GetString(48404));
            }

            _DatabaseId = databaseId;
        }

        /// <summary>
        /// The database id is written into the session as soon as the context is built, so the
        /// store is stamped before any table work begins.
        /// </summary>
        internal DatabaseContext(Guid databaseId, ISyncSession store) : this(databaseId)
        {
            _Store = store;
            _Store.WriteDatabaseId(databaseId);
        }

        public Guid DatabaseId
        {
            get { return _DatabaseId; }
        }

        public string Name
        {
            get
            {
                if (_Store == null)
                {
                    return null;
                }
                else
                {
                    return _Store.Name;
                }
            }
        }

        public string Description
        {
            get
            {
                if (_Store == null)
                {
                    return null;
                }
                else
                {
                    return _Store.Description;
                }
            }
        }

        /// <summary>
        /// Created once on first access and then cached. Access throws if no store has been set.
        /// Options and TableManager follow the same pattern.
        /// </summary>
        public DatabaseSettings Settings
        {
            get
            {
                if (_Settings == null)
                {
                    if (Store == null)
                    {
                        throw new ApplicationException(StringTable.GetString(48447));
                    }
                    _Settings = new DatabaseSettings(this, Store);
                }
                return _Settings;
            }
        }

        public SyncLocationStore Options
        {
            get
            {
                if (_Options == null)
                {
                    if (Store == null)
                    {
                        throw new ApplicationException(StringTable.GetString(48612));
                    }
                    _Options = new SyncLocationStore(Store);
                }
                return _Options;
            }
        }

        public DocumentExporter TableManager
        {
            get
            {
                if (_TableManager == null)
                {
                    if (Store == null)
                    {
                        throw new ApplicationException(StringTable.GetString(48556));
                    }
                    _TableManager = new DocumentExporter(this, Store);
                }
                return _TableManager;
            }
        }

        public string StoragePath
        {
            get
            {
                if (Store == null)
                {
                    throw new ApplicationException(StringTable.GetString(47644));
                }
                return Store.OutputText;
            }
        }

        /// <summary>
        /// The finalizer path passes false, so the store is disposed only through an explicit
        /// Dispose call.
        /// </summary>
        ~DatabaseContext()
        {
            Dispose(false);
        }

        public bool IsDisposed
        {
            get { return _IsDisposed; }
        }

        /// <summary>
        /// The references are cleared before the guarded Dispose(true). A second call therefore
        /// clears them again, but the store is disposed only once because of _IsDisposed.
        /// </summary>
        public void Dispose()
        {
            _Tables = null;
            _Options = null;
            _Settings = null;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_IsDisposed)
            {
                return;
            }

            if (disposing && _Store != null)
            {
                _Store.Dispose();
            }

            _IsDisposed = true;
        }

        /// <summary>
        /// The link can be assigned only while it is null. A second assignment throws, even when
        /// the value is the same or null.
        /// </summary>
        internal IEditPermission Link
        {
            get { return _Link; }
            set
            {
                if (_Link != null)
                {
                    throw new ApplicationException(StringTable.GetString(47819));
                }
                _Link = value;
            }
        }

        internal ISyncSession Store
        {
            get { return _Store; }
            set { _Store = value; }
        }

        /// <summary>
        /// Validation passes Guid.Empty as the table id, so every existing table is compared
        /// against the new name. A fresh id then guarantees that a new Table is created before its
        /// first name update is applied.
        /// </summary>
        public Table CreateTable(string name)
        {
            if (_Store == null)
            {
                throw new ApplicationException(StringTable.GetString(47775));
            }

            Table.ValidateName(this, Guid.Empty, name);
            Table table = GetOrAddTable(Guid.NewGuid());
            table.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return table;
        }

        /// <summary>
        /// Returns the existing table for a known id. Otherwise it creates and registers an empty
        /// one, so repeated calls with the same id share one instance.
        /// </summary>
        internal Table GetOrAddTable(Guid tableId)
        {
            if (_Tables.ContainsKey(tableId))
            {
                return _Tables[tableId];
            }

            Table table = new Table(this, tableId);
            _Tables.Add(tableId, table);
            return table;
        }

        /// <summary>
        /// Returns a copy of the keys, so callers may add tables while iterating over the result.
        /// </summary>
        internal IReadOnlyList<Guid> TableIds
        {
            get
            {
                List<Guid> tableIds = new List<Guid>(_Tables.Keys.Count);
                foreach (Guid tableId in _Tables.Keys)
                {
                    tableIds.Add(tableId);
                }
                return tableIds;
            }
        }

        public IReadOnlyList<IdentifierListItem> ListTables()
        {
            return ListTablesIncluding(Guid.Empty);
        }

        /// <summary>
        /// Lists non-deleted tables, plus the one deleted table whose id equals includedTableId.
        /// The null check makes it return an empty list after Dispose has cleared _Tables.
        /// </summary>
        public IReadOnlyList<IdentifierListItem> ListTablesIncluding(Guid includedTableId)
        {
            List<IdentifierListItem> output = new List<IdentifierListItem>();
            if (_Tables != null)
            {
                foreach (Guid tableId in _Tables.Keys)
                {
                    if (!_Tables[tableId].IsDeleted || includedTableId == tableId)
                    {
                        output.Add(new IdentifierListItem(tableId, _Tables[tableId].Name));
                    }
                }
                output.Sort();
            }
            return output;
        }

        public IReadOnlyList<IdentifierListItem> ListDeletedTables()
        {
            List<IdentifierListItem> output = new List<IdentifierListItem>();
            if (_Tables != null)
            {
                foreach (Guid tableId in _Tables.Keys)
                {
                    if (_Tables[tableId].IsDeleted)
                    {
                        output.Add(new IdentifierListItem(tableId, _Tables[tableId].Name));
                    }
                }
                output.Sort();
            }
            return output;
        }

        public bool ContainsTable(Guid tableId)
        {
            return _Tables.ContainsKey(tableId);
        }

        public Table GetTable(Guid tableId)
        {
            if (!_Tables.ContainsKey(tableId))
            {
                throw new ApplicationException(StringTable.GetString(47789) + tableId.ToString());
            }
            return _Tables[tableId];
        }

        /// <summary>
        /// Searches tables in dictionary order and returns the first match. If no table holds the
        /// id, it throws with that id in the message.
        /// </summary>
        public Field FindField(Guid fieldId)
        {
            foreach (Table table in _Tables.Values)
            {
                if (table.DoesTableFieldExist(fieldId))
                {
                    return table.GetTableField(fieldId);
                }
            }
            throw new ApplicationException(StringTable.GetString(47963) + fieldId.ToString() + StringTable.GetString(47939));
        }

        /// <summary>
        /// Without a link the context reports false. Otherwise it reports the link's CanEdit, and
        /// the explicit CanEdit below forwards to this value, so permission passes along a chain of
        /// linked contexts.
        /// </summary>
        public bool IsLinked
        {
            get
            {
                if (_Link == null)
                {
                    return false;
                }
                return _Link.CanEdit;
            }
        }

        bool IEditPermission.CanEdit
        {
            get { return IsLinked; }
        }

        /// <summary>
        /// Skips deleted tables and deleted fields. It collects each field whose reference
        /// definition points at referencedTable and sorts the result with RelationshipInfo's own
        /// ordering.
        /// </summary>
        internal IReadOnlyList<RelationshipInfo> GetReferencingFields(Table referencedTable)
        {
            List<RelationshipInfo> relationships = new List<RelationshipInfo>();
            foreach (Table table in _Tables.Values)
            {
                if (!table.IsDeleted)
                {
                    foreach (Field field in table.AllFields)
                    {
                        if (!field.IsDeleted && field.FieldDefinition is FieldDefinition_Reference && ((FieldDefinition_Reference)field.FieldDefinition).ReferencedTable == referencedTable)
                        {
                            relationships.Add(new RelationshipInfo(referencedTable, table, field));
                        }
                    }
                }
            }
            relationships.Sort();
            return relationships;
        }

        /// <summary>
        /// The count is exact and case-sensitive, and it includes deleted tables.
        /// </summary>
        internal uint CountTablesNamed(string name)
        {
            uint count = 0u;
            foreach (Guid tableId in _Tables.Keys)
            {
                if (name == _Tables[tableId].NameOriginal)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
