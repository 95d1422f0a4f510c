using System.IO;
using CymeNex.Database.FieldDefinitions;
using CymeNex.DatabaseTemplate.File;

namespace Support
{
    /// <summary>
    /// Reads template commands from a text file on disk.
    /// </summary>
    internal class FileTemplateReader : TemplateReader
    {
        private string filename;

        /// <summary>
        /// An open text reader.
        /// </summary>
        protected override TextReader OpenReader(bool forInsert)
        {
            // A new stream is opened on each call. The caller disposes it, as ReadTemplate does
            // with its using block.
            return new StreamReader(filename);
        }

        /// <summary>
        /// Creates a text reader based on a KitBase 2 database template file.
        /// </summary>
        public FileTemplateReader(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Creates a database template file object that represents the template source that this class is reading.
        /// </summary>
        public DatabaseTemplateFile ReadTemplateFile()
        {
            int majorVersion;
            int minorVersion;
            string description;
            // With no database passed, reading stops at the first line that is not a version or
            // description line, so only the header is read.
            ReadTemplate(out majorVersion, out minorVersion, out description, null);
            return new DatabaseTemplateFile(filename, description, majorVersion, minorVersion);
        }
    }
}
