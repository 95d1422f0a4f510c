using System;
using System.IO;
using IRecordWriter = Support.ISyncSession;

namespace Support
{
    /// <summary>
    /// Copies an entry between two stores, with the newer modified time winning. Progress counts
    /// the copies actually made.
    /// </summary>
    internal abstract class TwoWaySyncStep
    {
        protected IRecordWriter _repo1;
        protected IRecordWriter _repo2;
        private uint mFileCopyCount;

        protected abstract DateTime ReadTimestamp(IRecordWriter kitBase, Guid entryId);
        protected abstract TextReader OpenReader(IRecordWriter kitBase, Guid entryId);
        protected abstract TextWriter OpenWriter(IRecordWriter kitBase, Guid entryId);

        protected uint Progress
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

        protected TwoWaySyncStep(IRecordWriter firstKitBase, IRecordWriter secondKitBase)
        {
            _repo1 = firstKitBase;
            _repo2 = secondKitBase;
        }

        protected void ifNewerReplaceWith(IRecordWriter firstKitBase, IRecordWriter secondKitBase, Guid entryId)
        {
            var firstModifiedTime = ReadTimestamp(firstKitBase, entryId);
            var secondModifiedTime = ReadTimestamp(secondKitBase, entryId);

            // Equal times copy nothing and leave Progress unchanged.
            if (firstModifiedTime > secondModifiedTime)
            {
                replaceWith(firstKitBase, secondKitBase, entryId);
            }
            else if (firstModifiedTime < secondModifiedTime)
            {
                replaceWith(secondKitBase, firstKitBase, entryId);
            }
            // Else if times are equal, skip, the content is expected to be equal too.
        }

        /// <summary>
        /// The whole entry is read and the reader is closed before the writer opens, so the source
        /// is not held open while writing. The count rises only after the write completes without
        /// throwing.
        /// </summary>
        protected void replaceWith(IRecordWriter srcBase, IRecordWriter destBase, Guid entryId)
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

            Progress++;
        }
    }
}
