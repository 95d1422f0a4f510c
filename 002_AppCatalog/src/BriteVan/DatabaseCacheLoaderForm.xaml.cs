using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;

using App.Catalog;
using Support;

 
namespace BriteVan {
    /// <summary>
    /// The database cache loader form.
    /// </summary>
    public partial class DatabaseCacheLoaderForm : Window {
        /// <summary>
        /// Activated fires each time the window regains focus, so this flag keeps the loader from
        /// starting more than once.
        /// </summary>
        private bool mIsWindowRendered;
        private string mDatabaseFullFilename;
        private string mDatabaseFilename;
        private DatabaseCache mDatabaseCache;
        private BackgroundWorker mBackgroundWorker;

        /// <summary>
        /// Null until a load finishes with a DatabaseCache; stays null after a cancel or a failure.
        /// </summary>
        public DatabaseCache LoadedDatabaseCache {
            get { return mDatabaseCache; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseCacheLoaderForm"/> class.
        /// </summary>
        /// <param name="databaseFullFilename">Name of the database full filename.</param>
        public DatabaseCacheLoaderForm(string databaseFullFilename) {
            this.InitializeComponent();
            
            mDatabaseFullFilename = databaseFullFilename;
            mDatabaseFilename = Path.GetFileNameWithoutExtension( mDatabaseFullFilename );

            this.txtTitle.Text = "Attempting to load kitBase 2 database file '" +
                mDatabaseFilename + "'...";
        }

        /// <summary>
        /// Window rendered event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Window_Activated( object sender, EventArgs e ) {
            try {
                // ensure we do this only once
                if ( mIsWindowRendered ) return;
                mIsWindowRendered = true;

                mBackgroundWorker = new BackgroundWorker();
                mBackgroundWorker.WorkerSupportsCancellation = true;
                mBackgroundWorker.WorkerReportsProgress = true;

                mBackgroundWorker.DoWork += mBackgroundWorker_DoWork;
                mBackgroundWorker.ProgressChanged += mBackgroundWorker_ProgressChanged;
                mBackgroundWorker.RunWorkerCompleted += mBackgroundWorker_RunWorkerCompleted;

                mBackgroundWorker.RunWorkerAsync();
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }

        /// <summary>
        /// Handles the DoWork event of the backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        void mBackgroundWorker_DoWork( object sender, DoWorkEventArgs e ) {
            // Exceptions are caught and handed over as the result, because reading e.Result in
            // RunWorkerCompleted would rethrow if DoWork itself had thrown.
            try {
                e.Result = new DatabaseCache( mDatabaseFullFilename, DatabaseLoaderProgress_IsCancelled );
            }
            catch ( Exception X ) {
                e.Result = X;
            }
        }

        /// <summary>
        /// Reports the loader progress and tells whether loading was cancelled.
        /// </summary>
        /// <param name="percentProgress">The percent progress.</param>
        /// <returns></returns>
        public bool DatabaseLoaderProgress_IsCancelled( int percentProgress ) {
            // Runs on the worker thread when the loader calls back. A true return tells the loader
            // to stop, which happens only after Cancel was clicked.
            this.mBackgroundWorker.ReportProgress( percentProgress );
             
            if ( percentProgress == 100 ) {
                System.Threading.Thread.Sleep( 50 );
            }

            return this.mBackgroundWorker.CancellationPending;
        }

        /// <summary>
        /// Handles the ProgressChanged event of the backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        void mBackgroundWorker_ProgressChanged( object sender, ProgressChangedEventArgs e ) {
            // Runs on the UI thread; the bar's range is 0 to 100, matching percentProgress.
            this.progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        void mBackgroundWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e ) {
            // Setting DialogResult closes the dialog and makes ShowDialog return true; it throws
            // unless the form was shown with ShowDialog. When the result is neither type, only
            // Close runs and DialogResult stays unset.
            if ( e.Result is DatabaseCache ) {
                mDatabaseCache = (DatabaseCache)e.Result;
                DialogResult = true;
            }
            if ( e.Result is Exception ) {
                ExceptionHandler( (Exception)e.Result );
            }
            Close();
        }
        
        /// <summary>
        /// Reports the exception unless it needs no report.
        /// </summary>
        /// <param name="X">The X.</param>
        private void ExceptionHandler( Exception X ) {
            // A ReportException is dropped silently here, unlike in ErrorHandler.HandleException, which
            // shows it.
            if ( X is ReportException ) return;

            ErrorHandler.Instance.HandleException( X );
        }

        /// <summary>
        /// Handles the Closing event of the ImportDataForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void ImportDataForm_Closing( object sender, CancelEventArgs e ) {
            // this may occur if user closes form before our thread has a chance to finish.
            if ( mBackgroundWorker == null ) return;

            // Closing is refused while the worker runs. RunWorkerCompleted calls Close again once
            // the loader has stopped, and that close goes through.
            if ( mBackgroundWorker.IsBusy ) {
                e.Cancel = true;
                return;
            }

            // Disposed only on a close that is allowed, after the worker has finished.
            mBackgroundWorker.Dispose();
        }

        /// <summary>
        /// Handles the Click event of the CmdCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CmdCancel_Click( object sender, RoutedEventArgs e ) {
            try {
                // Cancellation is cooperative. It takes effect the next time the loader calls
                // DatabaseLoaderProgress_IsCancelled, and the Close below is refused until then.
                if (mBackgroundWorker != null) mBackgroundWorker.CancelAsync();
                this.Close();
            } catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }
    }
}
