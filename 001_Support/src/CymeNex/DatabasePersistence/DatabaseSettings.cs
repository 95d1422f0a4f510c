/*
 * Holds database-wide settings: a description, a guide text, a default tab id and an
 * image-orientation flag. The constructor reads them once from the session's settings file through
 * DatabaseSettingsReader, which assigns each value back through this object's properties. Each
 * public setter then calls Save, which stamps LastDateTimeSaved and rewrites the whole file
 * through DatabaseSettingsWriter. DefaultTabName and TabList resolve the stored default tab id
 * against the database's current tables.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CymeNex.DatabasePersistence
{
    public class DatabaseSettings
    {
        private Support.DatabaseContext database;
        private Support.ISyncSession session;

        private System.DateTime lastDateTimeSaved;
        private string description = "";
        private string databaseGuide = "";
        private System.Guid defaultTabId = System.Guid.Empty;
        private bool handleImageOrientation;

        internal DatabaseSettings(Support.DatabaseContext database, Support.ISyncSession session)
        {
            this.database = database;
            // This timestamp stays in place when no settings are read or the stored file has no
            // last-saved attribute. The next Save replaces it with the current UTC time.
            this.lastDateTimeSaved = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

            // A session that has no settings is given no read, so the settings keep their empty
            // defaults.
            if(session.HasSettings)
            {
                try
                {
                    using (System.IO.TextReader reader = session.OpenInputReader())
                    {
                        // The reader writes the parsed values straight into this instance.
                        Support.DatabaseSettingsReader settingsReader = new Support.DatabaseSettingsReader(reader, this);
                        settingsReader.Read();
                        reader.Close();
                    }
                }
                catch (System.Exception exception)
                {
                    // Any read or parse failure, a malformed XML file included, is rethrown as an
                    // ApplicationException that keeps the original as its inner exception.
                    throw new System.ApplicationException(Support.StringTable.GetString(87108), exception);
                }
            }

            // The session is assigned only after reading. The reader uses setters that call Save,
            // and Save returns early while session is null, so loading never rewrites the file
            // being read.
            this.session = session;
        }

        // Properties

        public System.DateTime LastDateTimeSaved
        {
            get
            {
                return this.lastDateTimeSaved;
            }
            // This setter is internal so the reader can restore the stored time without triggering
            // a save.
            internal set
            {
                this.lastDateTimeSaved = value;
            }
        }
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                this.Save();
            }
        }
        public string DatabaseGuide
        {
            get
            {
                return this.databaseGuide;
            }
            set
            {
                this.databaseGuide = value;
                this.Save();
            }
        }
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
        public string DefaultTabName
        {
            get
            {
                // Every failed check returns the same fallback string. The order matters: GetTable
                // is reached only after ContainsTable confirms the id. A table that exists but is
                // deleted, or whose storage is inactive, also falls back, so an id naming a
                // deleted table yields the fallback rather than that table's name.
                if(this.defaultTabId == System.Guid.Empty)
                {
                    return Support.StringTable.GetString(87068);
                }

                if(!this.database.ContainsTable(this.defaultTabId))
                {
                    return Support.StringTable.GetString(87068);
                }

                CymeNex.Database.Table table = this.database.GetTable(this.defaultTabId);
                if(table.IsDeleted)
                {
                    return Support.StringTable.GetString(87068);
                }
                if(!table.AssociatedStorage.IsActive)
                {
                    return Support.StringTable.GetString(87068);
                }

                return table.Name;
            }
        }
        public System.Collections.Generic.IReadOnlyList<Support.TabItem2> TabList
        {
            get
            {
                System.Collections.Generic.List<Support.TabItem2> tabs = new System.Collections.Generic.List<Support.TabItem2>();
                // The first entry carries Guid.Empty and the fallback name, so TabItem2 marks it
                // as default exactly when no default tab is set.
                tabs.Add(new Support.TabItem2(System.Guid.Empty, Support.StringTable.GetString(87068), this.DefaultTabId));
                foreach(CymeNex.Database.IdentifierListItem item in this.database.ListTables())
                {
                    // Only tables whose storage is active are listed. The list is rebuilt on every
                    // get.
                    if(this.database.GetTable(item.Id).AssociatedStorage.IsActive)
                    {
                        tabs.Add(new Support.TabItem2(item.Id, item.Name, this.DefaultTabId));
                    }
                }
                return tabs;
            }
        }
        public bool HandleImageOrientation
        {
            get
            {
                return this.handleImageOrientation;
            }
            set
            {
                this.handleImageOrientation = value;
                this.Save();
            }
        }

        // Save

        private void Save()
        {
            // The time is taken before the null check but stored only after the writer opens. If
            // opening fails, LastDateTimeSaved keeps its previous value.
            System.DateTime now = System.DateTime.UtcNow;

            // If there is no database associated with this storage
            if(session == null)
            {
                return;
            }

            using (System.IO.TextWriter writer = session.OpenOutputWriter())
            {
                // The timestamp is set before writing because the writer serialises
                // LastDateTimeSaved along with the other settings.
                this.lastDateTimeSaved = now;

                Support.DatabaseSettingsWriter settingsWriter = new Support.DatabaseSettingsWriter(this);
                settingsWriter.Write(writer);
                writer.Close();
            }
        }
    }
}
