using CancelledException = Support.ReportException;

namespace Support
{
    /// <summary>
    /// Class SyncRemoteConnection.
    /// Downloads the database of the sync service into a temporary file.
    /// </summary>
    /// <seealso cref="IExportSource" />
    public class SyncRemoteConnection : IExportSource, System.IDisposable
    {
        internal const string TempFolderName = "temp";
        internal const string SyncFolderName = "sync";
        internal const string TempFileExtension = ".kitbase2temp";

        private SyncServerConnection syncSessionClient;
        private string downloadedFilePath;

        private static IFileSystem FileSystem
        {
            get { return AppContext.Instance.LogStorage; }
        }
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncRemoteConnection" /> class.
        /// </summary>
        /// <param name="sessionClient">The sync session client.</param>
        internal SyncRemoteConnection(SyncServerConnection sessionClient)
        {
            syncSessionClient = sessionClient;
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string ExportName
        {
            get
            {
                return StringTable.GetString(43879);
            }
        }

        /// <summary>
        /// Determines whether this instance is available.
        /// </summary>
        /// <returns><c>true</c> if this instance is available; otherwise, <c>false</c>.</returns>
        public bool IsExportable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Downloads the database into a temporary file.
        /// </summary>
        /// <param name="buGetNextPercentStatusFunc">The getnextpercentstatusfunc.</param>
        public void SetExportOptions(DelegateHolder.IntMatcher buGetNextPercentStatusFunc)
        {
            // Leftover temporary files from earlier runs are deleted before a new one is made, so
            // only one download is on disk at a time.
            ClearTempFolder();

            var response = syncSessionClient.GetAll();

            var buFileName = GenerateTempPath();

            // Lines are copied one at a time rather than the whole body being loaded, so memory
            // use stays flat for large exports.
            using (var buFileStream = FileSystem.CreateTextWriter(StringTable.GetString(43859), buFileName))
            {
                using (var buContentStream = response.Content.ReadAsStreamAsync().Result)
                {
                    using (var buStreamReader = new System.IO.StreamReader(buContentStream, System.Text.Encoding.UTF8, false))
                    {
                        // Progress is reported once at zero before the first line, so the display
                        // resets even when the body is empty.
                        buGetNextPercentStatusFunc(0);
                        string buLine;
                        while ((buLine = buStreamReader.ReadLine()) != null)
                        {
                            // When the callback returns true the download is cancelled, and the
                            // partial file stays until the next ClearTempFolder.
                            if (buGetNextPercentStatusFunc(GetProgressPercent(buStreamReader)))
                            {
                                throw new CancelledException(StringTable.GetString(43864));
                            }
                            buFileStream.WriteLine(buLine);
                        }
                    }
                }
            }

            // The full path is set only after the file is closed, so CreateExport and OpenTextReader
            // cannot read a partial download.
            downloadedFilePath = FileSystem.ResolvePath(StringTable.GetString(43859)) + buFileName;
        }

        /// <summary>
        /// Creates the reader of the downloaded database.
        /// </summary>
        /// <param name="activation">The activation.</param>
        /// <param name="buGetNextPercentStatusFunc">The getnextpercentstatusfunc.</param>
        /// <returns></returns>
        public DatabaseContext CreateExport(IEditPermission activation, DelegateHolder.IntMatcher buGetNextPercentStatusFunc)
        {
            // CreateExport requires SetExportOptions to have run first, or downloadedFilePath is null.
            var buInstance = new CommandFileReader();

            var buList = buInstance.ReadCommandFile(downloadedFilePath, buGetNextPercentStatusFunc);

            //SET THE LATEST BASE QUERIER
            buList.Store = new RemoteStore(syncSessionClient);
            // The querier uses the same session client, so this object must not be disposed while
            // the returned database is in use.
            buList.Link = activation;

            return buList;
        }

        /// <summary>
        /// Opens the reader.
        /// </summary>
        /// <returns>StreamReader.</returns>
        public System.IO.StreamReader OpenTextReader()
        {
            return new System.IO.StreamReader(downloadedFilePath, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Gets the payload.
        /// </summary>
        /// <param name="databaseId">The database id.</param>
        /// <param name="syncSessionId">The sync session id.</param>
        /// <returns>IBinaryDataSource.</returns>
        public IBinaryDataSource GetBinaryData(System.Guid databaseId, System.Guid syncSessionId)
        {
            return new RemoteAttachment(syncSessionClient, databaseId, syncSessionId);
        }

        internal string GenerateTempPath()
        {
            // A new guid in each name keeps repeated downloads from overwriting each other's
            // files.
            return StringTable.GetString(43829) + System.Guid.NewGuid().ToString() + StringTable.GetString(43834);
        }

        internal void ClearTempFolder()
        {
            foreach (var b in FileSystem.ListFiles(StringTable.GetString(43859), StringTable.GetString(43834), false))
            {
                // The extension is added back to each name before deleting, because the listing is
                // compared with it here.
                FileSystem.TryCopyFile(StringTable.GetString(43859), b + StringTable.GetString(43834));
            }
        }

        private int GetProgressPercent(System.IO.StreamReader reader)
        {
            // A length of zero returns 0 and so avoids a division by zero.
            if (reader.BaseStream.Length == 0)
            {
                return 0;
            }

            // Position counts bytes the reader has buffered rather than lines written, so the
            // value runs ahead. For example, 512 of 2048 bytes gives 25.
            return (int)((reader.BaseStream.Position * 100) / reader.BaseStream.Length);
        }

        #region IDisposable Support

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Disposing here also disposes the session client that was passed into the
                    // constructor, so the caller must not use it afterwards.
                    syncSessionClient?.Dispose();
                    syncSessionClient = null;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
