using System;
using System.IO;
using System.Net.Http;
using System.Text;
using CymeNex.Sync.Web.Models;

namespace App.Contracts
{
    /// <summary>
    /// Wraps the sync server web API. Each instance holds at most one sync session, and Dispose
    /// closes it before the HTTP client is released.
    /// </summary>
    internal class SyncSessionClient : ServiceClientBase, IDocumentClient, IDisposable
    {
        /// <summary>
        /// The sync session of this server connection or Guid.Empty if none open.
        /// </summary>
        private Guid mSyncSessionId = Guid.Empty;

        /// <summary>
        /// True for a unit test client.
        /// </summary>
        private bool mIsUnitTestingMode;

        public SyncSessionClient(string host, string port, bool isUnitTestingMode)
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
        public void OpenSession(string applicationVersion, Guid databaseId)
        {
            // Only one session per client. A second OpenSession call throws until the first
            // session is closed by disposing.
            if (mSyncSessionId != Guid.Empty)
            {
                throw new ApplicationException(Resources.ERR_SYNC_SESSION_ALREADY_OPEN);
            }

            var openSyncSession = new OpenSyncSessionRequest()
            {
                ApplicationVersion = applicationVersion,
                DatabaseId = databaseId,
            };
            var openSyncSessionUri = new Uri(BaseUri + $"/OpenSyncSession");
            var openSyncSessionResponse = PostJsonAndReceive<OpenSyncSessionRequest, OpenSyncSessionResponse>(openSyncSessionUri, openSyncSession);
            // The id is stored before the success check. If the server returns an id with a
            // failure flag, Dispose will still try to close that session.
            mSyncSessionId = openSyncSessionResponse.SyncSessionId;

            if (openSyncSessionResponse.IsSuccessful)
            {
                // This goes into the client's default headers, so every later request from this
                // instance carries the session id.
                AddHeader(Resources.HTTP_HEADER_SYNC_SESSION_ID, openSyncSessionResponse.SyncSessionId.ToString());
            }
            else
            {
                throw new UserException(Resources.ERR_SYNC_SESSION_NAK + openSyncSessionResponse.ErrorMessage);
            }
        }

        /// <summary>
        /// GET /AnalyzeAndRepairDatabase
        /// </summary>
        public HttpResponseMessage GetAll()
        {
            return GetResponse(new Uri(BaseUri + $"/AnalyzeAndRepairDatabase"));
        }

