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
            return WithStore(store => store.AttachmentExists(rowId, rowAttachmentId));
        }

        public Stream OpenRowAttachment(Guid rowId, Guid rowAttachmentId)
        {
            return WithStore(store => store.OpenStream(rowId, rowAttachmentId));
        }

        /// <summary>
        /// The path where the attachment file is kept; its folder exists.
        /// </summary>
        public string GetRowAttachmentPath(Guid rowId, Guid rowAttachmentId)
        {
            return WithStore(store => store.ReadText(rowId, rowAttachmentId));
        }

        public bool DatabaseSettingsExist
        {
            get { return WithStore(store => store.HasSettings); }
        }

        public string GetDatabaseSettings()
        {
            return Read(store => store.OpenInputReader());
        }

        public void SetDatabaseSettings(string data)
        {
            Write(store => store.OpenOutputWriter(), data);
        }

        public bool TableSettingsExist(Guid tableId)
        {
            return WithStore(store => store.Exists(tableId));
        }

        public string GetTableSettings(Guid tableId)
        {
            return Read(store => store.OpenItemReader(tableId));
        }

        public void SetTableSettings(Guid tableId, string data)
        {
            Write(store => store.OpenItemWriter(tableId), data);
        }

        public bool FormExists(Guid tableId)
        {
            return WithStore(store => store.IsLocked(tableId));
        }

        public string GetForm(Guid tableId)
        {
            return Read(store => store.OpenLockedReader(tableId));
        }

        public void SetForm(Guid tableId, string json)
        {
            Write(store => store.OpenLockedWriter(tableId), json);
        }

        public IReadOnlyList<Guid> GetViewIds(Guid tableId)
        {
            return WithStore(store => store.ListIds(tableId));
        }

        public bool ViewExists(Guid tableId, Guid viewId)
        {
            return WithStore(store => store.IsLinked(tableId, viewId));
        }

        public string GetView(Guid tableId, Guid viewId)
        {
            return Read(store => store.OpenLinkedReader(tableId, viewId));
        }

        public void SetView(Guid tableId, Guid viewId, string json)
        {
            Write(store => store.OpenLinkedWriter(tableId, viewId), json);
        }

        /// <summary>
        /// Runs one call on the database file's store, one caller at a time.
        /// </summary>
        private T WithStore<T>(Func<FileStore, T> call)
        {
            lock (syncRoot)
            {
                using (FileStore store = OpenStore())
                {
                    return call(store);
                }
            }
        }

        private string Read(Func<FileStore, TextReader> open)
        {
            return WithStore(store =>
            {
                using (TextReader reader = open(store))
                {
                    return reader.ReadToEnd();
                }
            });
        }

        private void Write(Func<FileStore, TextWriter> open, string text)
        {
            WithStore(store =>
            {
                using (TextWriter writer = open(store))
                {
                    writer.Write(text);
                }
                return true;
            });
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
