/*
 * Exchanges each table's form layout document between two sessions, one table at a time in the
 * remote's table order. For every table GUID, IsLocked on each session decides whether that side
 * holds a form. If both sides do, the base class's ifNewerReplaceWith is called; otherwise the
 * holder's copy is sent to the other side through replaceWith. The three overrides tell
 * TwoWaySyncStep how to read the timestamp and how to open readers and writers for this kind of
 * document.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Support
{
    class FormSynchroniser : TwoWaySyncStep
    {
        private IReadOnlyList<Guid> _tableGuidsInRemoteInOrder;

        internal FormSynchroniser(IReadOnlyList<Guid> tableGuidsInRemoteInOrder, ISyncSession repo1, ISyncSession repo2) 
            : base(repo1, repo2)
        {
            _tableGuidsInRemoteInOrder = tableGuidsInRemoteInOrder;
        }

        internal UInt32 Synchronise(DelegateHolder.IntMatcher progressUpdate_IsCancelled)
        {
            for (int i = 0; i < _tableGuidsInRemoteInOrder.Count; i++)
            {
                Guid tableGuidInRemote = _tableGuidsInRemoteInOrder[i];

                bool tableExists1 = _repo1.IsLocked(tableGuidInRemote);
                bool tableExists2 = _repo2.IsLocked(tableGuidInRemote);

                if (tableExists1)
                {
                    if (tableExists2)
                    {
                        ifNewerReplaceWith(_repo1, _repo2, tableGuidInRemote);
                    }
                    else
                    {
                        replaceWith(_repo1, _repo2, tableGuidInRemote);
                    }
                }
                else
                {
                    if (tableExists2)
                    {
                        replaceWith(_repo2, _repo1, tableGuidInRemote);
                    }
                }

                // After each table the caller may cancel, which throws ReportException and skips
                // the remaining tables.
                if (progressUpdate_IsCancelled.Invoke(calculatePercentageProgress(i + 1)))
                {
                    throw new ReportException(StringTable.GetString(31271));
                }
            }

            // Sent again even after the last table reported 100, and also when there are no
            // tables; its cancel flag is ignored.
            progressUpdate_IsCancelled.Invoke(100);
            return Progress;
        }

        protected override DateTime ReadTimestamp(ISyncSession repo, Guid tableGuidActual)
        {
            using (TextReader textReader = repo.OpenLockedReader(tableGuidActual))
            {
                return ViewDateReader.ReadDate(textReader, FormLayoutWriter.RootElement, FormLayoutWriter.LastSavedAttribute);
            }
        }

        protected override TextReader OpenReader(ISyncSession repo, Guid tableGuidActual)
        {
            return repo.OpenLockedReader(tableGuidActual);
        }

        protected override TextWriter OpenWriter(ISyncSession repo, Guid tableGuidInRemote)
        {
            return repo.OpenLockedWriter(tableGuidInRemote);
        }

        /// <summary>
        /// Ensures that that the result is between 0 and 100.
        /// </summary>
        private int calculatePercentageProgress(int count)
        {
            if (_tableGuidsInRemoteInOrder.Count == 0) return 100;
            return (count * 100 / _tableGuidsInRemoteInOrder.Count);
        }

    }

}
