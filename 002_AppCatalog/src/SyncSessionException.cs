using System;

namespace App.Catalog
{
    /// <summary>
    /// Thrown when a sync session cannot be opened; the message goes back to the client.
    /// </summary>
    internal class SyncSessionException : Exception
    {
        public SyncSessionException(string message)
            : base(message)
        {
        }
    }
}
