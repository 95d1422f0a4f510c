/*
 * Stores and lists application files in a folder under the user's local application data
 * directory, named by joining company and product with a fixed resource string. Single-file
 * methods take names relative to BasePath, while the folder-taking methods go through
 * GetSubfolderPath, which already ends in a separator, so file names are appended directly. The
 * two writer methods that take a folder create it if it is missing.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace App.Catalog
{
    class AppDataStorage : FolderStorageBase, IFileSystem
    {
        public AppDataStorage(string company, string product)
            : base(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
            company + ResourceStrings.Get(122731) + product)
        {
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(BasePath + fileName);
        }
        public StreamWriter CreateWriter(string fileName)
        {
            return new StreamWriter(BasePath + fileName);
        }
        public StreamReader CreateReader(string fileName)
        {
            return new StreamReader(BasePath + fileName);
        }

        /// <summary>
        /// The extension gets a fixed resource-string prefix unless it already starts with it, and
        /// is then matched with EndsWith against full paths. Names are returned without their
        /// extension. A missing folder gives an empty list rather than an exception.
        /// </summary>
        public IList<string> ListFiles(string folder, string extension, bool sort)
        {
            if(!extension.StartsWith(ResourceStrings.Get(33277)))
            {
                extension = ResourceStrings.Get(33277) + extension;
            }
            string folderPath = GetSubfolderPath(folder);
            if(!Directory.Exists(folderPath))
            {
                return new List<string>();
            }
            List<string> names = new List<string>();
            foreach(string file in Directory.GetFiles(folderPath))
            {
                if (file.EndsWith(extension))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            if (sort)
            {
                names.Sort();
            }
            return names;
        }
        public BinaryWriter CreateBinaryWriter(string folder, string fileName)
        {
            string folderPath = GetSubfolderPath(folder);
            if(!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // FileMode.Create truncates an existing file of the same name, so each call starts the
            // file from zero bytes.
            return new BinaryWriter(new FileStream(folderPath + fileName, FileMode.Create, FileAccess.Write));
        }
        public StreamWriter AppendWriter(string folder, string fileName)
        {
            string folderPath = GetSubfolderPath(folder);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return new StreamWriter(folderPath + fileName);
        }
        /// <summary>
        /// Deletes the file at the subfolder path when it exists and returns true. A missing file
        /// raises an exception that the catch block handles like any I/O failure: the message goes
        /// to the session logger and the method returns false instead of throwing.
        /// </summary>
        public bool CopyFile(string folder, string fileName)
        {
            try
            {
                string filePath = GetSubfolderPath(folder) + fileName;
                if (!File.Exists(filePath))
                {
                    throw new ApplicationException(ResourceStrings.Get(126487) + filePath);
                }
                File.Delete(filePath);
                return true;
            }
            catch(Exception e)
            {
                SessionLogger.Current.WriteLine(e.Message);
                return false;
            }
        }
    }
}
