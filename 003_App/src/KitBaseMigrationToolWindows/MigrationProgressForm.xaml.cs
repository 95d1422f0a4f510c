/*
 * Modal dialog that runs the import on a BackgroundWorker and shows overall and per-step progress.
 * The worker starts on the first activation, and the importer's callback posts progress and
 * reports pending cancellation back to the importer. The work result is either the destination
 * file path as a string or the caught exception. On completion the form either sets DialogResult
 * to true and exposes the path through DestinationDatabaseFileFullPath, or reports the error, and
 * then closes. Closing is refused while the worker is busy, so Cancel only requests cancellation
 * and the form closes once the import stops.
 */
using App.Contracts;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace KitBaseMigrationToolWindows
{
    /// <summary>
    /// Interaction logic for MigrationProgressForm.xaml
    /// </summary>
    public partial class MigrationProgressForm : Window
    {
        /// <summary>
        /// Activated fires every time the window regains focus, so this flag makes the worker start
        /// only once.
        /// </summary>
        bool _LoadedFlag = false;
        private string _SourceDatabaseFileFullPath;
        private string _DestinationDatabaseFolderParent;
        private string _DestinationDatabaseFolderName;
        BackgroundWorker bw = null;
        /// <summary>
        /// Null until an import succeeds; the owner reads it after ShowDialog returns true.
        /// </summary>
        private string _DestinationDatabaseFileFullPath = null;

        public MigrationProgressForm(string sourceDatabaseFullFilename, string databaseFolderParent, string databaseName)
        {
            InitializeComponent();

            _SourceDatabaseFileFullPath = sourceDatabaseFullFilename;
            _DestinationDatabaseFolderParent = databaseFolderParent;
            _DestinationDatabaseFolderName = databaseName;
        }

        public string DestinationDatabaseFileFullPath
        {
            get
            {
                return _DestinationDatabaseFileFullPath;
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (_LoadedFlag == true) { return; }
                _LoadedFlag = true;

                bw = new BackgroundWorker();
                bw.WorkerSupportsCancellation = true;
                bw.WorkerReportsProgress = true;
                bw.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                bw.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);

                bw.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }
        /// <summary>
        /// Runs on a worker thread. Exceptions are caught and stored as the Result rather than
        /// rethrown, so RunWorkerCompleted tells success from failure by the Result's type.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                KitImporter dl = new KitImporter(_SourceDatabaseFileFullPath, _DestinationDatabaseFolderParent, _DestinationDatabaseFolderName);
                dl.Import(new KitImporter.ProgressCallback(DatabaseLoaderProgress_IsCancelled));

                e.Result = dl.ConnectionDescription;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }
        /// <summary>
        /// Called by the importer on the worker thread. ReportProgress passes the values to
        /// ProgressChanged on the UI thread, which updates the bars. Returns true once CancelAsync
        /// has been called.
        /// </summary>
        public bool DatabaseLoaderProgress_IsCancelled(int overallPercentProgress, string stepName, int stepPercentProgress)
        {
            bw.ReportProgress(overallPercentProgress, new ProgressState(stepName, stepPercentProgress));

            if (bw.CancellationPending == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Carries the step name and step percentage as the UserState of a progress report; its
        /// values are set only in the constructor.
        /// </summary>
        private class ProgressState
        {
            private string _StepName;
            private int _StepPercentPrograss;
            public ProgressState(string stepName, int stepPercentProgress)
            {
                StepName = stepName;
                StepPercent = stepPercentProgress;
            }
            public string StepName
            {
                get
                {
                    return _StepName;
                }
                private set
                {
                    _StepName = value;
                }
            }
            public int StepPercent
            {
                get
                {
                    return _StepPercentPrograss;
                }
                private set
                {
                    _StepPercentPrograss = value;
                }
            }
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressState progressInfo = (ProgressState)e.UserState;

            // Each control is assigned only when its value has changed.
            if (this.progressOverall.Value != e.ProgressPercentage)
            {
                this.progressOverall.Value = e.ProgressPercentage;
            }
            // This compares references, so a new string with the same text still counts as
            // different and is reassigned.
            if (lblStepProgress.Content != (object)progressInfo.StepName)
            {
                lblStepProgress.Content = progressInfo.StepName;
            }
            if (progressStep.Value != progressInfo.StepPercent)
            {
                progressStep.Value = progressInfo.StepPercent;
            }
        }
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On the exception path DialogResult stays unset, so ShowDialog returns false and
            // MainWindow does not launch the console program.
            if (e.Result is Exception)
            {
                ErrorReporter.Instance.ReportError((Exception)e.Result);
            }
            if (e.Result is string)
            {
                _DestinationDatabaseFileFullPath = (string)e.Result;
                // Setting DialogResult to true is what makes ShowDialog return true to MainWindow.
                DialogResult = true;
            }
            this.Close();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Before Activated has run there is no worker, so the window closes normally.
            if (bw == null) { return; }
            if (bw.IsBusy == true)
            {
                // Blocks closing while work runs. RunWorkerCompleted calls Close again after
                // IsBusy has become false, and that call succeeds.
                e.Cancel = true;
            }
            else
            {
                bw.Dispose();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (bw != null)
                {
                    // Only sets CancellationPending; the importer sees it at its next progress
                    // callback.
                    bw.CancelAsync();
                }
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }
    }
}
