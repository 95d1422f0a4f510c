/*
 * Runs one database synchronisation on a BackgroundWorker and shows a progress panel for each
 * synchronisation step. The constructor builds a synchroniser only to list its steps and creates
 * one panel per SyncStep; the first Activated event starts the worker, whose DoWork builds a
 * second synchroniser with the same arguments and runs it. Progress and cancellation travel
 * through DatabaseLoaderProgress_IsCancelled, and RunWorkerCompleted either reports an exception
 * or stores the synchronised database, sets DialogResult and closes. Closing is refused while the
 * worker is busy, so a cancel takes effect only once the worker finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using Support;

namespace IxbeFen
{
    public partial class SyncForm : Window
    {
        #region "Declarations"

        /// <summary>
        /// Activated fires every time the window gains focus; this flag lets only the first one
        /// start the worker.
        /// </summary>
        private bool _initialisedForm;
        private DatabaseContext _localDatabase;
        private IExportSource _databaseSynchroniserRemote;
        private ISynchroniseSettings _syncOptions;
        /// <summary>
        /// Keyed by the SyncStep values listed in the constructor; progress reported for any other
        /// step would throw KeyNotFoundException in ProgressChanged.
        /// </summary>
        private Dictionary<CymeNex.Sync.DatabaseSynchroniser.SyncStep, IxbeFen.UserControls.SyncTaskProgressPanel> _taskPanels;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Null until a synchronisation succeeds; the caller reads it through
        /// SynchronisedLocalDatabase.
        /// </summary>
        private DatabaseContext _synchronisedLocalDatabase;

        #endregion

        #region "Constructors"

        public SyncForm(DatabaseContext localDatabase, IExportSource databaseSynchroniserRemote, ISynchroniseSettings syncOptions)
        {
            InitializeComponent();
            _localDatabase = localDatabase;
            _databaseSynchroniserRemote = databaseSynchroniserRemote;
            _syncOptions = syncOptions;

            txtTitle.Text = StringTable.GetString(12700) + databaseSynchroniserRemote.ExportName + StringTable.GetString(12734);

            _taskPanels = new Dictionary<CymeNex.Sync.DatabaseSynchroniser.SyncStep, IxbeFen.UserControls.SyncTaskProgressPanel>();
            // Panels are added in the order the synchroniser lists its steps.
            foreach (CymeNex.Sync.DatabaseSynchroniser.Step step in new CymeNex.Sync.DatabaseSynchroniser(_localDatabase, _databaseSynchroniserRemote, _syncOptions).Steps)
            {
                IxbeFen.UserControls.SyncTaskProgressPanel ctrl = new IxbeFen.UserControls.SyncTaskProgressPanel(step.Name);
                panelSyncTasks.Children.Add(ctrl);
                _taskPanels.Add(step.SyncStep, ctrl);
            }
        }

        #endregion

        #region "Event Handlers"

        private void SyncForm_Activated(object sender, EventArgs e)
        {
            try
            {
                if (_initialisedForm)
                    return;
                _initialisedForm = true;

                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.WorkerReportsProgress = true;
                _backgroundWorker.DoWork += _backgroundWorker_DoWork;
                _backgroundWorker.ProgressChanged += _backgroundWorker_ProgressChanged;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
                _backgroundWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                CymeNex.Sync.DatabaseSynchroniser databaseSynchronisationSetupForLocalDatabase = new CymeNex.Sync.DatabaseSynchroniser(_localDatabase, _databaseSynchroniserRemote, _syncOptions);
                // Runs on the worker thread; the synchroniser calls the callback with the current
                // step and percentage.
                e.Result = databaseSynchronisationSetupForLocalDatabase.Synchronise(Support.LicenseManager.Instance, DatabaseLoaderProgress_IsCancelled);
            }
            catch (Exception ex)
            {
                // Exceptions are returned as the result rather than rethrown, and DoWork never
                // sets e.Cancel, so RunWorkerCompleted can read e.Result without it throwing.
                e.Result = ex;
            }
        }


        public bool DatabaseLoaderProgress_IsCancelled(CymeNex.Sync.DatabaseSynchroniser.SyncStep step, int percentProgress)
        {
            // ReportProgress raises ProgressChanged on the UI thread, where the step's panel is
            // updated; the returned CancellationPending is how a cancel request reaches the
            // synchroniser.
            _backgroundWorker.ReportProgress(percentProgress, step);
            return _backgroundWorker.CancellationPending;
        }

        private void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CymeNex.Sync.DatabaseSynchroniser.SyncStep syncStep = (CymeNex.Sync.DatabaseSynchroniser.SyncStep)e.UserState;
            _taskPanels[syncStep].ProgressPercentage = e.ProgressPercentage;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A result that is neither an exception nor a DatabaseContext, such as null, leaves
            // DialogResult unset and the window simply closes.
            if (e.Result is Exception)
                ErrorHandler.Instance.HandleException((Exception)e.Result);
            if (e.Result is DatabaseContext)
            {
                _synchronisedLocalDatabase = (DatabaseContext)e.Result;
                MessageBox.Show(this, StringTable.GetString(11859), StringTable.GetString(11899), MessageBoxButton.OK, MessageBoxImage.Information);
                DialogResult = true;
            }
            // IsBusy is already false when RunWorkerCompleted runs, so SyncForm_Closing lets this
            // close go through.
            this.Close();
        }

        /// <summary>
        /// Before the worker exists closing is allowed; while it runs closing is cancelled; once it
        /// has finished the worker is disposed as the window closes.
        /// </summary>
        private void SyncForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_backgroundWorker == null)
                return;
            else if (_backgroundWorker.IsBusy)
                e.Cancel = true;
            else
                _backgroundWorker.Dispose();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CancelAsync only sets CancellationPending; the Close that follows is refused
                // while the worker is busy, so the window closes from RunWorkerCompleted once the
                // synchroniser returns.
                if (_backgroundWorker != null)
                    _backgroundWorker.CancelAsync();
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        #endregion

        #region "Other"
        #endregion

        #region "Properties"

        public DatabaseContext SynchronisedLocalDatabase
        {
            get { return _synchronisedLocalDatabase; }
        }

        #endregion

    }
}
