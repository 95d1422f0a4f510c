/*
 * Builds a storage root from root and folder, adding a separator between them only when root lacks
 * one, and creates the directory if needed.
 */
using System;
using System.IO;

namespace App.Catalog
{
    class FolderStorageBase
    {
        private string basePath;
        public FolderStorageBase(string root, string folder)
        {
            basePath = root;
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath = basePath + Path.DirectorySeparatorChar.ToString();
            }
            basePath = basePath + folder;
            // The directory is created before the trailing separator is added. BasePath and every
            // GetSubfolderPath result end in a separator, so callers append file names directly.
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            basePath = basePath + Path.DirectorySeparatorChar.ToString();
        }

        public string BasePath
        {
            get
            {
                return basePath;
            }
        }

        public string GetSubfolderPath(string folder)
        {
            return BasePath + folder + Path.DirectorySeparatorChar.ToString();
        }
    }
}
