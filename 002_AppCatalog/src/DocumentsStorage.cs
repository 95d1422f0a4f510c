/*
 * Exposes a folder under the user's Personal directory as a package index with a single root entry
 * at BasePath. Resolve and Unresolve return paths unchanged.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace App.Catalog
{
    class DocumentsStorage : FolderStorageBase, IPackageIndex
    {
        public DocumentsStorage(string folder)
            : base(Environment.GetFolderPath(Environment.SpecialFolder.Personal), 
            folder)
        {
        }
        public IList<FolderLocation> RootEntries
        {
            get
            {
                return new List<FolderLocation>()
                {
                    new FolderLocation(BasePath, false)
                };
            }
        }

        /// <summary>
        /// A rooted path counts as full only if its first two characters equal one fixed resource
        /// string or it contains another. Every other rooted path, and any unrooted one, gives
        /// false.
        /// </summary>
        public bool IsFullPath(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                return false;
            }
            if (path.Length >= 2 && path.Substring(0, 2) == ResourceStrings.Get(122729))
            {
                return true;
            }
            if (path.Contains(ResourceStrings.Get(33228)))
            {
                return true;
            }
            return false;
        }
        public string Resolve(string path)
        {
            return path;
        }
        public string Unresolve(string path)
        {
            return path;
        }
    }
}
