/*
 * Opens a database file on a BackgroundWorker while the window shows progress, and returns the
 * opened DatabaseContext through LoadedDatabase with a DialogResult of true. The worker starts on
 * first activation. DoWork passes DatabaseLoaderProgress_IsCancelled to the loader as its progress
 * callback, which forwards percentages to the progress bar and reports whether Cancel was pressed.
 * Failures are caught on the worker and returned as the result, so the completion handler either
 * stores the database or reports the error, then closes. Closing is refused while the worker is
 * busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CymeNex;
using CymeNex.Database;
using Support;
using MessageBox = System.Windows.MessageBox;

namespace IxbeFen
{
  public partial class DatabaseLoaderForm
  {
    #region Fields

    /// <summary>
    /// Stops a second worker from starting, since Activated is raised each time the window regains
    /// focus.
    /// </summary>
    private bool _initialised;
    private readonly string _databaseFullFilename;
    private readonly string _databaseDisplayName;
    /// <summary>
    /// Chooses between the plain error path and the recent-list prompts in ShowException.
    /// </summary>
    private readonly bool _loadedFromRecentList;
    private DatabaseContext _loadedDatabase;
    private BackgroundWorker _backgroundWorker;

    #endregion

    #region Constructors

    public DatabaseLoaderForm(string databaseFullFilename, bool loadedFromRecentList)
    {
      this.InitializeComponent();

      _databaseFullFilename = databaseFullFilename;
      _databaseDisplayName = Path.GetFileNameWithoutExtension(_databaseFullFilename);
      _loadedFromRecentList = loadedFromRecentList;

      this.txtTitle.Text = @"Opening """ + _databaseDisplayName + @"""...";
    }
    #endregion

    #region Properties

    /// <summary>
    /// Only has meaningful content if the dialog was closed naturally with a return value of true.
    /// </summary>
    public DatabaseContext LoadedDatabase
    {
      get { return _loadedDatabase; }
    }
    #endregion

    #region Private events

    private void Window_Activated(object sender, EventArgs e)
    {
      try
      {
        if (_initialised) return;
        _initialised = true;

        // Created here rather than in the constructor, which is why the Closing and Cancel
        // handlers check it for null.
        _backgroundWorker = new BackgroundWorker();
        _backgroundWorker.WorkerSupportsCancellation = true;
        _backgroundWorker.WorkerReportsProgress = true;
        _backgroundWorker.DoWork += BackgroundWorker_DoWork;
        _backgroundWorker.ProgressChanged += OnBackgroundWorkerProgressChanged;
        _backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;
        _backgroundWorker.RunWorkerAsync();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    /// <summary>
    /// Open the database off the main UI thread.
    /// </summary>
    private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        CommandFileReader newInstance = new CommandFileReader();

        e.Result = newInstance.OpenForAppend(_databaseFullFilename, Support.LicenseManager.Instance, DatabaseLoaderProgress_IsCancelled);
      }
      catch (Exception ex)
      {
        // Returning the exception as the result lets the completion handler deal with it, so
        // nothing escapes DoWork.
        e.Result = ex;
      }

    }

    /// <summary>
    /// Progress callback while the database is being loaded.
    /// </summary>
    public bool DatabaseLoaderProgress_IsCancelled(int percentProgress)
    {
      _backgroundWorker.ReportProgress(percentProgress);

      if (percentProgress == 100)
      {
        //NOTE show 100% for a split second so the user sees the progress change.
        Thread.Sleep(50);
      }

      // True once Cancel has called CancelAsync; stopping is left to the loader that receives this
      // answer.
      return _backgroundWorker.CancellationPending;
    }

    private void OnBackgroundWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      this.progressBar.Value = e.ProgressPercentage;
    }

    private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // A result that is neither a DatabaseContext nor an Exception, such as null, closes the
      // window with no DialogResult and LoadedDatabase left null.
      if (e.Result is DatabaseContext)
      {
        _loadedDatabase = (DatabaseContext)e.Result;

        this.DialogResult = true;
      }

      if (e.Result is Exception)
      {
        ShowException((Exception)e.Result);
      }

      // By now the worker is no longer busy, so the Closing handler lets this close through and
      // disposes the worker.
      this.Close();
    }

    private void ShowException(Exception ex)
    {
      // A ReportException gets no message and no log here.
      if (ex is ReportException)
      {
        return;
      }

      if (_loadedFromRecentList == false)
      {
        ErrorHandler.Instance.HandleException(ex);
        return;
      }
      // For a database opened from the recent list, the error is only logged, and the user sees
      // one of the two messages below instead of the general handler.
      ErrorHandler.Instance.LogException(ex);

      if (ex.HResult == -2147024864)
      {
        //file already opened elsewhere
        MessageBox.Show(this,
                        @"""" + _databaseDisplayName + @""" is already opened.\n\n" + ex.Message,
                        @"File Access Error",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
        return;
      }
      string message = @"""" + _databaseDisplayName + @""" needs to be removed from the list of recent databases, because it cannot be loaded.\n\nThe error is:\n" + ex.Message + @"\n\nDo you wish to do this?";
      if (MessageBox.Show(this, message, @"Database Loader", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
        == System.Windows.MessageBoxResult.Yes)
      {
        // The file is removed from the recent list only when the user answers Yes.
        new JumpListHost().Remove(_databaseFullFilename);
      }
    }

    /// <summary>
    /// If called while the background thread is still running, then cancel window closing
    /// and dispose of window when complete.
    /// </summary>
    private void DatabaseLoaderForm_Closing(object sender, CancelEventArgs e)
    {
      if (_backgroundWorker == null)
      {
        return;
      }

      if (_backgroundWorker.IsBusy)
      {
        // Refusing the close keeps the window open until the completion handler closes it again.
        e.Cancel = true;
      }
      else
      {
        _backgroundWorker.Dispose();
      }
    }

    private void CmdCancel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (_backgroundWorker != null)
        {
          // CancelAsync only sets the pending flag; the Close that follows is refused while the
          // worker runs.
          _backgroundWorker.CancelAsync();
        }

        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }
    #endregion


  }
}
