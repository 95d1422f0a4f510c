/*
 * Pairs a full file path with its file name minus directory and extension, both fixed at
 * construction; for example, "docs/report.xml" gives the name "report".
 */
namespace App.Catalog
{
    class FileReference
    {
        private string _Name;
        private string _Path;

        public FileReference(string FullPath)
        {
            Path = FullPath;
            Name = System.IO.Path.GetFileNameWithoutExtension(FullPath);
        }

        public string Name
        {
            get { return _Name; }
            private set { _Name = value; }
        }
        public string Path
        {
            get { return _Path; }
            private set { _Path = value; }
        }
    }
}
