/*
 * Runs a two-way sync between a local database and a remote source as a fixed sequence of phases.
 * It also publishes that sequence as Steps, so a caller can list the phases before starting. The
 * constructor picks the phases from the remote's IsExportable flag and the four settings flags,
 * and Synchronise walks them in the same order, wrapping the caller's callback so each phase
 * reports its own SyncStep with a percentage. The remote is applied to the local database, the
 * local file store is applied to a freshly loaded remote database, then settings, forms and views
 * are exchanged between the local file store and the remote store, and finally the local store is
 * reopened and returned. Synchronise disposes the local database it was given, so each instance
 * supports one call.
 */
using CymeNex.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CymeNex.Sync
{
    public class DatabaseSynchroniser
    {
        /// <summary>
        /// Phases in the order Synchronise runs them; exposed only read-only through Steps.
        /// </summary>
        List<Step> _steps;
        /// <summary>
        /// Disposed and set to null partway through Synchronise, so a second call on the same
        /// instance has no usable local database.
        /// </summary>
        Support.DatabaseContext _localDatabase;
        Support.IExportSource _databaseSynchroniserRemote;
        Support.ISynchroniseSettings _syncOptions;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DatabaseSynchroniser(Support.DatabaseContext localDatabase, SyncLocation syncLocation) : this (localDatabase, syncLocation.DatabaseSynchroniserRemote, syncLocation)
        { 
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DatabaseSynchroniser(Support.DatabaseContext localDatabase, Support.IExportSource databaseSynchroniserRemote, Support.ISynchroniseSettings syncOptions)
        {
            _localDatabase = localDatabase;
            _databaseSynchroniserRemote = databaseSynchroniserRemote;
            _syncOptions = syncOptions;

            _steps = new List<Step>();
            // The download step is listed only for an exportable remote, the only case in which
            // Synchronise calls SetExportOptions. A SyncLocation remote is a FileSystemRemote,
            // whose IsExportable is false, so its list starts at the merge step.
            if (databaseSynchroniserRemote.IsExportable)
            {
                _steps.Add(new Step(SyncStep.DowloadRemoteIntoTemp, Support.StringTable.GetString(32227)));
            }

            // The two merges, the remote load and the final reload always run, so they are always
            // listed. The four settings phases appear only when their flag is set, in the same
            // order as the if blocks in Synchronise.
            _steps.Add(new Step(SyncStep.MergeRemoteIntoLocal, Support.StringTable.GetString(32155)));
            _steps.Add(new Step(SyncStep.LoadRemote, Support.StringTable.GetString(32138)));
            _steps.Add(new Step(SyncStep.MergeLocalIntoRemote, Support.StringTable.GetString(32166)));
            if (syncOptions.SynchroniseDatabaseSettings) _steps.Add(new Step(SyncStep.SynchroniseDatabaseSettings, Support.StringTable.GetString(31316)));
            if (syncOptions.SynchroniseTableSettings) _steps.Add(new Step(SyncStep.SynchroniseTableSettings, Support.StringTable.GetString(31350)));
            if (syncOptions.SynchroniseForms) _steps.Add(new Step(SyncStep.SynchroniseForms, Support.StringTable.GetString(31339)));
            if (syncOptions.SynchroniseViews) _steps.Add(new Step(SyncStep.SynchroniseViews, Support.StringTable.GetString(31257)));

            _steps.Add(new Step(SyncStep.ReloadLocal, Support.StringTable.GetString(31287)));
        }

        public class Step
        {
            public Step(SyncStep syncStep, string name)
            {
                this.SyncStep = syncStep;
                Name = name;
            }

            public SyncStep SyncStep { get; private set; }

            public string Name { get; private set; }
        }

        /// <summary>
        /// Called with the current phase and a 0 to 100 percentage. Returning true asks for
        /// cancellation, which the table settings, form and view synchronisers act on by throwing
        /// ReportException.
        /// </summary>
        public delegate bool Delegate_StepProgress_IsCancelled(SyncStep step, int percentageProgress);

        /// <summary>
        /// The explicit values follow the order in which Synchronise runs the phases.
        /// </summary>
        public enum SyncStep : UInt32
        {
            DowloadRemoteIntoTemp = 0,
            MergeRemoteIntoLocal = 1,
            LoadRemote = 2,
            MergeLocalIntoRemote = 3,
            SynchroniseDatabaseSettings = 4,
            SynchroniseTableSettings = 5,
            SynchroniseForms = 6,
            SynchroniseViews = 7,
            ReloadLocal = 8,
        }

        /// <summary>
        /// Getter.
        /// </summary>
        public IReadOnlyList<Step> Steps { get { return _steps; } }

        /// <summary>
        /// Each phase gets its own small lambda that fixes the SyncStep, so the synchronisers only
        /// pass a percentage. licenseChecker is passed to both database loads. The returned context
        /// is disposable and is not kept by this instance.
        /// </summary>
        public Support.DatabaseContext Synchronise(Support.IEditPermission licenseChecker, Delegate_StepProgress_IsCancelled progressUpdate)
        {
            Support.DelegateHolder.IntMatcher progressUpdateMerge1Remote = (int a) => progressUpdate(SyncStep.DowloadRemoteIntoTemp, a);
            // Read before the local database is disposed below, because the same path is opened
            // twice later: read-only for the local-to-remote merge, and in Append mode for the
            // settings exchange and the final reload.
            string pathToTempRemoteFilestore = _localDatabase.Store.Description;
            if (_databaseSynchroniserRemote.IsExportable)
            {
                _databaseSynchroniserRemote.SetExportOptions(progressUpdateMerge1Remote);
            }

            Support.DelegateHolder.IntMatcher progressUpdateMergeRemote = (int a) => progressUpdate(SyncStep.MergeRemoteIntoLocal, a);
            Support.CommandFileReader synchroniser1 = new Support.CommandFileReader();
            // The local database is the target here and the remote is the source; progress is
            // reported as MergeRemoteIntoLocal.
            synchroniser1.ApplyCommandFile(_localDatabase, _databaseSynchroniserRemote, progressUpdateMergeRemote);

            // Released once the first merge is done, so the later steps can open the same file
            // store path themselves.
            _localDatabase.Dispose();
            _localDatabase = null;

            Support.DelegateHolder.IntMatcher progressUpdateLoadRemote = (int a) => progressUpdate(SyncStep.LoadRemote, a);

            IReadOnlyList<Guid> tableGuidsInRemoteInOrderInOrder;
            using (Support.DatabaseContext remoteDatabaseLoadedFrom = _databaseSynchroniserRemote.CreateExport(licenseChecker, progressUpdateLoadRemote))
            {
                Support.DelegateHolder.IntMatcher progressUpdateLocal = (int a) => progressUpdate(SyncStep.MergeLocalIntoRemote, a);
                Support.CommandFileReader synchroniserForLocalWorking = new Support.CommandFileReader();
                // Here the roles swap: the freshly loaded remote database is the target and the
                // local path, opened read-only, is the source.
                synchroniserForLocalWorking.ApplyCommandFile(remoteDatabaseLoadedFrom, new Support.ReadOnlyFileStore(pathToTempRemoteFilestore), progressUpdateLocal);

                // Used as repo1 by every settings synchroniser below, with the remote database's
                // store as repo2.
                using (Support.ISyncSession repoUnconverted = new Support.FileStore(pathToTempRemoteFilestore, Support.FileStore.Mode.Append))
                {
                    //At this point the tempLocalFileStore contains all of the following things that were in either:
                    //- localfilestore
                    //- remoteFilestore.

                    tableGuidsInRemoteInOrderInOrder = remoteDatabaseLoadedFrom.TableIds;

                    if (_syncOptions.SynchroniseDatabaseSettings)
                    {
                        Support.DelegateHolder.IntMatcher progressUpdateCancelled = (int a) => progressUpdate(SyncStep.SynchroniseDatabaseSettings, a);
                        Support.DatabaseSettingsSynchroniser synchroniser = new Support.DatabaseSettingsSynchroniser(repoUnconverted, remoteDatabaseLoadedFrom.Store);
                        synchroniser.Synchronise(progressUpdateCancelled);
                    }

                    if (_syncOptions.SynchroniseTableSettings)
                    {
                        Support.DelegateHolder.IntMatcher progressUpdateCancelled = (int a) => progressUpdate(SyncStep.SynchroniseTableSettings, a);
                        Support.TableSettingsSynchroniser synchroniser = new Support.TableSettingsSynchroniser(tableGuidsInRemoteInOrderInOrder, repoUnconverted, remoteDatabaseLoadedFrom.Store);
                        synchroniser.Synchronise(progressUpdateCancelled);
                    }

                    if (_syncOptions.SynchroniseForms)
                    {
                        Support.DelegateHolder.IntMatcher progressUpdateCancelled = (int a) => progressUpdate(SyncStep.SynchroniseForms, a);
                        Support.FormSynchroniser synchroniser = new Support.FormSynchroniser(tableGuidsInRemoteInOrderInOrder, repoUnconverted, remoteDatabaseLoadedFrom.Store);
                        synchroniser.Synchronise(progressUpdateCancelled);
                    }

                    if (_syncOptions.SynchroniseViews)
                    {
                        Support.DelegateHolder.IntMatcher progressUpdateCancelled = (int a) => progressUpdate(SyncStep.SynchroniseViews, a);
                        Support.ViewSynchroniser synchroniser = new Support.ViewSynchroniser(tableGuidsInRemoteInOrderInOrder, repoUnconverted, remoteDatabaseLoadedFrom.Store);
                        synchroniser.Synchronise(progressUpdateCancelled);
                    }
                }
            }
            //Notice that at this point the repository has been closed

            //Load the repository once again
            Support.DelegateHolder.IntMatcher progressUpdateUnconvertReload = (int a) => progressUpdate(SyncStep.ReloadLocal, a);
            Support.CommandFileReader loader = new Support.CommandFileReader();
            // The returned context is built from the same path that the merges and settings
            // exchanges wrote into, and its progress is reported as ReloadLocal.
            return loader.OpenForAppend(pathToTempRemoteFilestore, licenseChecker, progressUpdateUnconvertReload);
        }

    }
}
