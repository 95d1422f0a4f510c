/*
 * Exchanges the database-level settings document between two sessions so that both end with the
 * same copy. When both hold settings, the last-saved date inside each document decides the
 * direction. When only one holds them, its copy goes to the other, and when neither does, nothing
 * happens. The number of copies made is returned.
 */
using System;
using System.IO;

namespace Support
{
    class DatabaseSettingsSynchroniser
    {
        ISyncSession _repo1;
        ISyncSession _repo2;
        /// <summary>
        /// Number of copies made; at most one per Synchronise call.
        /// </summary>
        UInt32 _progress;

        internal DatabaseSettingsSynchroniser(ISyncSession repo1, ISyncSession repo2)
        {
            _repo1 = repo1;
            _repo2 = repo2;
        }

        internal UInt32 Synchronise(DelegateHolder.IntMatcher progressUpdate_IsCancelled)
        {
            bool exists1 = _repo1.HasSettings;
            bool exists2 = _repo2.HasSettings;

            if (exists1)
            {
                if (exists2)
                {
                    ifNewerReplaceWith(_repo1, _repo2);
                }
                else
                {
                    replaceWith(_repo1, _repo2);
                }
            }
            else
            {
                if (exists2)
                {
                    replaceWith(_repo2, _repo1);
                }
            }

            // Reported once at the end, and the cancel flag it returns is ignored, so this step
            // cannot be cancelled.
            progressUpdate_IsCancelled.Invoke(100);
            return _progress;
        }

        private DateTime getLastModifiedDate(ISyncSession repo)
        {
            using (TextReader textReader = repo.OpenInputReader())
            {
                return ViewDateReader.ReadDate(textReader, DatabaseSettingsWriter.RootElement, DatabaseSettingsWriter.LastSavedAttribute);
            }
        }

        private void ifNewerReplaceWith(ISyncSession repo1, ISyncSession repo2)
        {
            DateTime document1LastModified = getLastModifiedDate(repo1);
            DateTime document2LastModified = getLastModifiedDate(repo2);
            // Equal dates copy nothing. Example: if repo1 was saved later than repo2, repo1's text
            // is written over repo2.
            if (document1LastModified > document2LastModified)
            {
                replaceWith(repo1, repo2);
            }
            else if (document1LastModified < document2LastModified)
            {
                replaceWith(repo2, repo1);
            }
        }

        /// <summary>
        /// Replace one with the other
        /// </summary>
        private void replaceWith(ISyncSession source, ISyncSession destination)
        {
            // The whole source text is read into memory and its reader closed before the
            // destination writer is opened.
            string content;
            using (TextReader textReader = source.OpenInputReader())
            {
                content = textReader.ReadToEnd();
            }
            using (TextWriter textWriter = destination.OpenOutputWriter())
            {
                textWriter.Write(content);
            }
            _progress++;
        }
    }
}
