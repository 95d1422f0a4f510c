using System;

namespace CymeNex.Sync.Web.Models
{
    /// <summary>
    /// Class CloseSyncSessionRequest.
    /// </summary>
    internal class CloseSyncSessionRequest
    {
        /// <summary>
        /// Gets or sets the sync session identifier.
        /// </summary>
        /// <value>The sync session identifier.</value>
        public Guid SyncSessionId
        {
            // This names the session to close, as given by OpenSyncSessionResponse.SyncSessionId.
            get;
            set;
        }
    }
}
