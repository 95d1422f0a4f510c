using System;

namespace App.Contracts
{
    /// <summary>
    /// Class ServerInfoClient.
    /// Implements the <see cref="ServiceClientBase" />
    /// </summary>
    /// <seealso cref="ServiceClientBase" />
    internal class ServerInfoClient : ServiceClientBase
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public ServerInfoClient(string serviceAddress, string hostname)
            : base(serviceAddress, hostname, StringTable.GetString(43816))
        {
            // Asking for the server id at construction checks that the server can be reached
            // before the client is used.
            try
            {
                RequestServerId();
            }
            catch (Exception ex)
            {
                ActivityLog.Current.LogException(ex);
                // Any failure at all, including a bad address, is shown to the user as the
                // database being unavailable.
                throw new UserException($"The database '{hostname}' seems not to bee available. Check if the database is running and the sync service is configured and running.");
            }
        }

        /// <summary>
        /// Gets the status of the server.
        /// </summary>
        /// <returns>The status.</returns>
        public string Status
        {
            get
            {
                // Each read of Status sends a new request and blocks the calling thread until the
                // body arrives.
                return RequestStatus().Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Gets the server identifier.
        /// </summary>
        /// <returns>The server identifier.</returns>
        public Guid ServerId
        {
            get
            {
                // Guid.Parse throws a FormatException if the body is not a guid, for example when
                // the server returns an error page.
                return Guid.Parse(RequestServerId().Content.ReadAsStringAsync().Result);
            }
        }

        #region API CALL FUNCTIONS

        /// <summary>
        /// Requests the server identifier.
        /// </summary>
        /// <returns>HttpResponseMessage.</returns>
        public System.Net.Http.HttpResponseMessage RequestServerId()
        {
            // The route is added directly to BaseUri, so BaseUri has to end with a separator.
            return GetResponse(new Uri(BaseUri + StringTable.GetString(43618)));
        }

        /// <summary>
        /// Requests the server status.
        /// </summary>
        /// <returns>HttpResponseMessage.</returns>
        public System.Net.Http.HttpResponseMessage RequestStatus()
        {
            return GetResponse(new Uri(BaseUri + StringTable.GetString(43600)));
        }

        #endregion
    }
}
