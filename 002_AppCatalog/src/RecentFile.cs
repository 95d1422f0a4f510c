/*
 * Wraps one path in the recent-files list. It offers the path as stored, an OS-independent form
 * used for saving, the bare file name for display, and a comparison that ignores case and
 * surrounding spaces for finding duplicates.
 */
using System;

namespace App.Catalog
{
    class RecentFile
    {
        private string _FullFilename;

        public RecentFile(string FullFilename)
        {
            _FullFilename = FullFilename;
        }

        public string FullPath
        {
            get { return _FullFilename; }
        }
        public string NormalizedPath
        {
            get { return AppEnvironment.Instance.PathUtil.ChangeToOSIndependentFilename(_FullFilename); }
        }


        public string NameWithoutExtension
        {
            get
            {
                try
                {
                    return System.IO.Path.GetFileNameWithoutExtension(FullPath);
                }
                catch (Exception)
                {
                    // If GetFileNameWithoutExtension throws, the whole path is shown instead of
                    // failing.
                    return FullPath;
                }
            }
        }


        public bool MatchesPath(string FullFilenameToCheck)
        {
            // Upper-cases and trims both sides, so " C:\Data\a.kb2" matches "c:\data\A.KB2"; a
            // null argument throws.
            return ((this.FullPath.ToUpper().Trim()) == FullFilenameToCheck.ToUpper().Trim());
        }
    }
}
