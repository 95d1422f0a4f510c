/*
 * Holds one session, keyed by a non-empty Guid, that caches Record objects by id and lazily builds
 * query, lookup and content helpers over an optional repository store. Records are created and
 * cached through RecordFor, so every caller asking for the same id gets the same Record instance,
 * and the listing and search methods walk that cache. Each helper needs a store and throws
 * ApplicationException when none is set. Dispose drops the cache and helper references and
 * disposes the store. The finalizer runs the same path without touching the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Catalog
{
    internal class DataSession : System.IDisposable, IActivatable
    {
        private System.Guid sessionId;

        /// <summary>
        /// An empty Guid is rejected here, so every session has a real id. The store-taking
        /// constructor runs this check before it uses the store.
        /// </summary>
        internal DataSession(System.Guid sessionId) {
            if (sessionId == System.Guid.Empty)
                throw new System.ApplicationException(ResourceStrings.GetString(53409));
            this.sessionId = sessionId;
        }

        internal DataSession(System.Guid sessionId, IRepositorySession store) : this(sessionId) {
            this.store = store;
            // The session id is written to the store as soon as the store is attached.
            this.store.WriteDatabaseSelect(sessionId);
        }

        public System.Guid SessionId
        {
            get
            {
                return this.sessionId;
            }
        }

        /// <summary>
        /// StoreTitle and StoreDescription return null when no store is attached, unlike StorePath
        /// and the helpers below, which throw.
        /// </summary>
        public string StoreTitle {
            get {
                if (this.store == null)
                    return null;
                return this.store.Path;
            }
        }

        public string StoreDescription {
            get {
                if (this.store == null)
                    return null;
                return this.store.Owner;
            }
        }

        /// <summary>
        /// Cache of every Record created through RecordFor, keyed by record id. Dispose sets it to
        /// null.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, Record> records = new System.Collections.Generic.Dictionary<System.Guid, Record>();
        private IRepositorySession store;
        private IActivatable parentSession;
        private ProfileSettings query;
        private ItemCatalog2 lookup;
        private ContentBuilder table;

        /// <summary>
        /// Query is built on first access and then reused. The store check runs only until the
        /// first successful build, so later changes to Store do not rebuild it. Lookup and Table
        /// follow the same pattern.
        /// </summary>
        public ProfileSettings Query {
            get {
                if (this.query == null) {
                    if (this.Store == null)
                        throw new System.ApplicationException(ResourceStrings.GetString(53452));
                    this.query = new ProfileSettings(this, this.Store);
                }
                return this.query;
            }
        }

        public ItemCatalog2 Lookup {
            get {
                if (this.lookup == null) {
                    if (this.Store == null)
                        throw new System.ApplicationException(ResourceStrings.GetString(53265));
                    this.lookup = new ItemCatalog2(this.Store);
                }
                return this.lookup;
            }
        }

        public ContentBuilder Table {
            get {
                if (this.table == null) {
                    if (this.Store == null)
                        throw new System.ApplicationException(ResourceStrings.GetString(53337));
                    this.table = new ContentBuilder(this, this.Store);
                }
                return this.table;
            }
        }

        public string StorePath {
            get {
                if (this.Store == null)
                    throw new System.ApplicationException(ResourceStrings.GetString(54185));
                return this.Store.Description;
            }
        }

        /// <summary>
        /// Finalizer path: Dispose(false) marks the session disposed without disposing the store,
        /// because other managed objects may already have been finalized.
        /// </summary>
        ~DataSession() {
            this.Dispose(false);
        }

        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }

        /// <summary>
        /// The cache, lookup and query references are cleared before the store is disposed, but the
        /// Table helper is not cleared. SuppressFinalize stops the finalizer from running this
        /// again later.
        /// </summary>
        public void Dispose() {
            this.records = null;
            this.lookup = null;
            this.query = null;
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The isDisposed flag turns repeat calls into no-ops, so the store is disposed at most
        /// once.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (this.isDisposed)
                return;
            if (disposing) {
                if (this.store != null)
                    this.store.Dispose();
            }
            this.isDisposed = true;
        }

        private bool isDisposed = false;

        /// <summary>
        /// A parent can be assigned only while none is set, and a second assignment throws.
        /// Assigning null while none is set leaves the slot open.
        /// </summary>
        internal IActivatable ParentSession
        {
            get
            {
                return this.parentSession;
            }
            set
            {
                if (this.parentSession != null)
                    throw new System.ApplicationException(ResourceStrings.GetString(54264));
                this.parentSession = value;
            }
        }

        internal IRepositorySession Store
        {
            get
            {
                return this.store;
            }
            set
            {
                this.store = value;
            }
        }

        /// <summary>
        /// Needs a store and a name that Record.ValidateName accepts for an empty id. The new
        /// record gets a fresh Guid, and its name is recorded as an update timestamped in UTC under
        /// a second fresh Guid.
        /// </summary>
        public Record CreateRecordSet(string name) {
            if (this.store == null)
                throw new System.ApplicationException(ResourceStrings.GetString(54060));
            Record.ValidateName(this, System.Guid.Empty, name);
            Record record = this.RecordFor(System.Guid.NewGuid());
            record.AddNameUpdate(System.Guid.NewGuid(), System.DateTime.UtcNow, name);
            return record;
        }

        /// <summary>
        /// Get-or-create: returns the cached Record for the id, or creates, caches and returns a
        /// new one. An id therefore never maps to two Record instances.
        /// </summary>
        internal Record RecordFor(System.Guid id) {
            if (this.records.ContainsKey(id))
                return this.records[id];
            Record record = new Record(this, id);
            this.records.Add(id, record);
            return record;
        }

        /// <summary>
        /// Copies the current keys into a new list, so callers can keep the list while records are
        /// being added.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<System.Guid> RecordIds
        {
            get
            {
                System.Collections.Generic.List<System.Guid> ids = new System.Collections.Generic.List<System.Guid>(this.records.Keys.Count);
                foreach (System.Guid id in this.records.Keys) {
                    ids.Add(id);
                }
                return ids;
            }
        }

        public System.Collections.Generic.IReadOnlyList<IdentifiedName> ListRecords() {
            return this.ListRecordsFor(System.Guid.Empty);
        }

        /// <summary>
        /// Takes records whose Enabled is false, plus the one whose id matches includedId whatever
        /// its state, and sorts them using IdentifiedName's ordering. After Dispose the cache is
        /// null and the result is empty. Example: with record A enabled and record B not,
        /// includedId = A's id gives both, while Guid.Empty, as ListRecords passes, gives only B.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IdentifiedName> ListRecordsFor(System.Guid includedId) {
            System.Collections.Generic.List<IdentifiedName> result = new System.Collections.Generic.List<IdentifiedName>();
            if (this.records != null) {
                foreach (System.Guid id in this.records.Keys) {
                    if (!this.records[id].Enabled || includedId == id)
                        result.Add(new IdentifiedName(id, this.records[id].DisplayName));
                }
                result.Sort();
            }
            return result;
        }

        /// <summary>
        /// Takes only records whose Enabled is true, sorted the same way as ListRecordsFor.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IdentifiedName> ListActiveRecords() {
            System.Collections.Generic.List<IdentifiedName> result = new System.Collections.Generic.List<IdentifiedName>();
            if (this.records != null) {
                foreach (System.Guid id in this.records.Keys) {
                    if (this.records[id].Enabled)
                        result.Add(new IdentifiedName(id, this.records[id].DisplayName));
                }
                result.Sort();
            }
            return result;
        }

        public bool HasRecord(System.Guid id) {
            return this.records.ContainsKey(id);
        }

        /// <summary>
        /// Unlike RecordFor, this never creates a record. An unknown id throws, with the id
        /// appended to the message.
        /// </summary>
        public Record GetRecord(System.Guid id) {
            if (!this.records.ContainsKey(id))
                throw new System.ApplicationException(ResourceStrings.GetString(54106) + id.ToString());
            return this.records[id];
        }

        /// <summary>
        /// Returns the definition from the first record, in the cache's enumeration order, that has
        /// the field. When several records hold the same field id, dictionary order decides which
        /// one wins. Throws when no record has the field.
        /// </summary>
        public FieldRecord FindDefinition(System.Guid fieldId) {
            foreach (Record record in this.records.Values) {
                if (record.HasField(fieldId))
                    return record.GetField(fieldId);
            }
            throw new System.ApplicationException(ResourceStrings.GetString(54120) + fieldId.ToString() + ResourceStrings.GetString(54128));
        }

        /// <summary>
        /// False when there is no parent; otherwise the parent's IsAvailable.
        /// </summary>
        public bool HasParentChanges {
            get {
                if (this.parentSession == null)
                    return false;
                return this.parentSession.IsAvailable;
            }
        }

        /// <summary>
        /// Looks only at records whose Enabled is false. From those it collects each field whose
        /// CurrentFlag is false and whose current link is a ListReferenceField whose Table equals
        /// target. Each match becomes a ValueLink of target, owning record and field, and the list
        /// is sorted before it is returned.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<ValueLink> FindReferences(Record target) {
            System.Collections.Generic.List<ValueLink> result = new System.Collections.Generic.List<ValueLink>();
            foreach (Record record in this.records.Values) {
                if (!record.Enabled) {
                    foreach (FieldRecord field in record.Fields) {
                        if (!field.CurrentFlag && field.CurrentLink is ListReferenceField) {
                            if ((field.CurrentLink as ListReferenceField).Table == target)
                                result.Add(new ValueLink(target, record, field));
                        }
                    }
                }
            }
            result.Sort();
            return result;
        }

        /// <summary>
        /// Counts cached records whose Name equals the given name under ordinal, case-sensitive
        /// string equality. Returns 0 when none match.
        /// </summary>
        internal uint CountByName(string name) {
            uint count = 0;
            foreach (System.Guid id in this.records.Keys) {
                if (name == this.records[id].Name)
                    count++;
            }
            return count;
        }
    }
}
