/*
 * Steps through the files of a record entry that match a name prefix, or through all of them when
 * the prefix is empty, keeping a current index. Kind is 1 for the unfiltered list and 2 for a
 * prefix list, and the label is a resource text or the prefix itself. Moves and renames notify
 * listeners through RaiseChanged. The Current properties read the selected file and return empty
 * strings when there are none.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal partial class MatchNavigator
    {
        private string m_prefix;
        private string m_label;
        private int m_kind;
        private int m_index;
        private IReadOnlyList<FileItem> m_files;

        public event ChangedHandler Changed;

        public MatchNavigator(string prefix, RecordEntry entry)
        {
            m_prefix = prefix;
            // With no entry, the file list is empty, so HasMatches is false and the index stays 0.
            if (IsEmptyPrefix)
            {
                m_label = ResourceStrings.GetString(56020);
                m_kind = 1;
                if (entry != null)
                {
                    m_files = entry.GetFiles(false);
                    return;
                }
                m_files = new List<FileItem>();
                return;
            }
            m_label = prefix;
            m_kind = 2;
            if (entry != null)
            {
                IReadOnlyList<FileItem> allFiles = entry.GetFiles(false);
                List<FileItem> matches = new List<FileItem>();
                foreach (FileItem file in allFiles)
                {
                    // Both sides are upper-cased with the current culture before the prefix test,
                    // so matching ignores case. Prefix "ab" keeps "AB-1.txt" and "abc" but not
                    // "xab".
                    if (file.Name.ToUpper().StartsWith(m_prefix.ToUpper()))
                    {
                        matches.Add(file);
                    }
                }
                m_files = matches;
                return;
            }
            m_files = new List<FileItem>();
        }

        public string DisplayText
        {
            get
            {
                if (m_files.Count == 0)
                {
                    return m_label;
                }
                // Shows a 1-based position and the count: index 0 of three files shows 1 and 3
                // around the resource separators.
                return m_label + ResourceStrings.GetString(36185) + (m_index + 1).ToString() + ResourceStrings.GetString(56016) + m_files.Count.ToString() + ResourceStrings.GetString(36198);
            }
        }

        public int Kind
        {
            get
            {
                return m_kind;
            }
        }

        public bool HasMatches
        {
            get
            {
                return m_files.Count > 0;
            }
        }

        public FileItem CurrentMatch
        {
            get
            {
                if (m_files.Count == 0)
                {
                    throw new ApplicationException(ResourceStrings.GetString(56027));
                }
                return m_files[m_index];
            }
        }

        public string EmptyMessage
        {
            get
            {
                if (m_files.Count == 0)
                {
                    if (IsEmptyPrefix)
                    {
                        return ResourceStrings.GetString(55823);
                    }
                    // The prefix appears three times in the message built for an empty prefix
                    // list.
                    return ResourceStrings.GetString(55861) + m_prefix + ResourceStrings.GetString(55911) + m_prefix + ResourceStrings.GetString(55921) + m_prefix + ResourceStrings.GetString(55928);
                }
                return "";
            }
        }

        public bool CanMovePrevious
        {
            get
            {
                return m_index > 0;
            }
        }

        public bool CanMoveNext
        {
            get
            {
                // With no files this tests 0 < -1, which is false, so neither move works on an
                // empty list.
                return m_index < m_files.Count - 1;
            }
        }

        public void MovePrevious()
        {
            if (CanMovePrevious)
            {
                m_index--;
                RaiseChanged();
            }
        }

        public void MoveNext(bool wrap = false)
        {
            if (CanMoveNext)
            {
                m_index++;
                RaiseChanged();
                return;
            }
            // Wrapping goes back to the first file only from the last one, and not when the index
            // is already 0, so a single-file list raises no change.
            if (wrap && m_index != 0)
            {
                m_index = 0;
                RaiseChanged();
            }
        }

        public string CurrentName
        {
            get
            {
                if (m_files.Count == 0)
                {
                    return "";
                }
                return SelectedFile.Name;
            }
        }

        public string CurrentCode
        {
            get
            {
                if (m_files.Count == 0)
                {
                    return "";
                }
                return SelectedFile.NameStem;
            }
        }

        public string CurrentValue
        {
            get
            {
                if (m_files.Count == 0)
                {
                    return "";
                }
                return SelectedFile.ModifiedDate;
            }
        }

        /// <summary>
        /// Reads the selected file without the count check that CurrentMatch has, so it expects
        /// HasMatches to be true.
        /// </summary>
        public void EditCurrent(string name)
        {
            SelectedFile.SetName(name);
            RaiseChanged();
        }

        private bool IsEmptyPrefix
        {
            get
            {
                return m_prefix == "";
            }
        }

        private FileItem SelectedFile
        {
            get
            {
                return m_files[m_index];
            }
        }

        public delegate void ChangedHandler(object sender, EventArgs e);
    }
}
