/*
 * Keeps the most-recently-used file list, newest first and capped at ten entries, and stores it in
 * its own XML file. The constructor reads that file through RecentFilesReader, which calls
 * AddLoaded once per entry in file order. AddFirst and Remove change the list and then immediately
 * rewrite the whole file through RecentFilesWriter. Paths are compared with
 * RecentFile.MatchesPath, ignoring case and surrounding spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace App.Catalog
{
    class RecentFiles
    {
        private const int NUMBER_RECENT_PROJECTS = 10;
        private const string FILENAME_CONFIG_RECENT = "recent.kb2cfg";
        private List<RecentFile> MyItems;

        public RecentFiles()
        {
            // Ten is only the initial capacity; the cap itself is applied by AddFirst.
            this.MyItems = new List<RecentFile>(NUMBER_RECENT_PROJECTS);

            // Load the projects from file, if it exists
            if (AppEnvironment.Instance.FileIO.FileExists(FILENAME_CONFIG_RECENT))
            {
                try
                {
                    // Open the file using a stream reader
                    using (StreamReader TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForRead(FILENAME_CONFIG_RECENT))
                    {
                        RecentFilesReader TheRecentParser = new RecentFilesReader(TheFile, this);
                        TheRecentParser.Read();
                    }
                }
                catch (Exception e)
                {
                    throw new ApplicationException("There was a problem reading the recent projects file.", e);
                }
            }
        }


        /// <summary>
        /// Used while loading: converts the saved OS-independent path to this platform's form and
        /// appends it, with no duplicate check, no cap and no save, so file order is kept.
        /// </summary>
        internal void AddLoaded(string FilenameToAdd)
        {
            FilenameToAdd = AppEnvironment.Instance.PathUtil.ChangeToOSDependentFilename(FilenameToAdd);

            // Add the new item
            this.MyItems.Add(new RecentFile(FilenameToAdd));
        }

        /// <summary>
        /// An entry matching an existing one is removed first, so re-adding a path moves it to the
        /// front. For example, with ten entries, adding a new path makes eleven and the last,
        /// oldest one is dropped. Re-adding a path already listed leaves the count at ten.
        /// </summary>
        public virtual void AddFirst(string FilenameToAdd)
        {
            // Remove item, if it already exists
            RemoveExisting(FilenameToAdd);

            // Add the new item
            this.MyItems.Insert(0,  new RecentFile(FilenameToAdd));

            // Remove the last item, if there are too many
            if (MyItems.Count > NUMBER_RECENT_PROJECTS)
            {
                int IndexOfItemToRemove = MyItems.Count - 1;
                MyItems.RemoveAt(IndexOfItemToRemove);
            }

            // Save the changes
            SaveRecentFile();
        }

        public virtual void Remove(string FilenameToRemove)
        {
            // Remove item, if it already exists
            RemoveExisting(FilenameToRemove);

            // Save the changes
            SaveRecentFile();
        }

        internal void RemoveExisting(string FullFilenameToRemove)
        {
            // Remove item, if it already exists
            if (!ExistsItem(FullFilenameToRemove))
            {
                return;
            }

            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].MatchesPath(FullFilenameToRemove))
                {
                    MyItems.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Returns the live list typed as read-only, so a caller sees later changes.
        /// </summary>
        public IReadOnlyList<RecentFile> Files
        {
            get { return this.MyItems; }
        }




        //
        // HELPERS
        //

        // Returns true if the item exists
        private bool ExistsItem(string FullFilenameToFind)
        {
            foreach (RecentFile Item in this.MyItems)
            {
                if (Item.MatchesPath(FullFilenameToFind))
                {
                    return true;
                }
            }

            return false;
        }


        private void SaveRecentFile()
        {
            using (StreamWriter TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForWrite(FILENAME_CONFIG_RECENT))
            {
                RecentFilesWriter TheSaver = new RecentFilesWriter(this);
                TheSaver.Write(TheFile);
            }
        }

    }
}
