using System;

namespace App.Catalog
{
    /// <summary>
    /// One client's session on a served database, opened by SyncSessionManager.OpenSession.
    /// </summary>
    public class SyncSession
    {
        private Guid id;
        private DatabaseCache database;

        internal SyncSession(Guid id, DatabaseCache database)
        {
            this.id = id;
            this.database = database;
        }

        public Guid Id
        {
            get { return id; }
        }

        public DatabaseCache Database
        {
            get { return database; }
        }
    }
}
