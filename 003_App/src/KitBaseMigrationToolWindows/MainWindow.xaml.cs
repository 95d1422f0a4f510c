/*
 * Main window that collects a source file path, a destination folder and a database name, previews
 * the resulting paths, and launches the migration. Each text change recomputes the preview through
 * a throwaway KitImporter, whose ConnectionName and ConnectionDescription fill the labels. The
 * import button opens MigrationProgressForm modally; only on a true dialog result does it start a
 * console program with the created database file path and then close itself. Every handler catches
 * exceptions and routes them to ErrorReporter, so failures appear as message boxes instead of
 * ending the process. The help window is kept in a field and is reused or recreated as needed.
 */
using App.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using ActivityLog = Support.LogWriter;
using UserException = Support.ReportDisabledException;

namespace KitBaseMigrationToolWindows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Kept so that repeated Help clicks bring back the same window instead of opening more; it
        /// stays null until the first click.
        /// </summary>
        HelpForm _HelpForm = null;
        public MainWindow()
        {
            InitializeComponent();

            // An entry assembly located in a folder path containing the project name gets a suffix
            // added to the window title.
            if (System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).Contains("KitBaseMigrationToolWindows"))
            {
                this.Title = this.Title + " -Development source code Version";
            }
            if (AppStarter.IsDevelopmentMode == false)
            {
                lblDevelopmentMessage.Visibility = Visibility.Collapsed;
            }
            txtSourcePath.Text = KitImporter.DefaultSourcePath;
            txtName.Text = "NewKitBaseTest";
            txtLocationOfDatabaseFolder.Text = KitImporter.DefaultFolderLocation;
        }

        private void cmdSelectOldDatabasePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                // Set filter for file extension and default file extension
                dlg.Title = "Locate file to convert";
                dlg.InitialDirectory = KitImporter.DefaultInitialDirectory;
                // OpenFileDialog expects the filter as "description|pattern", so the two parts are
                // joined with a bar.
                dlg.Filter = KitImporter.FileFilterDescription + "|" + KitImporter.FileFilterPattern;

                // Display OpenFileDialog by calling ShowDialog method
                bool? result = dlg.ShowDialog(this);

                // Get the selected file name and display in a TextBox
                if (result == true)
                {
                    txtSourcePath.Text = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }
        private void cmdopenFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A missing folder is raised as a UserException so that ErrorReporter shows it as
                // a warning rather than as an unexpected error.
                if (Directory.Exists(txtLocationOfDatabaseFolder.Text) == true)
                {
                    System.Diagnostics.Process.Start("explorer", txtLocationOfDatabaseFolder.Text);
                }
                else
                {
                    throw new UserException("Folder does not exist, so cannot be opened: " + txtLocationOfDatabaseFolder.Text);
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }

        }

        private void cmdBrowseForDestinationFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowserDialog.Description = "Destination path";
                    // The browser opens at whatever folder the text box currently holds.
                    folderBrowserDialog.SelectedPath = txtLocationOfDatabaseFolder.Text;
                    if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        txtLocationOfDatabaseFolder.Text = folderBrowserDialog.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.CalculateDatabaseFolderNames();
        }
        private void txtLocationOfDatabaseFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.CalculateDatabaseFolderNames();
        }

        /// <summary>
        /// Builds a KitImporter only to read its derived names. Any exception its constructor
        /// throws is shown in a message box, once for each text change that triggers it.
        /// </summary>
        private void CalculateDatabaseFolderNames()
        {
            try
            {
                KitImporter dl = new KitImporter(txtSourcePath.Text, txtLocationOfDatabaseFolder.Text, txtName.Text);
                lblDatabaseFolderFullPath.Text = dl.ConnectionName;
                lblDatabaseFileFullPath.Text = dl.ConnectionDescription;
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }

        private void cmdOpenLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the current log file in Notepad; a failure to start Notepad is reported
                // like any other error.
                System.Diagnostics.Process.Start("notepad", ActivityLog.Current.LogFilePath);
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }

        private void cmdImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MigrationProgressForm message = new MigrationProgressForm(txtSourcePath.Text, txtLocationOfDatabaseFolder.Text, txtName.Text);
                message.Owner = this;
                // ShowDialog blocks until the progress form closes and returns true only when that
                // form set DialogResult after a successful import.
                bool? result = message.ShowDialog();
                if (result == true)
                {
                    DirectoryInfo myAssemblyFolder = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

                    // The console program is looked for next to this executable first.
                    string startProgram = myAssemblyFolder.FullName + "/KitBaseConsoleForGrid.exe";
                    if (File.Exists(startProgram) == false)
                    {
                        // During development program runs out of debug folder
                        startProgram = myAssemblyFolder.Parent.Parent.Parent.FullName + @"/KitBaseConsoleForGrid/bin/" + myAssemblyFolder.Name + "/KitBaseConsoleForGrid.exe";
                    }

                    // Outside development mode the flag is empty, which leaves a trailing space in
                    // the argument string.
                    string developmentMode = "";
                    if (AppStarter.IsDevelopmentMode == true) { developmentMode = "-isDev"; }

                    try
                    {
                        // The path is quoted so that spaces keep it one argument; the arguments
                        // are "open", the database file path and the optional -isDev.
                        System.Diagnostics.Process.Start(startProgram, "open \"" + message.DestinationDatabaseFileFullPath + "\" " + developmentMode);
                    }
                    catch (Exception ex)
                    {
                        // Wraps a launch failure so the outer catch reports it as unexpected, with
                        // the program path in the message. Close is skipped, so this window stays
                        // open.
                        throw new ApplicationException("Failed to launch our real product, which is " + startProgram, ex);
                    }
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }

        private void cmdHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_HelpForm == null)
                {
                    _HelpForm = new HelpForm();
                    _HelpForm.Owner = this;
                }
                // A WPF Window cannot be shown again after Close, so Show throws
                // InvalidOperationException here once the user has closed the help window.
                try
                {
                    _HelpForm.Show();
                }
                catch (InvalidOperationException)
                {
                    // _HelpForm must have been Closed, so create a new form.
                    _HelpForm = new HelpForm();
                    _HelpForm.Owner = this;
                    _HelpForm.Show();
                }
                // Show does not restore a minimized window, so its state is reset to Normal to
                // make it visible.
                if (_HelpForm.WindowState == WindowState.Minimized)
                {
                    _HelpForm.WindowState = WindowState.Normal;
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.Instance.ReportError(ex);
            }
        }
    }
}
