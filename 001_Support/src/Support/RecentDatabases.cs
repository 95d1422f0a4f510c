using System;
using System.IO;
using System.Collections.Generic;

using CymeNex.ApplicationSettings;

namespace Support
{
	/// <summary>
	/// Storage of information about recently opened databases.
	/// </summary>
	internal class RecentDatabases
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public RecentDatabases()
		{
			// The value passed here is only an initial capacity and does not limit the list.
			// Promote enforces the limit.
			items=new List<RecentDatabase>(MaxRecentDatabases);
			// The file is read only when it exists. A read failure is wrapped in an
			// ApplicationException with the original as its inner exception.
			if (AppContext.Instance.LogStorage.FileExists(StringTable.GetString(112926)))
			{
				try
				{
					using (StreamReader textReader=AppContext.Instance.LogStorage.OpenRead(StringTable.GetString(112926)))
					{
						RecentDatabasesXmlReader loader=new RecentDatabasesXmlReader(textReader, this);
						loader.Read();
					}
				}
				catch (Exception exception)
				{
					throw new ApplicationException(StringTable.GetString(112896), exception);
				}
			}
		}

		/// <summary>
		/// Maximum number of recent databases to remember.
		/// </summary>
        private const int MaxRecentDatabases = 10;

		/// <summary>
		/// List of recently opened databases.
		/// </summary>
        private List<RecentDatabase> items;

		/// <summary>
		/// Adds a database to the recently opened databases list.
		/// </summary>
        internal void AppendRecent(string fullPath)
        {
            // Used while loading. It converts the path from its stored form and neither trims the
            // list nor saves.
            fullPath = AppContext.Instance.SettingsStore.GetLocationPath(fullPath);
            this.items.Add(new RecentDatabase(fullPath));
        }

		/// <summary>
		/// Adds a database to the recently opened databases list.
		/// </summary>
        public virtual void Promote(string fullPath)
        {
            // Any older entry for the path is removed first, so the path ends up once, at the
            // front. Then at most one entry is dropped from the end, and the list is saved on
            // every call.
            this.RemoveMatching(fullPath);
            this.items.Insert(0, new RecentDatabase(fullPath));
            //make sure to keep a limit of 10 recently opened databases in memory.
            if (this.items.Count > MaxRecentDatabases)
            {
                int lastIndex = this.items.Count - 1;
                this.items.RemoveAt(lastIndex);
            }
            this.Save();
        }

		/// <summary>
		/// Deletes a database from the recently opened databases list.
		/// </summary>
        public virtual void Remove(string fullPath)
        {
            // Saves even when no entry matched.
            RemoveMatching(fullPath);
            this.Save();
        }

		/// <summary>
		/// Deletes a database from the recently opened databases list.
		/// </summary>
        internal void RemoveMatching(string fullPath)
        {
			//if there are no previous databases in the log, then get out
			if (ContainsPath(fullPath)==false)
			{
				return;
			}

			int recNo=0;
			for (recNo=0; recNo<items.Count; recNo++)
            {
                if (this.items[recNo].FullPathMatches(fullPath))
                {
                    this.items.RemoveAt(recNo);
                }
            }
        }

		/// <summary>
		/// List of recently opened databases.
		/// </summary>
        public IReadOnlyList<RecentDatabase> Items
        {
            get
            {
                // Returns the live list. Later changes show through this read-only view.
                return items;
            }
        }

		/// <summary>
		/// Searches for a databse in the recently opened databases list.
		/// </summary>
        private bool ContainsPath(string fullPath)
        {
            foreach (RecentDatabase recentDatabase in this.items)
            {
                if (recentDatabase.FullPathMatches(fullPath))
                {
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Writes the configuration for this assembly to the file.
		/// </summary>
        private void Save()
        {
            // The whole file is rewritten from the current list.
            using (System.IO.StreamWriter textWriter = AppContext.Instance.LogStorage.CreateTextWriter(StringTable.GetString(112926)))
            {
                RecentDatabasesXmlWriter writer = new RecentDatabasesXmlWriter(this);
                writer.Write(textWriter);
            }
        }

		/// <summary>
		/// Name of file that stores recent databases.
		/// </summary>
        private const string FileName = "recent.kb2cfg";
	}

}
