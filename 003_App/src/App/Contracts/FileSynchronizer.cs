using System;
using System.IO;
using IRecordWriter = Support.ISyncSession;

namespace App.Contracts
{
    /// <summary>
    /// Copies an entry between two stores, with the newer modified time winning. CopyCount counts
    /// the copies actually made.
    /// </summary>
    internal abstract class FileSynchronizer
    {
        protected IRecordWriter leftStore;
        protected IRecordWriter rightStore;
        private uint mFileCopyCount;

        protected abstract DateTime GetModifiedTime(IRecordWriter kitBase, Guid entryId);
        protected abstract TextReader OpenReader(IRecordWriter kitBase, Guid entryId);
        protected abstract TextWriter OpenWriter(IRecordWriter kitBase, Guid entryId);

        protected uint CopyCount
        {
            get
            {
                return mFileCopyCount;
            }
            private set
            {
                mFileCopyCount = value;
            }
        }

        protected FileSynchronizer(IRecordWriter firstKitBase, IRecordWriter secondKitBase)
        {
            leftStore = firstKitBase;
            rightStore = secondKitBase;
        }

        protected void SyncByTimestamp(IRecordWriter firstKitBase, IRecordWriter secondKitBase, Guid entryId)
        {
            var firstModifiedTime = GetModifiedTime(firstKitBase, entryId);
            var secondModifiedTime = GetModifiedTime(secondKitBase, entryId);

            // Equal times copy nothing and leave CopyCount unchanged.
            if (firstModifiedTime > secondModifiedTime)
            {
                CopyContent(firstKitBase, secondKitBase, entryId);
            }
            else if (firstModifiedTime < secondModifiedTime)
            {
                CopyContent(secondKitBase, firstKitBase, entryId);
            }
            // Else if times are equal, skip, the content is expected to be equal too.
        }

        /// <summary>
        /// The whole entry is read and the reader is closed before the writer opens, so the source
        /// is not held open while writing. The count rises only after the write completes without
        /// throwing.
        /// </summary>
        protected void CopyContent(IRecordWriter srcBase, IRecordWriter destBase, Guid entryId)
        {
            string content;
            using (var srcEntryReader = OpenReader(srcBase, entryId))
            {
                content = srcEntryReader.ReadToEnd();
            }

            using (var destEntryWriter = OpenWriter(destBase, entryId))
            {
                destEntryWriter.Write(content);
            }

            CopyCount++;
        }
    }
}