        /// <summary>
        /// POST /DeleteTestDatabase
        /// </summary>
        public void CreateFolder(string testDatabasePattern)
        {
            var apiUri = new Uri(BaseUri + $"/DeleteTestDatabase");
            var httpMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Post,
                Content = new StringContent(testDatabasePattern, Encoding.UTF8, "application/json"),
                RequestUri = apiUri
            };
            // Blocks on the send. A non-success status throws HttpRequestException instead of
            // returning.
            var response = Client.SendAsync(httpMessage).Result;
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// GET /GetZipForNextCommit
        /// </summary>
        public HttpResponseMessage GetAttachment(Guid databaseId, Guid toCommitId)
        {
            var apiUri = CreateCommitPostPushActionApiUri("GetZipForNextCommit", databaseId, toCommitId);
            var response = Client.GetAsync(apiUri).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// GET /GetZipForNextPreview
        /// </summary>
        public HttpResponseMessage DownloadFile(Guid databaseId, Guid toCommitId)
        {
            // Outside unit test mode this returns null without calling the server, so callers must
            // handle a null response.
            if (!mIsUnitTestingMode)
            {
                return null;
            }

            var apiUri = CreateCommitPostPushActionApiUri("GetZipForNextPreview", databaseId, toCommitId);
            var response = Client.GetAsync(apiUri).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }

        /// <summary>
        /// POST /PostNextCommit
        /// </summary>
        public void UploadFile(Guid databaseId, Guid toCommitId, Stream zipStream)
        {
            var apiUri = CreateCommitPostPushActionApiUri("PostNextCommit", databaseId, toCommitId);
            // The zip is sent as the single part of a multipart body.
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
        /// GET /GetCommitRows
        /// </summary>
        public HttpResponseMessage GetSummary()
        {
            return GetResponse(new Uri(BaseUri + $"/GetCommitRows"));
        }

        /// <summary>
        /// GET /CommitList
        /// </summary>
        public HttpResponseMessage GetIndex()
        {
            var commitListUri = new Uri(BaseUri + $"/CommitList");
            return GetResponse(commitListUri);
        }

        /// <summary>
        /// POST /QueueCommitForPreview
        /// </summary>
        public void DeleteByName(string commitRequestJson)
        {
            var apiUri = new Uri(BaseUri + $"/QueueCommitForPreview");
            // Goes through PostText, so the JSON is sent without an explicit JSON media type.
            PostText(apiUri, commitRequestJson);
        }

        /// <summary>
        /// GET /CommitStatus
        /// </summary>
        public HttpResponseMessage GetCommitStatus(Guid toCommitId)
        {
            var apiUri = CreateCommitActionApiUri("CommitStatus", toCommitId);
            return GetResponse(apiUri);
        }

        /// <summary>
        /// GET /PreviewStatus
        /// </summary>
        public HttpResponseMessage GetChildren(Guid toCommitId)
        {
            var previewUri = CreateCommitActionApiUri("PreviewStatus", toCommitId);
            return GetResponse(previewUri);
        }

        /// <summary>
        /// POST /ArchiveCommit
        /// </summary>
        public void RenameItem(Guid toCommitId, string archiveCommitJson)
        {
            var apiUri = CreateCommitActionApiUri("ArchiveCommit", toCommitId);
            PostText(apiUri, archiveCommitJson);
        }

        /// <summary>
        /// GET /PagePreview
        /// </summary>
        public HttpResponseMessage GetPagePreview(Guid toCommitId)
        {
            var pagePreviewUri = CreateCommitActionApiUri("PagePreview", toCommitId);
            return GetResponse(pagePreviewUri);
        }

        /// <summary>
        /// GET /CompleteStatus
        /// </summary>
        public HttpResponseMessage GetPreview(Guid toCommitId)
        {
            var apiUri = CreateCommitActionApiUri("CompleteStatus", toCommitId);
            return GetResponse(apiUri);
        }

        /// <summary>
        /// POST /FinalizeCommit
        /// </summary>
        public void PostFinalizeCommit(Guid commitId, string finalizeCommitJson)
        {
            var apiUri = CreateCommitActionApiUri("FinalizeCommit", commitId);
            PostText(apiUri, finalizeCommitJson);
        }

        public HttpResponseMessage Archive(Guid toCommitId)
        {
            var apiUri = CreateCommitActionApiUri(Resources.API_ARCHIVE, toCommitId);
            return GetResponse(apiUri);
        }

        public HttpResponseMessage GetVersion(Guid toCommitId, Guid itemId)
        {
            var apiUri = CreateCommitItemActionApiUri(Resources.API_GET_VERSION, toCommitId, itemId);
            return GetResponse(apiUri);
        }

        public HttpResponseMessage GetLink(Guid toCommitId, Guid itemId)
        {
            var apiUri = CreateCommitItemActionApiUri(Resources.API_GET_LINK, toCommitId, itemId);
            return GetResponse(apiUri);
        }

        public void SetNote(Guid toCommitId, Guid itemId, string noteJson)
        {
            var apiUri = CreateCommitItemActionApiUri(Resources.API_SET_NOTE, toCommitId, itemId);
            PostText(apiUri, noteJson);
        }

        #endregion

        #region Private helper methods

        private Uri CreateCommitPostPushActionApiUri(string action, Guid databaseId, Guid toCommitId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_DBID}={databaseId.ToString(Resources.GUID_FORMAT)}&{Resources.HTTP_VAR_COMMITID}={toCommitId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        private Uri CreateCommitActionApiUri(string action, Guid toCommitId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_COMMITID}={toCommitId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        private Uri CreateCommitItemActionApiUri(string action, Guid toCommitId, Guid itemId)
        {
            var uriString = BaseUri + action + $"?{Resources.HTTP_VAR_COMMITID}={toCommitId.ToString(Resources.GUID_FORMAT)}&{Resources.HTTP_VAR_ITEMID}={itemId.ToString(Resources.GUID_FORMAT)}";
            return new Uri(uriString);
        }

        /// <summary>
        /// The id is cleared only after the close request succeeds. If the request throws, the id
        /// stays set.
        /// </summary>
        private void CloseSyncSession()
        {
            var closeSyncSessionUri = new Uri(BaseUri + $"/CloseSyncSession");
            var closeSyncSession = new CloseSyncSessionRequest { SyncSessionId = mSyncSessionId };
            PostJson(closeSyncSessionUri, closeSyncSession);

            mSyncSessionId = Guid.Empty;
        }

        /// <summary>
        /// The session must be closed here, before base.Dispose disposes the HttpClient that
        /// CloseSyncSession uses.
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
                        ActivityLog.Current.WriteException(ex);
                    }
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
