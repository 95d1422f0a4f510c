/*
 * Holds the user's export settings and turns them into the target the export pipeline writes to.
 * The constructor trims the name and destination path and checks them before storing anything, so
 * a built ExportOptions always has a non-empty name of at most 100 characters and a non-empty
 * path. The four flags choose the optional pipeline steps. CatalogTarget opens the destination for
 * append, and its read-only flag is always false, so the pipeline never calls its unsupported
 * Cleanup.
 */
using System;

namespace App.Catalog
{
    internal class ExportOptions : IComparable<ExportOptions>, ConfigBase
    {
        private const int MaxNameLength = 100;
        private string name;
        private string destinationPath;
        private bool synchronize;
        private bool deduplicate;
        private bool archive;
        private bool buildIndex;

        public ExportOptions(string name, string destinationPath, bool synchronize, bool deduplicate,
            bool archive, bool buildIndex)
        {
            // Trimming happens before the checks, so "  Sales  " is stored as "Sales", and a name
            // of only spaces fails the empty check.
            name = name.Trim();
            destinationPath = destinationPath.Trim();

            if (name.Trim() == "")
            {
                throw new UnlicensedException(ResourceStrings.Get(37822));
            }

            // The length is measured after trimming; 101 characters or more is rejected.
            if (name.Length > MaxNameLength)
            {
                throw new UnlicensedException(ResourceStrings.Get(37851) + MaxNameLength.ToString() +
                    ResourceStrings.Get(37873));
            }

            if (destinationPath.Trim() == "")
            {
                throw new UnlicensedException(ResourceStrings.Get(37636));
            }

            this.name = name;
            this.destinationPath = destinationPath;
            this.synchronize = synchronize;
            this.deduplicate = deduplicate;
            this.archive = archive;
            this.buildIndex = buildIndex;
        }

        public string Name
        {
            get { return name; }
        }

        public string DestinationPath
        {
            get { return destinationPath; }
        }

        public bool Synchronize
        {
            get { return synchronize; }
        }

        public bool Deduplicate
        {
            get { return deduplicate; }
        }

        public bool Archive
        {
            get { return archive; }
        }

        public bool BuildIndex
        {
            get { return buildIndex; }
        }

        public int CompareTo(ExportOptions other)
        {
            // Ordering is by name only, using the string's culture-sensitive CompareTo, which also
            // throws if other is null.
            return Name.CompareTo(other.Name);
        }

        public IExportTarget AsCatalogOptions
        {
            // Each read builds a new target from the trimmed name and path.
            get { return new CatalogTarget(name, destinationPath); }
        }
    }

    internal class CatalogTarget : StreamSource, IExportTarget, IFileProvider
    {
        private string catalogName;

        public CatalogTarget(string catalogName, string rootPath) : base(rootPath)
        {
            this.catalogName = catalogName;
        }

        public string CatalogName
        {
            get { return catalogName; }
        }

        public bool IsReadOnly
        {
            // Always false, so ExportPipeline never adds or runs a Cleanup step for this target.
            get { return false; }
        }

        public void Cleanup(LoadProgress.ProgressCallback progress)
        {
            throw new NotSupportedException();
        }

        public DataSession OpenCatalog(IActivatable activatable, LoadProgress.ProgressCallback progress)
        {
            DocumentLoader loader = new DocumentLoader();
            // Loads the catalog at the root path in append mode, reporting through the given
            // progress callback.
            return loader.OpenForAppend(RootPath, activatable, progress);
        }

        public void Verify(DataSession session, LoadProgress.ProgressCallback progress)
        {
            throw new NotSupportedException();
        }
    }
}
