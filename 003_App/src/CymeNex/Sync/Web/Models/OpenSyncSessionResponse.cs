using System;

namespace CymeNex.Sync.Web.Models
{
    /// <summary>
    /// Class OpenSyncSessionResponse.
    /// </summary>
    internal class OpenSyncSessionResponse
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is succesful.
        /// </summary>
        /// <value><c>true</c> if this instance is succesful; otherwise, <c>false</c>.</value>
        public bool IsSuccessful
        {
            // When this is false, ErrorMessage gives the reason and SyncSessionId should not be
            // used.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the sync session identifier.
        /// </summary>
        /// <value>The sync session identifier.</value>
        public Guid SyncSessionId
        {
            // This id is passed back in CloseSyncSessionRequest to end the session.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage
        {
            // This is filled only when the open fails.
            get;set;
        }
    }
}
