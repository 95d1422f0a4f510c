/*
 * Describes a folder from a raw root path and a relative flag, and derives a second path string by
 * stripping and prefixing resource strings. The constructor computes that data path from the path
 * as given. It then appends the platform's directory separator to the stored root if it is
 * missing, so Directory always ends in one while Tag is built from the unmodified input. IsUser
 * returns the flag unchanged.
 */
using System;
using System.Text;


namespace App.Catalog
{
    class FolderLocation
    {
        private readonly string _RawRootPath;
        private readonly string _RawDataPath;

        private readonly bool _IsRelative;

        internal FolderLocation(string RawRootPath, bool IsRelative)
        {
            // Save what we're initialised with
            _RawRootPath = RawRootPath;
            _IsRelative = IsRelative;

            // Figure out the raw datapath
            _RawDataPath = HelperGetRawDataPath(RawRootPath, IsRelative);


            // Add any slashes to make sure the RootPath is OS Dependent
            if (!Directory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                // Directory here returns the field assigned above. With '\' as the separator,
                // "C:\Work" becomes "C:\Work\" and "C:\Work\" is left as it is.
                _RawRootPath += System.IO.Path.DirectorySeparatorChar;
            }
        }

        public string Directory
        {
            get { return _RawRootPath; }
        }
        public string Tag
        {
            get { return _RawDataPath; }
        }
        public bool IsUser
        {
            get { return _IsRelative; }
        }



        //
        // Helpers
        //

        private string HelperGetRawDataPath(string StringToParse, bool IsRelative)
        {

            // Removes every occurrence of two resource strings, then cuts the text at the first
            // occurrence of a third; if that third string is found at index 7, only the first
            // seven characters remain.
            StringToParse = StringToParse.Replace(ResourceStrings.GetString(126664), "");
            StringToParse = StringToParse.Replace(ResourceStrings.GetString(126693), "");
            int IndexOfDATA = StringToParse.IndexOf(ResourceStrings.GetString(126699));
            if (IndexOfDATA >= 0)
            {
                // Get rid of the known path
                StringToParse = StringToParse.Substring(0, IndexOfDATA);
            }
            

            // Add the correct path
            if (IsRelative)
            {
                // The prefix depends only on IsRelative; whatever text remains after stripping is
                // appended to one of two resource strings.
                StringToParse = ResourceStrings.GetString(126716) + StringToParse;
            }
            else
            {
                StringToParse = ResourceStrings.GetString(126466) + StringToParse;
            }

            // Return the adjusted value
            return StringToParse;
        }
    
    }
}
