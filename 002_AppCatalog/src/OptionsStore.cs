/*
 * Keeps one record's option values (visibility, display name, a name-to-id map, an id-to-id map,
 * three ids and an OptionSet) and writes all of them to the record's options file after each
 * change. The constructor reads that file through OptionsReader when the session's check returns
 * true. The session is stored only afterwards, so Save does nothing while loading. OptionSet
 * values move in and out only as copies, and SetCursor validates before storing.
 */
using System;

namespace App.Catalog
{
    class OptionsStore : IBatchSource
    {
        private Record record = null;
        private IRepositorySession session = null;

        private System.DateTime lastSaved;

        private bool isVisible = false;
        private string displayName;
        private readonly System.Collections.Generic.Dictionary<string, System.Guid> idsByName = new System.Collections.Generic.Dictionary<string, System.Guid>();

        private System.Guid rootId = System.Guid.Empty;
        private readonly System.Collections.Generic.Dictionary<System.Guid, System.Guid> mappedIds = new System.Collections.Generic.Dictionary<System.Guid, System.Guid>();

        private System.Guid parentId = System.Guid.Empty;
        private System.Guid ownerId = System.Guid.Empty;
        private OptionSet optionSet = null;


        public OptionsStore(Record record, IRepositorySession session)
        {
            this.record = record;

            // A fixed early UTC time, kept until Save or the internal LastSaved setter replaces
            // it.
            this.lastSaved = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

            this.optionSet = new OptionSet();

            if (session.__n061561183fa6cbfe57e03444(record.Id))
            {
                try 
                {
                    using (System.IO.TextReader reader = session.OpenRecordReader(record.Id))
                    { 
                        OptionsReader optionsReader = new OptionsReader(reader, this);
                        optionsReader.ReadDocument();
                        reader.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    throw new System.ApplicationException(ResourceStrings.dgw(117561) + record.Id.ToString(ResourceStrings.dgw(33238)) + ResourceStrings.dgw(117604), ex);
                }
            }

            // Assigned last, so any Save reached during the read above finds a null session and
            // returns.
            this.session = session;

        }

        public System.Guid ProfileId
        {
            // Returns the record's own id; no separate profile id is stored.
            get { return this.record.Id; }
        }

        public System.DateTime LastSaved
        {
            get { return this.lastSaved; }
            internal set { this.lastSaved = value; }
        }


        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                this.isVisible = value;
                this.Save();
            }
        }

        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                this.displayName = value;
                this.Save();
            }
        }

        public Guid LookupIdByName(string name)
        {
            // A Dictionary lookup throws on a null key, so null is answered with Guid.Empty up
            // front. Unknown names also give Guid.Empty.
            if (name == null)
            {
                return System.Guid.Empty;
            }

            if (this.idsByName.ContainsKey(name))
            {
                return this.idsByName[name];
            }

            return System.Guid.Empty;
        }

        public void SetIdByName(string name, Guid id)
        {
            // Adds the name or overwrites its id, then writes the whole options file.
            if (this.idsByName.ContainsKey(name))
            {
                this.idsByName[name] = id;
            }
            else
            {
                this.idsByName.Add(name, id);
            }

            this.Save();
        }

        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Guid>> IdsByName
        {
            get { return this.idsByName; }
        }

        public Guid LookupMappedId(Guid id)
        {
            if (this.mappedIds.ContainsKey(id))
            {
                return this.mappedIds[id];
            }

            // An unmapped id gives Guid.Empty, so callers cannot tell it apart from an id mapped
            // to Guid.Empty.
            return System.Guid.Empty;
        }

        public void SetMappedId(Guid id, Guid mappedId)
        {
            if (this.mappedIds.ContainsKey(id))
            {
                this.mappedIds[id] = mappedId;
            }
            else
            {
                this.mappedIds.Add(id, mappedId);
            }

            this.Save();
        }

        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Guid, Guid>> MappedIds
        {
            get { return this.mappedIds; }
        }

        public void PruneMissingIds()
        {
            // Keys are gathered first and removed after the loop, because a Dictionary cannot be
            // changed while it is being enumerated. The check uses the session, so this works only
            // once the constructor has finished. The pruned map is not saved here.
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (System.Collections.Generic.KeyValuePair<string, Guid> p in this.idsByName)
            {
                if (!this.session.IsLinked(this.record.Id, p.Value) && !list.Contains(p.Key))
                {
                    list.Add(p.Key);
                }
            }
            foreach (string key in list)
            {
                this.idsByName.Remove(key);
            }
        }

        public Guid RootId
        {
            get { return this.rootId; }
            set
            {
                this.rootId = value;
                this.Save();
            }
        }

        public Guid ParentId
        {
            get { return this.parentId; }
            set
            {
                this.parentId = value;
                this.Save();
            }
        }

        public Guid OwnerId
        {
            get { return this.ownerId; }
            set
            {
                this.ownerId = value;
                this.Save();
            }
        }

        public System.Collections.Generic.IReadOnlyList<IdentifiedName> GetBatches(System.Guid typeId)
        {
            // Returns the record's ListReferenceField fields for typeId.
            return this.record.GetFieldsOfType(typeof(ListReferenceField), typeId);
        }

        public OptionSet GetCursor()
        {
            // Hands out a copy, so a caller's edits change nothing here until SetCursor.
            return new OptionSet(this.optionSet);
        }

        public void SetCursor(OptionSet value)
        {
            // When UseCustomValues is false, Validate may reset fields of the caller's object. It
            // throws before anything is stored if a check fails.
            value.Validate();

            this.ReplaceOptionSet(value);

            this.Save();
        }

        internal void ReplaceOptionSet(OptionSet value)
        {
            // Stores a copy without validating or saving.
            this.optionSet = new OptionSet(value);
        }

        private void Save()
        {
            System.DateTime dateTime = System.DateTime.UtcNow;

            // A null session means the constructor is still reading, so nothing is written.
            if (this.session == null)
                return;

            using (System.IO.TextWriter writer = this.session.OpenRecordWriter(this.record.Id))
            {
                this.lastSaved = dateTime;

                OptionsWriter optionsWriter = new OptionsWriter(this);
                optionsWriter.WriteDocument(writer);
                writer.Close();
            }
        }

    }
}
