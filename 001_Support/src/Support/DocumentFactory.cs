/*
 * Creates, opens and deletes database contexts, leaving subclasses to supply the session through
 * CreateProvider. Every operation asks CreateProvider for a fresh session. Creating and opening
 * hand that session to a new DatabaseContext, set its Link from the given permission, and dispose
 * the context if a later step throws.
 */
namespace Support
{
    internal abstract class DocumentFactory
    {
        // Core

        internal abstract ISyncSession CreateProvider();

        // Public

        public DatabaseContext CreateDocument(CymeNex.DatabaseTemplate.Base.DatabaseTemplate template, IEditPermission permission, int firstValue, int secondValue)
        {
            DatabaseContext database = null;
            try
            {
                ISyncSession session = CreateProvider();

                // Each new database gets a random id. The template, when given, is applied before
                // Link is set.
                database = new DatabaseContext(System.Guid.NewGuid(), session);
                if(template != null)
                {
                    template.ApplyTo(database, firstValue, secondValue);
                }
                database.Link = permission;
                return database;
            }
            catch(System.Exception)
            {
                // Disposal covers failures after construction, such as one in ApplyTo. If
                // CreateProvider or the constructor throws, database is still null and the
                // exception simply propagates.
                if(database != null)
                {
                    database.Dispose();
                }
                throw;
            }
        }
        public void DeleteDocument(DatabaseContext database)
        {
            // This session lives only for this call and is disposed by the using block.
            using(ISyncSession session = CreateProvider())
            {
                session.WriteDatabaseId(database.DatabaseId);
            }
        }
        public DatabaseContext OpenDocument(System.Guid id, IEditPermission permission)
        {
            // An empty id is rejected before any session is created.
            if(id == System.Guid.Empty)
            {
                throw new System.ApplicationException(Support.StringTable.GetString(87969));
            }

            DatabaseContext database = null;
            try
            {
                ISyncSession session = CreateProvider();

                database = new DatabaseContext(id, session);
                database.Link = permission;
                return database;
            }
            catch(System.Exception)
            {
                if(database != null)
                {
                    database.Dispose();
                }
                throw;
            }
        }

        // Helper methods

        /// <summary>
        /// Create a new empty database.
        /// </summary>
        public DatabaseContext CreateEmptyDocument()
        {
            // With no template and no permission, the new context's Link is null and the two
            // numeric values are never used.
            return this.CreateDocument(null, null, 0, 0);
        }
    }
}
