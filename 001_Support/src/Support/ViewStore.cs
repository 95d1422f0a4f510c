/*
 * Holds one table's stored settings: an enable flag, a group name, default view, form and tab ids,
 * a name-to-id map, an id-to-id map and a ViewSettings preset. The constructor loads them from the
 * table's item file when the session has one. Every mutating member rewrites the whole file
 * through SyncSettingsWriter and stamps LastDateTimeSaved. Callers get the preset only as a copy,
 * and a new preset is validated and copied before it is stored. ViewRepository creates one store
 * per table on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    internal class ViewStore : IIdentifierProvider
    {
        private CymeNex.Database.Table table;
        private ISyncSession session;
        /// <summary>
        /// Keys use the dictionary's default comparison, which is ordinal and case-sensitive.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Guid> nameMappings = new System.Collections.Generic.Dictionary<string, System.Guid>();
        private System.Collections.Generic.Dictionary<System.Guid, System.Guid> idMappings = new System.Collections.Generic.Dictionary<System.Guid, System.Guid>();

        public ViewStore(CymeNex.Database.Table table, ISyncSession session)
        {
            this.table = table;
            // Defaults are set before reading, so anything the file lacks keeps them.
            this.lastDateTimeSaved = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);
            this.settings = new ViewSettings();

            if(session.Exists(table.Id))
            {
                try
                {
                    using (System.IO.TextReader reader = session.OpenItemReader(table.Id))
                    {
                        // The session is assigned only after this read, so any Save reached during
                        // it writes nothing.
                        Support.SyncSettingsReader settingsReader = new Support.SyncSettingsReader(reader, this);
                        settingsReader.ReadSyncSettings();
                        reader.Close();
                    }
                }
                catch(System.Exception exception)
                {
                    // Failures are rethrown with the table id in the message and the original as
                    // the inner exception.
                    throw new System.ApplicationException(Support.StringTable.GetString(86755) + table.Id.ToString(Support.StringTable.GetString(8457)) + Support.StringTable.GetString(86670), exception);
                }
            }

            this.session = session;
        }

        // Storage core

        public System.Guid Id
        {
            get
            {
                return this.table.Id;
            }
        }
        private System.DateTime lastDateTimeSaved;
        public System.DateTime LastDateTimeSaved
        {
            get
            {
                return this.lastDateTimeSaved;
            }
            internal set
            {
                this.lastDateTimeSaved = value;
            }
        }
        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.isEnabled = value;
                // Every setter saves immediately, so changing several values writes the file once
                // per value.
                this.Save();
            }
        }
        private string group;
        public string Group
        {
            get
            {
                return this.group;
            }
            set
            {
                this.group = value;
                this.Save();
            }
        }

        // Orientation

        public System.Guid GetIdByName(string name)
        {
            if(name == null)
            {
                // A null name returns Guid.Empty, the same result as an unknown name.
                return System.Guid.Empty;
            }

            if(this.nameMappings.ContainsKey(name))
            {
                return this.nameMappings[name];
            }
            return System.Guid.Empty;
        }
        public void SetIdByName(string name, System.Guid id)
        {
            // An existing name is pointed at the new id. Each name maps to at most one id, but
            // several names may share an id.
            if(this.nameMappings.ContainsKey(name))
            {
                this.nameMappings[name] = id;
            }
            else
            {
                this.nameMappings.Add(name, id);
            }
            this.Save();
        }
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Guid>> NameMappings
        {
            get
            {
                // Returns the live dictionary typed as an enumerable, so it reflects later
                // changes.
                return this.nameMappings;
            }
        }

        public System.Guid GetMappedId(System.Guid id)
        {
            if(this.idMappings.ContainsKey(id))
            {
                return this.idMappings[id];
            }
            return System.Guid.Empty;
        }
        public void SetMappedId(System.Guid id, System.Guid mappedId)
        {
            if(this.idMappings.ContainsKey(id))
            {
                this.idMappings[id] = mappedId;
            }
            else
            {
                this.idMappings.Add(id, mappedId);
            }
            this.Save();
        }
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<System.Guid, System.Guid>> IdMappings
        {
            get
            {
                return this.idMappings;
            }
        }

        public void RemoveStaleNames()
        {
            System.Collections.Generic.List<string> staleNames = new System.Collections.Generic.List<string>();

            foreach(System.Collections.Generic.KeyValuePair<string, System.Guid> mapping in this.nameMappings)
            {
                // A mapping is dropped when the session does not report its id as linked to this
                // table. This uses the session field, so it must run after construction.
                if(!this.session.IsLinked(this.table.Id, mapping.Value))
                {
                    if(!staleNames.Contains(mapping.Key))
                    {
                        staleNames.Add(mapping.Key);
                    }
                }
            }

            for(int index = 0; index < staleNames.Count; index++) // Removed after enumeration so the dictionary is not changed while enumerating
            {
                // The removals are not saved here; they reach the file only with the next Save.
                this.nameMappings.Remove(staleNames[index]);
            }
        }

        // Views: Metadata

        private System.Guid defaultViewId;
        public System.Guid DefaultViewId
        {
            get
            {
                return this.defaultViewId;
            }
            set
            {
                this.defaultViewId = value;
                this.Save();
            }
        }
        private System.Guid defaultFormId;
        public System.Guid DefaultFormId
        {
            get
            {
                return this.defaultFormId;
            }
            set
            {
                this.defaultFormId = value;
                this.Save();
            }
        }
        private System.Guid defaultTabId;
        public System.Guid DefaultTabId
        {
            get
            {
                return this.defaultTabId;
            }
            set
            {
                this.defaultTabId = value;
                this.Save();
            }
        }

        // Design core

        public System.Collections.Generic.IReadOnlyList<IdentifierListItem> GetIdentifiers(System.Guid id)
        {
            // Returns the table's reference-type fields for the given id; nothing is stored here.
            return this.table.GetFieldsOfDefinitionType(typeof(FieldDefinition_Reference), id);
        }

        // Preset

        public ViewSettings GetSyncContext()
        {
            // Returns a copy, so callers can edit it without changing the stored preset until they
            // pass it back to SetSyncContext.
            return new ViewSettings(this.settings);
        }
        public void SetSyncContext(ViewSettings settings)
        {
            // Validate may reset a disabled preset's fields on the caller's object. It throws for
            // an invalid enabled preset before anything is stored.
            settings.Validate();
            this.ReplaceSettings(settings);
            this.Save();
        }

        private ViewSettings settings;
        internal void ReplaceSettings(ViewSettings settings)
        {
            // Copies the preset without validating or saving, unlike SetSyncContext.
            this.settings = new ViewSettings(settings);
        }

        // Save

        private void Save()
        {
            // A null session makes this a no-op. Otherwise the time is stamped only after the item
            // writer opens, then the whole store is written.
            System.DateTime now = System.DateTime.UtcNow;

            // If there is no database associated with this storage
            if(this.session == null)
            {
                return;
            }

            using (System.IO.TextWriter writer = this.session.OpenItemWriter(this.table.Id))
            {
                this.lastDateTimeSaved = now;

                Support.SyncSettingsWriter settingsWriter;
                settingsWriter = new Support.SyncSettingsWriter(this);
                settingsWriter.Save(writer);
                writer.Close();
            }
        }
    }
}
