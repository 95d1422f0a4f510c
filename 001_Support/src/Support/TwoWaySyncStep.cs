using System;
using System.IO;

namespace Support
{
    /// <summary>
    /// Base of the steps that synchronise one document per table in both directions, keeping the
    /// newer copy. The step names the document through ReadTimestamp, OpenReader and OpenWriter.
    /// </summary>
    abstract class TwoWaySyncStep
    {
        protected ISyncSession _repo1;
        protected ISyncSession _repo2;
        UInt32 _progress;

        internal TwoWaySyncStep(ISyncSession repo1, ISyncSession repo2)
        {
            _repo1 = repo1;
            _repo2 = repo2;
        }

        /// <summary>
        /// The number of documents copied so far.
        /// </summary>
        protected UInt32 Progress
        {
            get { return _progress; }
        }

        protected abstract DateTime ReadTimestamp(ISyncSession repo, Guid tableGuidActual);

        protected abstract TextReader OpenReader(ISyncSession repo, Guid tableGuidActual);

        protected abstract TextWriter OpenWriter(ISyncSession repo, Guid tableGuidInRemote);

        /// <summary>
        /// The later last-saved date wins. Equal dates copy nothing.
        /// </summary>
        protected void ifNewerReplaceWith(ISyncSession repo1, ISyncSession repo2, Guid tableGuidInRemote)
        {
            DateTime document1LastModified = ReadTimestamp(repo1, tableGuidInRemote);
            DateTime document2LastModified = ReadTimestamp(repo2, tableGuidInRemote);
            if (document1LastModified > document2LastModified)
            {
                replaceWith(repo1, repo2, tableGuidInRemote);
            }
            else if (document1LastModified < document2LastModified)
            {
                replaceWith(repo2, repo1, tableGuidInRemote);
            }
        }

        /// <summary>
        /// Copies the whole document text across unchanged and counts one copy.
        /// </summary>
        protected void replaceWith(ISyncSession source, ISyncSession destination, Guid tableGuidInRemote)
        {
            string content;
            using (TextReader textReader = OpenReader(source, tableGuidInRemote))
            {
                content = textReader.ReadToEnd();
            }
            using (TextWriter textWriter = OpenWriter(destination, tableGuidInRemote))
            {
                textWriter.Write(content);
            }
            _progress++;
        }
    }
}
