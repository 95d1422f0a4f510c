using System;

namespace App.Catalog
{
    /// <summary>
    /// Thrown when a request names a sync session id that is not open.
    /// </summary>
    internal class SessionNotFoundException : Exception
    {
        public SessionNotFoundException(Guid syncSessionId)
            : base("Sync session not found: " + syncSessionId.ToString())
        {
        }
    }
}
