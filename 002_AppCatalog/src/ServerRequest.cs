using System;
using System.Collections.Generic;

using CymeNex.Sync.Web.Server;
using Support;

namespace App.Catalog
{
    /// <summary>
    /// The databases that the sync server serves, opened from their files.
    /// </summary>
    internal class ServerRequest : IServerDatabaseRegistry
    {
        private List<IServerDatabase> databases = new List<IServerDatabase>();

        /// <summary>
        /// Adds a database that DatabaseCacheLoaderForm has read to the served databases.
        /// </summary>
        public void OpenDatabase(DatabaseCache database)
        {
            databases.Add(database);
        }

        public IList<IServerDatabase> Databases
        {
            get { return databases; }
        }

        /// <summary>
        /// The served database with this id, or null.
        /// </summary>
        public DatabaseCache GetDatabase(Guid databaseId)
        {
            foreach (DatabaseCache database in databases)
            {
                if (database.DatabaseId == databaseId)
                {
                    return database;
                }
            }
            return null;
        }
    }
}
