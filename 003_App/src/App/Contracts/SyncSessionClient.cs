/*
 * A client for a sync server's web API. AddAuthentication opens a session and adds its id as a
 * default header, so later requests from this instance carry it. The wrapper methods send blocking
 * GET or POST requests to routes built from BaseUri plus query strings, and throw on a non-success
 * status. The session id is the shared state: it is set when a session opens and cleared after a
 * close succeeds. Disposing closes any open session first and then lets the base release the
 * HttpClient.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using App.Contracts;
using CymeNex.Sync.Web.Models;
using ActivityLog = Support.LogWriter;
using UserException = Support.ReportDisabledException;

namespace Support
{
    internal class SyncServerConnection : ServiceClientBase, IServerRestClient, IDisposable
    {
        /// <summary>
        /// The sync session of this server connection or Guid.Empty if none open.
        /// </summary>
        private Guid mSyncSessionId = Guid.Empty;

        /// <summary>
        /// True for a unit test client.
        /// </summary>
        private bool mIsUnitTestingMode;

        /// <summary>
        /// The API path comes from the SYNCSERVER_API_URI resource, and the base constructor throws
        /// unless the host is an IP address literal and the port parses as an integer.
        /// </summary>
        public SyncServerConnection(string host, string port, bool isUnitTestingMode)
            : base(host, port, Resources.SYNCSERVER_API_URI)
        {
            mIsUnitTestingMode = isUnitTestingMode;
        }

        #region Web API wrapper methods

        /// <summary>
        /// Opens a sync session.
        /// </summary>
        /// <param name="applicationVersion">The application version sent to the sync server.</param>
        /// <param name="databaseId">The database to sync.</param>
        public void AddAuthentication(string applicationVersion, Guid databaseId)
        {
            // Only one session per client. A second AddAuthentication call throws until the first
            // session is closed by disposing.
            if (mSyncSessionId != Guid.Empty)
            {
                throw new ApplicationException(Resources.ERR_SYNC_SESSION_ALREADY_OPEN);
            }

            // The request carries the application version and database id. The reply supplies the
            // session id and a success flag.
            var openSyncSession = new OpenSyncSessionRequest()
            {
                ApplicationVersion = applicationVersion,
                DatabaseId = databaseId,
            };
            var openSyncSessionUri = new Uri(BaseUri + SyncRoutes.OpenSyncSessionRoute);
            var openSyncSessionResponse = PostJsonAndReceive<OpenSyncSessionRequest, OpenSyncSessionResponse>(openSyncSessionUri, openSyncSession);
            // The id is stored before the success check. A refused open that still returns a
            // non-empty id leaves a session marked open, so Dispose will try to close it.
            mSyncSessionId = openSyncSessionResponse.SyncSessionId;

            if (openSyncSessionResponse.IsSuccessful)
            {
                // From here on, every request from this client carries the session id header.
                AddHeader(Resources.HTTP_HEADER_SYNC_SESSION_ID, openSyncSessionResponse.SyncSessionId.ToString());
            }
            else
            {
                throw new UserException(Resources.ERR_SYNC_SESSION_NAK + openSyncSessionResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// GET downloaddatabase
        /// </summary>
        public HttpResponseMessage GetAll()
        {
            // The response is returned undisposed, so the caller reads its content and owns it.
            return GetResponse(new Uri(BaseUri + SyncRoutes.DownloadDatabaseRoute));
        }

        /// <summary>
        /// POST postdatabaseline
        /// </summary>
        public void SetServerName(string testDatabasePattern)
        {
            // The string is sent unchanged under an application/json label and is not serialized
            // here, so the caller supplies ready JSON text.
            var apiUri = new Uri(BaseUri + SyncRoutes.PostDatabaseLineRoute);
            var httpMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = new StringContent(testDatabasePattern, Encoding.UTF8, "application/json"),
                RequestUri = apiUri
            };
            var response = Client.SendAsync(httpMessage).Result;
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// GET doesattachmentexist
        /// </summary>
        public HttpResponseMessage GetRecord(Guid databaseId, Guid toCommitId)
        {
            // Uses the query form that carries both the database id and the commit id.
            var apiUri = CreateCommitPostPushActionApiUri(SyncRoutes.DoesAttachmentExistRoute, databaseId, toCommitId);
            var response = Client.GetAsync(apiUri).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// GET downloadattachment
        /// </summary>
        public HttpResponseMessage DownloadFile(Guid databaseId, Guid toCommitId)
        {
            // Outside unit-testing mode this sends no request and returns null, so callers get
            // null rather than a response.
            if (!mIsUnitTestingMode)
            {
                return null;
            }

            var apiUri = CreateCommitPostPushActionApiUri(SyncRoutes.DownloadAttachmentRoute, databaseId, toCommitId);
            var response = Client.GetAsync(apiUri).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// POST uploadattachment
        /// </summary>
        public void UploadFile(Guid databaseId, Guid toCommitId, Stream zipStream)
        {
            var apiUri = CreateCommitPostPushActionApiUri(SyncRoutes.UploadAttachmentRoute, databaseId, toCommitId);
            // The stream becomes the single part of a MultipartContent. It is read while SendAsync
            // runs, so it must remain open and readable until this method returns.
            var zipContent = new MultipartContent();
            zipContent.Add(new StreamContent(zipStream));
            var message = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = zipContent,
                RequestUri = apiUri
            };
            Client.SendAsync(message).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// GET doesdatabasesettingsexist
        /// </summary>
        public HttpResponseMessage GetDatabases()
        {
            // Like the other GET wrappers, this throws on a non-success status and otherwise
            // returns the response for the caller to read.
            return GetResponse(new Uri(BaseUri + SyncRoutes.DoesDatabaseSettingsExistRoute));
        }

        /// <summary>
        /// GET getdatabasesettings
        /// </summary>
        public HttpResponseMessage GetSettings()
        {
            var commitListUri = new Uri(BaseUri + SyncRoutes.GetDatabaseSettingsRoute);
            return GetResponse(commitListUri);
        }

        /// <summary>
        /// POST setdatabasesettings
        /// </summary>
        public void CreateDatabase(string commitRequestJson)
        {
            var apiUri = new Uri(BaseUri + SyncRoutes.SetDatabaseSettingsRoute);
            // PostText sends this JSON string labelled text/plain, unlike SetServerName, which
            // labels its body application/json.
            PostText(apiUri, commitRequestJson);
        }

        /// <summary>
        /// GET doestablesettingsexist
        /// </summary>
        public HttpResponseMessage GetTable(Guid toCommitId)
        {
            // The id goes into the table-id query variable, formatted with the GUID_FORMAT
            // resource.
            var apiUri = CreateCommitActionApiUri(SyncRoutes.DoesTableSettingsExistRoute, toCommitId);
            return GetResponse(apiUri);
        }

        /// <summary>
        /// GET gettablesettings
        /// </summary>
        public HttpResponseMessage GetItem(Guid toCommitId)
        {
            var previewUri = CreateCommitActionApiUri(SyncRoutes.GetTableSettingsRoute, toCommitId);
            return GetResponse(previewUri);
        }

        /// <summary>
        /// POST settablesettings
        /// </summary>
        public void RenameTable(Guid toCommitId, string archiveCommitJson)
        {
            var apiUri = CreateCommitActionApiUri(SyncRoutes.SetTableSettingsRoute, toCommitId);
            // Sent as text/plain through PostText, the same way as the other set routes that take
            // a JSON string.
            PostText(apiUri, archiveCommitJson);
        }

        /// <summary>
        /// GET doesformexist
        /// </summary>
        public HttpResponseMessage IsLocked(Guid toCommitId)
        {
            var pagePreviewUri = CreateCommitActionApiUri(SyncRoutes.DoesFormExistRoute, toCommitId);
            return GetResponse(pagePreviewUri);
        }

        /// <summary>
        /// GET getform
        /// </summary>
        public HttpResponseMessage GetField(Guid toCommitId)
        {
            var apiUri = CreateCommitActionApiUri(SyncRoutes.GetFormRoute, toCommitId);
            return GetResponse(apiUri);
        }

        /// <summary>
        /// POST setform
        /// </summary>
        public void RenameField(Guid commitId, string finalizeCommitJson)
        {
            var apiUri = CreateCommitActionApiUri(SyncRoutes.SetFormRoute, commitId);
            PostText(apiUri, finalizeCommitJson);
        }

        public HttpResponseMessage GetRows(Guid toCommitId)
        {
            // Uses only the table-id query form, while the next three methods also add an item id.
            var apiUri = CreateCommitActionApiUri(SyncRoutes.GetViewIdListRoute, toCommitId);
            return GetResponse(apiUri);
        }

        public HttpResponseMessage GetChildRows(Guid toCommitId, Guid itemId)
        {
            // Both ids go into the query string, the table id under the table-id variable and the
            // item id under the item-id variable.
            var apiUri = CreateCommitItemActionApiUri(SyncRoutes.DoesViewExistRoute, toCommitId, itemId);
            return GetResponse(apiUri);
        }

        public HttpResponseMessage GetRelatedRows(Guid toCommitId, Guid itemId)
        {
            var apiUri = CreateCommitItemActionApiUri(SyncRoutes.GetViewRoute, toCommitId, itemId);
            return GetResponse(apiUri);
        }

        public void SaveLinkedData(Guid toCommitId, Guid itemId, string noteJson)
        {
            var apiUri = CreateCommitItemActionApiUri(SyncRoutes.SetViewRoute, toCommitId, itemId);
            // The note JSON is posted as text/plain through PostText to the item-scoped route.
            PostText(apiUri, noteJson);
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Builds BaseUri, then the action, then a query of the database-id variable and the
        /// commit-id variable. Both GUIDs use the GUID_FORMAT resource so the server always sees
        /// one consistent form.
        /// </summary>
        private Uri CreateCommitPostPushActionApiUri(string action, Guid databaseId, Guid toCommitId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_DBID}={databaseId.ToString(Resources.GUID_FORMAT)}&{Resources.HTTP_VAR_COMMITID}={toCommitId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        private Uri CreateCommitActionApiUri(string action, Guid toCommitId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_TABLEID}={toCommitId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        private Uri CreateCommitItemActionApiUri(string action, Guid toCommitId, Guid itemId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_TABLEID}={toCommitId.ToString(Resources.GUID_FORMAT)}&{Resources.HTTP_VAR_ITEMID}={itemId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        /// <summary>
        /// The close request echoes the stored session id. mSyncSessionId is cleared only after the
        /// POST succeeds, so a failed close leaves it set.
        /// </summary>
        private void CloseSyncSession()
        {
            var closeSyncSessionUri = new Uri(BaseUri + SyncRoutes.CloseSyncSessionRoute);
            var closeSyncSession = new CloseSyncSessionRequest { SyncSessionId = mSyncSessionId };
            PostJson(closeSyncSessionUri, closeSyncSession);

            mSyncSessionId = Guid.Empty;
        }

        /// <summary>
        /// Closes the session before the base disposes the HttpClient, because the close request
        /// needs that client. A failed close is logged and swallowed, so it does not stop the
        /// client from being released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        if (mSyncSessionId != Guid.Empty)
                        {
                            CloseSyncSession();
                        }
                    }
                    catch (Exception ex)
                    {
                        ActivityLog.Current.Write(Resources.ERR_CLOSING_SYNC_SESSION);
                        ActivityLog.Current.LogException(ex);
                    }
                }
            }

            // This sits outside the isDisposed check, but the base method has its own guard, so a
            // second Dispose does nothing further.
            base.Dispose(disposing);
        }

        #endregion
    }
}
