/*
 * Represents a template kept as a file on disk, built by FileTemplateReader.ReadTemplateFile from
 * the header lines of that file. The constructor keeps the path and the major and minor versions,
 * takes the template name from the file name and derives a default database file name from it.
 * When the inherited ApplyTo passes the version check, CreateDatabaseTemplateReader opens a fresh
 * FileTemplateReader on the same path, so the whole file is read a second time and must still
 * exist at that point.
 */
using System.IO;
using Support;
using CymeNex.DatabaseTemplate.Base;

namespace CymeNex.DatabaseTemplate.File
{
    /// <summary>
    /// Database template that is stored on the disk.
    /// </summary>
    public class DatabaseTemplateFile : DatabaseTemplateVersioned
    {
        private string name;
        private string description;
        private string defaultNewDatabaseFilename;
        private int majorVersion;
        private int minorVersion;
        /// <summary>
        /// Set once by the constructor through the private setter; both the template name and the
        /// reader created later depend on it.
        /// </summary>
        private string fullDatabaseTemplatePath;

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public override string Description
        {
            get
            {
                return description;
            }
        }

        public override string DefaultNewDatabaseFilename
        {
            get
            {
                return defaultNewDatabaseFilename;
            }
        }

        internal override int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        internal override int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        /// <summary>
        /// The full path to this database template.
        /// </summary>
        public string FullDatabaseTemplatePath
        {
            get
            {
                return fullDatabaseTemplatePath;
            }

            private set
            {
                fullDatabaseTemplatePath = value;
            }
        }

        /// <summary>
        /// The database template file type description used by the FileOpen dialog.
        /// </summary>
        public static string FileExtensionDescription
        {
            get
            {
                return "KitBase 2 Database Templates (*.kit2t)";
            }
        }

        /// <summary>
        /// The database template file extension used by the FileOpen dialog.
        /// </summary>
        public static string FileExtension
        {
            get
            {
                return ".kit2t";
            }
        }

        /// <summary>
        /// Creates a new database template that reads from a file on the disk.
        /// </summary>
        internal DatabaseTemplateFile(string path, string templateDescription, int majorVersion, int minorVersion)
        {
            FullDatabaseTemplatePath = path;

            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;

            // Only the last path segment without its extension is kept, so "dir/Sales (v2).ext"
            // gives the name "Sales (v2)".
            name = Path.GetFileNameWithoutExtension(FullDatabaseTemplatePath);
            description = templateDescription;
            defaultNewDatabaseFilename = GetDefaultFilename(name);
        }

        /// <summary>
        /// Cuts the name at the first '(' and trims spaces: "Sales (v2)" gives "Sales", a name
        /// without '(' comes back unchanged, and a name starting with '(' gives an empty string.
        /// </summary>
        private string GetDefaultFilename(string templateName)
        {
            int bracketIndex = templateName.IndexOf('(');
            if (bracketIndex >= 0)
            {
                return templateName.Substring(0, bracketIndex).Trim();
            }
            else
            {
                return templateName;
            }
        }

        protected override TemplateReader CreateDatabaseTemplateReader()
        {
            // A new reader on each call and nothing cached, so each apply reads the file as it is
            // at that moment.
            return new FileTemplateReader(FullDatabaseTemplatePath);
        }
    }
}
