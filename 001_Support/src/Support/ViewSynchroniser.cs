/*
 * Exchanges the linked view documents of every table between two sessions, one document at a time.
 * It first builds, for each table in the remote's order, the union of the document ids that either
 * session lists, and counts them so progress runs over all documents in all tables. For each id,
 * IsLinked decides which side holds it. If both do, the later last-saved date inside the document
 * wins; if only one does, its text is copied to the other. CopyCount counts the copies made and is
 * the return value.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Support
{
    class ViewSynchroniser
    {
        private IReadOnlyList<Guid> _tableGuidsInRemoteInOrder;
        ISyncSession _repo1;
        ISyncSession _repo2;
        /// <summary>
        /// Backing field for CopyCount. It grows by one per copied document and is never reset, so
        /// a second Synchronise call adds to the first.
        /// </summary>
        UInt32 _progress;

        internal ViewSynchroniser(IReadOnlyList<Guid> tableGuidsInRemoteInOrder, ISyncSession repo1, ISyncSession repo2)
        {
            _tableGuidsInRemoteInOrder = tableGuidsInRemoteInOrder;
            _repo1 = repo1;
            _repo2 = repo2;
        }

        internal UInt32 CopyCount
        {
            get { return _progress; }
            private set { _progress = value; }
        }

        internal UInt32 Synchronise(DelegateHolder.IntMatcher progressUpdate_IsCancelled)
        {
            // Built before any copying starts, so documents copied during this run do not change
            // the id lists or the total.
            var formsOrViewsInEachTable = getFormsOrViewsInEachTableInOrder();

            int total = getCountOfAllFormsOrViews(formsOrViewsInEachTable);
            int count = 0;

            for (int tableGuidNumber = 0; tableGuidNumber < _tableGuidsInRemoteInOrder.Count; tableGuidNumber++)
            {
                Guid tableGuidInRemote = _tableGuidsInRemoteInOrder[tableGuidNumber];

                // Every listed table has an entry, because the dictionary is built from the same
                // list. A duplicate table GUID in that list would make Dictionary.Add throw
                // ArgumentException while the dictionary is built.
                IReadOnlyList<Guid> formsOrViewsInTableGuidInRemote = formsOrViewsInEachTable[tableGuidInRemote];

                for (int i = 0; i < formsOrViewsInTableGuidInRemote.Count; i++)
                {
                    Guid formGuid = formsOrViewsInTableGuidInRemote[i];

                    bool formExists1 = _repo1.IsLinked(tableGuidInRemote, formGuid);
                    bool formExists2 = _repo2.IsLinked(tableGuidInRemote, formGuid);

                    // An id that ListIds returned but that neither IsLinked call confirms is
                    // skipped, yet it still counts toward progress.
                    if (formExists1)
                    {
                        if (formExists2)
                        {
                            ifNewerReplaceWith(_repo1, _repo2, tableGuidInRemote, formGuid);
                        }
                        else
                        {
                            replaceWith(_repo1, _repo2, tableGuidInRemote, formGuid);
                        }
                    }
                    else
                    {
                        if (formExists2)
                        {
                            replaceWith(_repo2, _repo1, tableGuidInRemote, formGuid);
                        }
                    }

                    count++;
                    // Progress is measured over all documents in all tables. Example: two
                    // documents in one table and two in another give 25, 50, 75 and 100. A true
                    // result throws ReportException, and the copies already made stay in place.
                    if (progressUpdate_IsCancelled.Invoke(calculatePercentageProgress(total, count)))
                    {
                        throw new ReportException(StringTable.GetString(31271));
                    }
                }
            }

            // Also covers the case of no documents at all; its cancel flag is ignored.
            progressUpdate_IsCancelled.Invoke(100);
            return CopyCount;
        }

        /// <summary>
        /// Each table's ids come from repo1 first, then from repo2 for ids not already present.
        /// Example: repo1 lists A and B and repo2 lists B and C, giving A, B, C. Each Contains
        /// check scans the list so far.
        /// </summary>
        private IReadOnlyDictionary<Guid, IReadOnlyList<Guid>> getFormsOrViewsInEachTableInOrder()
        {
            Dictionary<Guid, IReadOnlyList<Guid>> formsOrViewsInEachTableInOrder = new Dictionary<Guid, IReadOnlyList<Guid>>();
            for (int i = 0; i < _tableGuidsInRemoteInOrder.Count; i++)
            {
                Guid tableGuid = _tableGuidsInRemoteInOrder[i];

                List< Guid > formsOrViewsInThisTableAccordingToEither = new List<Guid>();
                foreach (Guid formOrViewGuid in _repo1.ListIds(tableGuid))
                {
                    formsOrViewsInThisTableAccordingToEither.Add(formOrViewGuid);
                }
                foreach (Guid formOrViewGuid in _repo2.ListIds(tableGuid))
                {
                    if (!formsOrViewsInThisTableAccordingToEither.Contains(formOrViewGuid))
                    {
                        formsOrViewsInThisTableAccordingToEither.Add(formOrViewGuid);
                    }
                }

                formsOrViewsInEachTableInOrder.Add(tableGuid, formsOrViewsInThisTableAccordingToEither);
            }

            return formsOrViewsInEachTableInOrder;
        }

        /// <summary>
        /// The whole text is read and its reader closed before the destination writer is opened.
        /// </summary>
        private void replaceWith(ISyncSession source, ISyncSession destination, Guid tableGuidInRemote, Guid formGuidInRemote)
        {
            string jsonText;
            using (TextReader textReader = source.OpenLinkedReader(tableGuidInRemote, formGuidInRemote))
            {
                jsonText = textReader.ReadToEnd();
            }
            using (TextWriter textWriter = destination.OpenLinkedWriter(tableGuidInRemote, formGuidInRemote))
            {
                textWriter.Write(jsonText);
            }
            CopyCount++;
        }

        private void ifNewerReplaceWith(ISyncSession repo1, ISyncSession repo2, Guid tableGuidInRemote, Guid formGuidInRemote)
        {
            DateTime document1LastModified = getLastModifiedDate(repo1, tableGuidInRemote, formGuidInRemote);
            DateTime document2LastModified = getLastModifiedDate(repo2, tableGuidInRemote, formGuidInRemote);
            // Equal dates copy nothing, so neither the documents nor CopyCount change.
            if (document1LastModified > document2LastModified)
            {
                replaceWith(repo1, repo2, tableGuidInRemote, formGuidInRemote);
            }
            else if (document1LastModified < document2LastModified)
            {
                replaceWith(repo2, repo1, tableGuidInRemote, formGuidInRemote);
            }
        }

        private DateTime getLastModifiedDate(ISyncSession repo, Guid tableGuidActual, Guid formGuidActual)
        {
            using (TextReader textReader = repo.OpenLinkedReader(tableGuidActual, formGuidActual))
            {
                // The date is read from the last-saved attribute of the view element.
                return ViewDateReader.ReadDate(textReader, ViewXmlWriter.ViewElementName, ViewXmlWriter.LastSavedAttributeName);
            }
        }

        private int getCountOfAllFormsOrViews (IReadOnlyDictionary<Guid, IReadOnlyList<Guid>> formsOrViewsInEachTableInOrder)
        {
            int count = 0;
            foreach (Guid tableGuidInRemote in formsOrViewsInEachTableInOrder.Keys)
            {
                foreach (Guid formOrView in formsOrViewsInEachTableInOrder[tableGuidInRemote])
                {
                    count++;
                }
            }

            return count;
        }

        private int calculatePercentageProgress(int total, int count)
        {
            // Guards against dividing by zero when no table has documents. Count never exceeds
            // total, so the result stays between 0 and 100.
            if (total == 0) return 100;
            return (count * 100 / total);
        }

    }

}
