using System;

namespace App.Catalog
{
    /// <summary>
    /// One client's session on a served database, opened by SyncSessionManager.OpenSession.
    /// </summary>
    public class SyncSession
    {
        private Guid id;
        private string applicationVersion;
        private DatabaseCache database;

        internal SyncSession(Guid id, string applicationVersion, DatabaseCache database)
        {
            this.id = id;
            this.applicationVersion = applicationVersion;
            this.database = database;
        }

        public Guid Id
        {
            get { return id; }
        }

        /// <summary>
        /// The version the client sent when it opened the session.
        /// </summary>
        public string ApplicationVersion
        {
            get { return applicationVersion; }
        }

        public DatabaseCache Database
        {
            get { return database; }
        }
    }
}
