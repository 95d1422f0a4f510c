using System;

namespace CymeNex.Sync.Web.Models
{
    /// <summary>
    /// Class OpenSyncSessionRequest.
    /// </summary>
    internal class OpenSyncSessionRequest
    {
        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        /// <value>The application version.</value>
        public string ApplicationVersion
        {
            // The version is sent as free text, so the server decides whether it is compatible.
            get;set;
        }

        /// <summary>
        /// Gets or sets the database identifier.
        /// </summary>
        /// <value>The database identifier.</value>
        public System.Guid DatabaseId
        {
            // This guid names the database whose session is opened.
            get; set;
        }
    }
}
