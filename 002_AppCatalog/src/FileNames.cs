/*
 * Constants naming the .kb2cfg configuration files: the base name, the extension, and the recent,
 * options and mobile options file names.
 */
namespace App.Catalog
{
    class FileNames
    {
        public const string baseName = "kb2cfg";
        public const string extension = ".kb2cfg";
        public const string recentFileName = "recent.kb2cfg";
        public const string optionsFileName = "options.kb2cfg";
        public const string mobileOptionsFileName = "optionsmobile.kb2cfg";

        public FileNames()
        {
        }
    }
}
