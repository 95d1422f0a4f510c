/*
 * Runs a multi-step export: it copies an open session into a target, reopens it as a catalog,
 * merges the original store's files back in, and returns a freshly opened session. The constructor
 * lists the steps in the same order Run executes them, so a UI can show Steps before the run
 * starts. Each step forwards its percentages through the shared StepCallback, tagged with its
 * StepKind. Run disposes and clears the session it was given, so an instance supports one run. The
 * caller owns the DataSession that Run returns.
 */
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    internal class ExportPipeline
    {
        private List<ExportPipeline.ExportStep> steps;
        private DataSession session;
        private IExportTarget target;
        private ConfigBase config;

        public ExportPipeline(DataSession session, ExportOptions options)
            : this(session, options.AsCatalogOptions, options)
        {
        }

        public ExportPipeline(DataSession session, IExportTarget target, ConfigBase config)
        {
            this.session = session;
            this.target = target;
            this.config = config;
            this.steps = new List<ExportPipeline.ExportStep>();

            // Cleanup is listed, and later run, only for read-only targets.
            if (target.IsReadOnly)
            {
                steps.Add(new ExportStep(StepKind.Cleanup, ResourceStrings.Get(37076)));
            }

            steps.Add(new ExportStep(StepKind.Transfer, ResourceStrings.Get(37100)));
            steps.Add(new ExportStep(StepKind.Verify, ResourceStrings.Get(37115)));
            steps.Add(new ExportStep(StepKind.Prepare, ResourceStrings.Get(36887)));

            // Each optional step appears only when its config flag is set, and Run checks the same
            // flags, so the list and the work stay in step.
            if (config.Synchronize)
            {
                steps.Add(new ExportStep(StepKind.Synchronize, ResourceStrings.Get(36901)));
            }

            if (config.Deduplicate)
            {
                steps.Add(new ExportStep(StepKind.Deduplicate, ResourceStrings.Get(36935)));
            }

            if (config.Archive)
            {
                steps.Add(new ExportStep(StepKind.Archive, ResourceStrings.Get(36956)));
            }

            if (config.BuildIndex)
            {
                steps.Add(new ExportStep(StepKind.BuildIndex, ResourceStrings.Get(36970)));
            }

            steps.Add(new ExportStep(StepKind.Finalize, ResourceStrings.Get(36984)));
        }

        public IReadOnlyList<ExportPipeline.ExportStep> Steps
        {
            get { return steps; }
        }

        public DataSession Run(IActivatable activatable, StepCallback callback)
        {
            // The root path must be read before the session is disposed below; every later step
            // works from it.
            string rootPath = session.Store.Owner;

            if (target.IsReadOnly)
            {
                LoadProgress.ProgressCallback cleanupProgress = percent => callback(StepKind.Cleanup, percent);
                target.Cleanup(cleanupProgress);
            }

            LoadProgress.ProgressCallback transferProgress = percent => callback(StepKind.Transfer, percent);
            DocumentLoader transferLoader = new DocumentLoader();
            // Transfer writes the whole session into the target.
            transferLoader.LoadInto(session, target, transferProgress);

            session.Dispose();
            // Clearing the field means a second Run would find no session.
            session = null;

            LoadProgress.ProgressCallback verifyProgress = percent => callback(StepKind.Verify, percent);

            // The verify progress is reported while the target opens as a catalog.
            using (DataSession catalog = target.OpenCatalog(activatable, verifyProgress))
            {
                LoadProgress.ProgressCallback prepareProgress = percent => callback(StepKind.Prepare, percent);
                DocumentLoader prepareLoader = new DocumentLoader();
                // Prepare loads the original root path's content into the newly opened catalog.
                prepareLoader.LoadInto(catalog, new StreamSource(rootPath), prepareProgress);

                using (IRepositorySession storage = new FileStorage(rootPath, FileStorage.Mode.Append))
                {
                    // The record ids are taken once and shared by the deduplicate, archive and
                    // build-index steps.
                    IReadOnlyList<Guid> recordIds = catalog.RecordIds;

                    if (config.Synchronize)
                    {
                        LoadProgress.ProgressCallback progress = percent => callback(StepKind.Synchronize, percent);
                        // In every optional step, storage, the original root opened for append, is
                        // the first session and the catalog's store is the second.
                        FileSynchronizer synchronizer = new FileSynchronizer(storage, catalog.Store);
                        synchronizer.Synchronize(progress);
                    }

                    if (config.Deduplicate)
                    {
                        LoadProgress.ProgressCallback progress = percent => callback(StepKind.Deduplicate, percent);
                        TableDeduplicator deduplicator = new TableDeduplicator(recordIds, storage, catalog.Store);
                        deduplicator.Run(progress);
                    }

                    if (config.Archive)
                    {
                        LoadProgress.ProgressCallback progress = percent => callback(StepKind.Archive, percent);
                        // The Archive step uses TableSynchronizer, which works on lock files
                        // rather than records.
                        TableSynchronizer tableSynchronizer = new TableSynchronizer(recordIds, storage, catalog.Store);
                        tableSynchronizer.Run(progress);
                    }

                    if (config.BuildIndex)
                    {
                        LoadProgress.ProgressCallback progress = percent => callback(StepKind.BuildIndex, percent);
                        DatabaseSynchronizer databaseSynchronizer = new DatabaseSynchronizer(recordIds, storage, catalog.Store);
                        databaseSynchronizer.Synchronize(progress);
                    }
                }
            }

            LoadProgress.ProgressCallback finalizeProgress = percent => callback(StepKind.Finalize, percent);
            DocumentLoader finalLoader = new DocumentLoader();
            // Finalize reopens the root path, after storage and catalog have both been disposed,
            // and returns the new session.
            return finalLoader.OpenForAppend(rootPath, activatable, finalizeProgress);
        }

        public class ExportStep
        {
            private ExportPipeline.StepKind kind;
            private string label;

            public ExportStep(ExportPipeline.StepKind kind, string label)
            {
                Kind = kind;
                Label = label;
            }

            public ExportPipeline.StepKind Kind
            {
                get { return kind; }
                private set { kind = value; }
            }

            public string Label
            {
                get { return label; }
                private set { label = value; }
            }
        }

        /// <summary>
        /// Returns bool because the synchronizers treat a true result from their progress callback
        /// as a user cancel.
        /// </summary>
        public delegate bool StepCallback(ExportPipeline.StepKind kind, int percent);

        /// <summary>
        /// The values follow the order in which Run executes the steps.
        /// </summary>
        public enum StepKind : uint
        {
            Cleanup = 0u,
            Transfer = 1u,
            Verify = 2u,
            Prepare = 3u,
            Synchronize = 4u,
            Deduplicate = 5u,
            Archive = 6u,
            BuildIndex = 7u,
            Finalize = 8u,
        }
    }
}
