using System;
using System.Collections.Generic;

using CymeNex.Sync.Web.Server;
using Support;

namespace App.Catalog
{
    /// <summary>
    /// Keeps the open sync sessions on the databases that the server serves. A session is opened
    /// for one served database and found again by its id, which clients send in a header.
    /// </summary>
    internal class SyncSessionManager : IDisposable
    {
        private IServerDatabaseRegistry index;
        private string source;
        private Dictionary<Guid, SyncSession> sessions = new Dictionary<Guid, SyncSession>();
        private readonly object syncRoot = new object();

        public SyncSessionManager(IServerDatabaseRegistry index, string source)
        {
            this.index = index;
            this.source = source;
        }

        /// <summary>
        /// The served databases.
        /// </summary>
        public IList<IServerDatabase> Databases
        {
            get { return index.Databases; }
        }

        /// <summary>
        /// Opens a session on the served database with the given id and returns the session id.
        /// </summary>
        /// <exception cref="SyncSessionException">The database is not served here.</exception>
        public Guid OpenSession(string applicationVersion, Guid databaseId)
        {
            DatabaseCache database = index.GetDatabase(databaseId);
            if (database == null)
            {
                throw new SyncSessionException("Database " + databaseId.ToString() + " is not served by this sync server (" + source + ").");
            }

            SyncSession session = new SyncSession(Guid.NewGuid(), database);
            lock (syncRoot)
            {
                sessions.Add(session.Id, session);
            }
            return session.Id;
        }

        /// <exception cref="SessionNotFoundException">No session with this id is open.</exception>
        public void CloseSession(Guid syncSessionId)
        {
            lock (syncRoot)
            {
                if (!sessions.Remove(syncSessionId))
                {
                    throw new SessionNotFoundException(syncSessionId);
                }
            }
        }

        /// <exception cref="SessionNotFoundException">No session with this id is open.</exception>
        public SyncSession GetSession(Guid syncSessionId)
        {
            lock (syncRoot)
            {
                SyncSession session;
                if (!sessions.TryGetValue(syncSessionId, out session))
                {
                    throw new SessionNotFoundException(syncSessionId);
                }
                return session;
            }
        }

        /// <summary>
        /// Closes every open session.
        /// </summary>
        public void Dispose()
        {
            lock (syncRoot)
            {
                sessions.Clear();
            }
        }
    }
}
