/*
 * Runs the command text stored with a database in a modal window and streams progress lines into a
 * text box. The window closes itself when the commands finish. ShowIfCommandsPresent opens the
 * dialog only when that text is non-empty. The first Activated event starts a BackgroundWorker
 * whose DoWork calls ExportRunner.Export. Each progress line goes through
 * CommandRunnerProgress_IsCancelled to the UI thread, and the cancellation flag comes back to
 * Export. When the run ends, any failure other than a ReportException is reported and the window
 * closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using CymeNex.DatabasePersistence;
using Support;

namespace IxbeFen
{
    public partial class CommandRunnerForm : Window
    {
        private DatabaseContext mDatabase = null;
        private string mCommands = null;
        private bool mFormLoaded = false;
        private BackgroundWorker mBackgroundWorker;

        //------ Constructor -----------------------------------------
        public CommandRunnerForm(Window owner, DatabaseContext database)
        {
            InitializeComponent();
            this.Owner = owner;
            mDatabase = database;
        }

        public void ShowIfCommandsPresent()
        {
            if (mDatabase == null)
            {
                return;
            }

            // The command text is taken from the database's StoragePath and kept for the worker
            // thread. Null or empty text means nothing runs and no window appears.
            mCommands = mDatabase.StoragePath;
            if (string.IsNullOrEmpty(mCommands))
            {
                return;
            }

            txtCommandOutput.Text = "Running configured commands\n";
            ShowDialog();
        }

        //------- Event Handlers ---------------------------------------------

        private void FormCommandRunner_Activated(object sender, EventArgs e)
        {
            try
            {
                // Activated fires again whenever the window regains focus, so this flag makes sure
                // the worker is started only once.
                if (mFormLoaded)
                {
                    return;
                }
                mFormLoaded = true;

                // Run the commands in the background
                mBackgroundWorker = new BackgroundWorker();
                mBackgroundWorker.WorkerSupportsCancellation = true;
                mBackgroundWorker.WorkerReportsProgress = true;
                mBackgroundWorker.DoWork += backgroundWorker_DoWork;
                mBackgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
                mBackgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
                mBackgroundWorker.RunWorkerAsync();

            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ExportRunner commandsRunner = new ExportRunner();
                // The lambda runs on the worker thread each time Export reports a line. Returning
                // true tells Export that a close was requested.
                commandsRunner.Export(mDatabase, mCommands, (progress) => CommandRunnerProgress_IsCancelled(progress));
                // Keeps the last output on screen for a second before RunWorkerCompleted closes
                // the window.
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // The exception is handed back as Result rather than rethrown, so
                // RunWorkerCompleted can decide whether to report it.
                e.Result = ex;
            }
        }

        public bool CommandRunnerProgress_IsCancelled(string progressText)
        {
            mBackgroundWorker.ReportProgress(0, progressText);
            return mBackgroundWorker.CancellationPending;
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread because BackgroundWorker raises ProgressChanged there, so the
            // text box can be updated directly.
            txtCommandOutput.Text += (string)e.UserState + "\n";
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ReportException failures are not shown; in that case the window simply closes.
            if (e.Result is System.Exception && !(e.Result is ReportException))
            {
                // A serious error is to be reported.
                ErrorHandler.Instance.HandleException((System.Exception)e.Result);
            }

            // Try to close
            Close();
        }


        private void FormCommandRunner_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mBackgroundWorker == null)
            {
                return;
            }
            mBackgroundWorker.CancelAsync();

            // A close during a run is refused. CancelAsync makes the next progress callback return
            // true. When the worker ends, RunWorkerCompleted calls Close again, IsBusy is then
            // false, and the worker is disposed.
            if (mBackgroundWorker.IsBusy)
            {
                e.Cancel = true;
            }
            else
            {
                mBackgroundWorker.Dispose();
            }
        }
    }
}
