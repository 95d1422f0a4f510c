/*
 * Presents a folder on disk as a sync remote that can only be loaded, not exported or uploaded to.
 * CreateExport opens the folder's root path as a database, which DatabaseSynchroniser then merges
 * into.
 */
using System;

namespace Support
{
    internal class FileSystemRemote : ReadOnlyFileStore, IExportSource, IFileSource
    {
        private string _name;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileSystemRemote(string name, string fullPath) : base(fullPath)
        {
            _name = name;
        }

        public string ExportName { get { return _name; } }

        /// <summary>
        /// Always false, so DatabaseSynchroniser skips the download step and never calls
        /// SetExportOptions, which throws.
        /// </summary>
        public bool IsExportable { get { return false; } }

        public void SetExportOptions(DelegateHolder.IntMatcher progressUpdateCancelled)
        {
            throw new NotSupportedException();
        }

        public DatabaseContext CreateExport(IEditPermission licenseChecker, DelegateHolder.IntMatcher progressUpdate_IsCancelled)
        {
            CommandFileReader loader = new CommandFileReader();
            return loader.OpenForAppend(RootPath, licenseChecker, progressUpdate_IsCancelled);
        }

        public void Upload(DatabaseContext repoIn, DelegateHolder.IntMatcher progressUpdateCancelled)
        {
            throw new NotSupportedException();
        }

    }
}
