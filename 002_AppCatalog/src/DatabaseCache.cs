using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using CymeNex.Sync.Web.Server;
using Support;

namespace App.Catalog
{
    /// <summary>
    /// A database served by the sync server: its command file, read once into memory with its
    /// identifier, and the side files kept beside it (attachments, database and table settings,
    /// forms, views), reached through the database's FileStore. Lines that clients post are
    /// appended to the file and to the cached text.
    /// </summary>
    public class DatabaseCache : IServerDatabase
    {
        private string path;
        private Guid databaseId;
        private StringBuilder databaseText;
        private readonly object syncRoot = new object();

        /// <summary>
        /// Reads the database file. isCancelled is called with the percentage read and may be null;
        /// when it returns true, reading stops with a ReportException.
        /// </summary>
        internal DatabaseCache(string path, DelegateHolder.IntMatcher isCancelled)
        {
            this.path = path;
            this.databaseText = new StringBuilder(new CommandFileReader().ReadCommandsWithId(path, isCancelled, out databaseId));
        }

        public Guid DatabaseId
        {
            get { return databaseId; }
        }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(path); }
        }

        public string DatabaseText
        {
            get
            {
                lock (syncRoot)
                {
                    return databaseText.ToString();
                }
            }
        }

        public void AddDatabaseLine(string line)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    store.WriteLine(line);
                }
                databaseText.AppendLine(line);
            }
        }

        public bool RowAttachmentExists(Guid rowId, Guid rowAttachmentId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.AttachmentExists(rowId, rowAttachmentId);
                }
            }
        }

        public Stream OpenRowAttachment(Guid rowId, Guid rowAttachmentId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.OpenStream(rowId, rowAttachmentId);
                }
            }
        }

        /// <summary>
        /// The path where the attachment file is kept; its folder exists.
        /// </summary>
        public string GetRowAttachmentPath(Guid rowId, Guid rowAttachmentId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.ReadText(rowId, rowAttachmentId);
                }
            }
        }

        public bool DatabaseSettingsExist
        {
            get
            {
                lock (syncRoot)
                {
                    using (FileStore store = OpenStore())
                    {
                        return store.HasSettings;
                    }
                }
            }
        }

        public string GetDatabaseSettings()
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextReader reader = store.OpenInputReader())
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void SetDatabaseSettings(string data)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextWriter writer = store.OpenOutputWriter())
                {
                    writer.Write(data);
                }
            }
        }

        public bool TableSettingsExist(Guid tableId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.Exists(tableId);
                }
            }
        }

        public string GetTableSettings(Guid tableId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextReader reader = store.OpenItemReader(tableId))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void SetTableSettings(Guid tableId, string data)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextWriter writer = store.OpenItemWriter(tableId))
                {
                    writer.Write(data);
                }
            }
        }

        public bool FormExists(Guid tableId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.IsLocked(tableId);
                }
            }
        }

        public string GetForm(Guid tableId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextReader reader = store.OpenLockedReader(tableId))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void SetForm(Guid tableId, string json)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextWriter writer = store.OpenLockedWriter(tableId))
                {
                    writer.Write(json);
                }
            }
        }

        public IReadOnlyList<Guid> GetViewIds(Guid tableId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.ListIds(tableId);
                }
            }
        }

        public bool ViewExists(Guid tableId, Guid viewId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return store.IsLinked(tableId, viewId);
                }
            }
        }

        public string GetView(Guid tableId, Guid viewId)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextReader reader = store.OpenLinkedReader(tableId, viewId))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void SetView(Guid tableId, Guid viewId, string json)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                using (TextWriter writer = store.OpenLinkedWriter(tableId, viewId))
                {
                    writer.Write(json);
                }
            }
        }

        /// <summary>
        /// The database file's store, opened for appending command lines.
        /// </summary>
        private FileStore OpenStore()
        {
            return new FileStore(path, FileStore.Mode.Append);
        }
    }
}
