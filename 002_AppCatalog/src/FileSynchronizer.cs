/*
 * Reconciles one whole file between two repository sessions. When both sessions are open, it
 * compares the last-saved date in each file's root XML element and copies the newer text over the
 * older; equal dates leave both untouched. When only one is open, that one is copied to the other,
 * and when neither is open nothing happens. The count of copies builds up across calls.
 */
using System;

namespace App.Catalog
{
    internal class FileSynchronizer
    {
        private IRepositorySession first;
        private IRepositorySession second;
        /// <summary>
        /// Never reset, so calling Synchronize again adds to the earlier total.
        /// </summary>
        private uint forksUnified;

        internal FileSynchronizer(IRepositorySession first, IRepositorySession second)
        {
            this.first = first;
            this.second = second;
        }

        internal uint Synchronize(LoadProgress.ProgressCallback action)
        {
            bool firstOpen = first.IsOpen;
            bool secondOpen = second.IsOpen;

            if (firstOpen)
            {
                if (secondOpen)
                {
                    BackAndForthBetweenBoth(first, second);
                }
                else
                {
                    BackAndForthByCopying(first, second);
                }
            }
            else
            {
                if (secondOpen)
                {
                    BackAndForthByCopying(second, first);
                }
            }

            // The return value is ignored, so cancel has no effect here; completion is reported
            // once, even when nothing was copied.
            action.Invoke(100);

            return forksUnified;
        }

        private DateTime GetLastModifiedUtc(IRepositorySession store)
        {
            using (System.IO.TextReader textReader = store.OpenReader())
            {
                return DateTimeXmlReader.ReadDate(textReader,
                    ProfileSettingsWriter.RootElementName,
                    ProfileSettingsWriter.LastSavedAttributeName);
            }
        }

        /// <summary>
        /// The file with the most recent "modified" date is used to overwrite the one which
        /// is less recent.
        /// If the "modified" date is the same, no action occurs.
        /// </summary>
        private void BackAndForthBetweenBoth(IRepositorySession a, IRepositorySession b)
        {
            DateTime modifiedDateA = GetLastModifiedUtc(a);
            DateTime modifiedDateB = GetLastModifiedUtc(b);

            if (modifiedDateA > modifiedDateB)
            {
                BackAndForthByCopying(a, b);

                return;
            }

            if (modifiedDateA < modifiedDateB)
            {
                BackAndForthByCopying(b, a);
            }
        }

        private void BackAndForthByCopying(IRepositorySession source, IRepositorySession target)
        {
            string sourceText;
            using (System.IO.TextReader reader = source.OpenReader())
            {
                // The source is read completely and its reader is closed before the target's
                // writer opens.
                sourceText = reader.ReadToEnd();
            }

            using (System.IO.TextWriter writer = target.OpenWriter())
            {
                writer.Write(sourceText);
            }

            forksUnified++;
        }
    }
}
