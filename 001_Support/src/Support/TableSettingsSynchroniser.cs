/*
 * Exchanges per-table settings documents between two sessions, one table at a time in the remote's
 * table order. Exists on each session decides which side holds a table's settings. When both sides
 * do, TwoWaySyncStep's ifNewerReplaceWith is called; when only one does, its copy goes to the
 * other. The overrides read the last-saved date from the settings root element and open item
 * readers and writers.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Support
{
    class TableSettingsSynchroniser : TwoWaySyncStep
    {
        private IReadOnlyList<Guid> _tableGuidsInRemoteInOrder;

        internal TableSettingsSynchroniser(IReadOnlyList<Guid> tableGuidsInRemoteInOrder, ISyncSession repo1, ISyncSession repo2) : base(repo1, repo2)
        {
            _tableGuidsInRemoteInOrder = tableGuidsInRemoteInOrder;
        }

        internal UInt32 Synchronise(DelegateHolder.IntMatcher progressUpdate_IsCancelled)
        {
            for (int i = 0; i < _tableGuidsInRemoteInOrder.Count; i++)
            {
                Guid tableGuidInRemote = _tableGuidsInRemoteInOrder[i];

                bool tableExists1 = _repo1.Exists(tableGuidInRemote);
                bool tableExists2 = _repo2.Exists(tableGuidInRemote);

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

                // Progress is reported after each table; a true result throws ReportException and
                // skips the remaining tables.
                if (progressUpdate_IsCancelled.Invoke(calculatePercentageProgress(i + 1)))
                {
                    throw new ReportException(StringTable.GetString(31271));
                }
            }

            // Sent again even after the last table reported 100, and also when the list is empty;
            // its cancel flag is ignored.
            progressUpdate_IsCancelled.Invoke(100);
            return Progress;
        }


        protected override DateTime ReadTimestamp(ISyncSession repo, Guid tableGuidActual)
        {
            using (TextReader textReader = repo.OpenItemReader(tableGuidActual))
            {
                return ViewDateReader.ReadDate(textReader, SyncSettingsWriter.SettingsRootElement, SyncSettingsWriter.SettingsLastSavedAttribute);
            }
        }

        protected override TextReader OpenReader(ISyncSession repo, Guid tableGuidActual)
        {
            return repo.OpenItemReader(tableGuidActual);
        }

        protected override TextWriter OpenWriter(ISyncSession repo, Guid tableGuidInRemote)
        {
            return repo.OpenItemWriter(tableGuidInRemote);
        }

        /// <summary>
        /// Ensures that that the result is between 0 and 100.
        /// </summary>
        private int calculatePercentageProgress(int count)
        {
            if (_tableGuidsInRemoteInOrder.Count == 0) return 100; //Return 100%
            return (count) * 100 / _tableGuidsInRemoteInOrder.Count;
        }

    }
}
