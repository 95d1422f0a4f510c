using System;
using App.Contracts;
using ActivityLog = Support.LogWriter;
using UserException = Support.ReportDisabledException;

namespace Support
{
    /// <summary>
    /// Class SyncServerDatabaseReader.
    /// Implements the <see cref="ServiceClientBase" />
    /// </summary>
    /// <seealso cref="ServiceClientBase" />
    internal class SyncServerDatabaseReader : ServiceClientBase
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public SyncServerDatabaseReader(string serviceAddress, string hostname)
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
        /// Gets the name the server suggests for the database it serves.
        /// </summary>
        /// <returns>The name.</returns>
        public string SuggestedName
        {
            get
            {
                // Each read of SuggestedName sends a new request and blocks the calling thread until the
                // body arrives.
                return RequestStatus().Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Gets the identifier of the database the server serves.
        /// </summary>
        /// <returns>The database identifier.</returns>
        public Guid DatabaseId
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
