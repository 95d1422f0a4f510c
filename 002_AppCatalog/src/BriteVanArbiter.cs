/*
 * Two synchronizers reconcile a list of GUID-keyed items between two repository sessions, one over
 * lock files (checked with IsLocked) and one over records (checked with HasRecord). Each Run walks
 * its list in order. An item present in only one session is copied to the other, and an item
 * present in both goes to the base class's SynchronizeNewer. After each item the callback gets a
 * percentage and can cancel the run. The overrides tell the base class how to read an item's
 * timestamp from its XML and how to open a reader and writer for it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Catalog
{
    internal class TableSynchronizer : StoreSynchronizerBase
    {
        /// <summary>
        /// Order matters: progress is reported per position in this list, and the pipeline passes
        /// the catalog's record ids here.
        /// </summary>
        private IReadOnlyList<Guid> tableIds;

        internal TableSynchronizer(IReadOnlyList<Guid> tableIds, IRepositorySession first, IRepositorySession second)
            : base(first, second)
        {
            this.tableIds = tableIds;
        }

        internal uint Run(LoadProgress.ProgressCallback action)
        {
            for (int i = 0; i < tableIds.Count; i ++) {
                Guid fileId = tableIds[i];

                // Presence is judged per session, so the same id can be missing from either side,
                // from both, or from neither; when it is in neither, nothing is done for it.
                bool inFirst = First.IsLocked(fileId);
                bool inSecond = Second.IsLocked(fileId);

                if (inFirst) {
                    if (inSecond) {
                        // In both sessions, so the base class decides between the two copies using
                        // the timestamps from ReadTimestamp.
                        SynchronizeNewer(First, Second, fileId);
                    }
                    else {
                        Copy(First, Second, fileId);
                    }
                }
                else if (inSecond) {
                    // Direction follows presence: the session that has the item is always the
                    // source.
                    Copy(Second, First, fileId);
                }

                // If the end user canceled the process...
                if (action.Invoke(Percent(i + 1)))
                {
                    // A true return from the progress callback means the user canceled. Items
                    // already copied stay copied, and the exception ends the run before
                    // CopiedCount is returned.
                    throw new ReportException(ResourceStrings.Get(37768));
                }
            }

            // Reports completion even when the list is empty; the callback's return value is
            // ignored here, so a cancel at this point has no effect.
            action.Invoke(100);

            // CopiedCount is kept by the base class and counts the copies made during this run.
            return CopiedCount;
        }

        /// <summary>
        /// The timestamp is an attribute on the project element of the lock file's XML.
        /// </summary>
        protected override DateTime ReadTimestamp(IRepositorySession store, Guid id)
        {
            using (TextReader reader = store.OpenLockReader(id))
            {
                return DateTimeXmlReader.ReadDate(reader, ProjectXmlWriter.ProjectElement,
                    ProjectXmlWriter.ProjectNameAttribute);
            }
        }

        protected override TextReader OpenSourceReader(IRepositorySession store, Guid id)
        {
            return store.OpenLockReader(id);
        }

        protected override TextWriter OpenTargetWriter(IRepositorySession store, Guid id)
        {
            return store.OpenLockWriter(id);
        }

        private int Percent(int done)
        {
            if (tableIds.Count == 0)
            {
                return 100;
            }

            // Integer division rounds down; for example, 3 items done out of 8 gives 300 / 8 = 37.
            // The zero guard above keeps this from dividing by zero.
            return done * 100 / tableIds.Count;
        }
    }

    /// <summary>
    /// Same loop as TableSynchronizer, but over records rather than lock files.
    /// </summary>
    internal class TableDeduplicator : StoreSynchronizerBase
    {
        private IReadOnlyList<Guid> recordIds;

        internal TableDeduplicator(IReadOnlyList<Guid> recordIds, IRepositorySession first, IRepositorySession second)
            : base(first, second)
        {
            this.recordIds = recordIds;
        }

        internal uint Run(LoadProgress.ProgressCallback action)
        {
            for (int i = 0; i < recordIds.Count; i ++) {
                Guid fileId = recordIds[i];

                bool inFirst = First.HasRecord(fileId);
                bool inSecond = Second.HasRecord(fileId);

                if (inFirst) {
                    if (inSecond) {
                        SynchronizeNewer(First, Second, fileId);
                    }
                    else {
                        Copy(First, Second, fileId);
                    }
                }
                else if (inSecond) {
                    Copy(Second, First, fileId);
                }

                // If the end user canceled the process...
                if (action.Invoke(Percent(i + 1)))
                {
                    throw new ReportException(ResourceStrings.Get(37768));
                }
            }

            action.Invoke(100);

            return CopiedCount;
        }

        protected override DateTime ReadTimestamp(IRepositorySession store, Guid id)
        {
            using (TextReader reader = store.OpenRecordReader(id))
            {
                // For records, the timestamp is the created-at attribute of the options element.
                return DateTimeXmlReader.ReadDate(reader, OptionsWriter.OptionsElement,
                    OptionsWriter.CreatedAtAttribute);
            }
        }

        protected override TextReader OpenSourceReader(IRepositorySession store, Guid id)
        {
            return store.OpenRecordReader(id);
        }

        protected override TextWriter OpenTargetWriter(IRepositorySession store, Guid id)
        {
            return store.OpenRecordWriter(id);
        }

        private int Percent(int done)
        {
            if (recordIds.Count == 0)
            {
                return 100;
            }

            // For example, 1 record done out of 3 gives 33, and the last record gives exactly 100.
            return done * 100 / recordIds.Count;
        }
    }
}
