/*
 * Runs the application's main window, which is created lazily as a single shared instance and
 * hosts at most one database view in databaseViewContainer. Every way of getting a database (new,
 * open, recent, template file, copy from a sync server) ends in SetCurrentDatabaseView. Before
 * another database is loaded, DisposeCheckSaveDatabase gives the current database's commands a
 * chance to run, and DisposeCurrentDatabaseView disposes the old view. UpdateButtonSettings keeps
 * the database-only menu items in step with what the container holds. One help window is reused
 * for all help requests. Startup arguments must be set before the window is first activated, and
 * every handler reports exceptions to ErrorHandler instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using CymeNex;
using CymeNex.Database;
using CymeNex.ApplicationSettings;
using CymeNex.DatabaseTemplate.File;
using IxbeFen.Properties;
using IxbeFen.UserControls;
using IxbeFen.Utility;
using Support;

namespace IxbeFen
{
    public partial class MainWindow : Window
    {
        //
        // This class is the main Kitbase2 FORM. Quite big!
        //

        static MainWindow instance;

        /// <summary>
        /// The first read creates the window and every later read returns that same object. The
        /// constructor is private, so this is the only way to get the window. Because it builds a
        /// WPF window, the first read has to happen on the UI thread.
        /// </summary>
        public static MainWindow Instance
        {
            get
            {
                if (instance == null)
                    instance = new MainWindow();
                return instance;
            }
        }

        /// <summary>
        /// Only the outside sets this, and only w1_Activated reads it, once, on the first
        /// activation. That means it has to be assigned before the window is first activated. If it
        /// is still null at that point, the result is an exception that ErrorHandler reports.
        /// </summary>
        public IReadOnlyList<string> CommandLineArguments { private get; set; }

        /// <summary>
        /// Activated fires each time the window gains focus, so this flag limits the startup
        /// argument handling to the first activation.
        /// </summary>
        private bool ___isInitialised;

        /// <summary>
        /// Holds the single help window, which is reused between requests. It is replaced once it
        /// has been closed, because a closed WPF window reports IsLoaded false and cannot be shown
        /// again.
        /// </summary>
        private HelpForm ___helpForm;

        /// <summary>
        /// Builds the XAML tree, replaces several captions with string-table text, and then applies
        /// the saved or default window size through WindowHelper.
        /// </summary>
        private MainWindow()
        {
            InitializeComponent();

            // begin string table population
            txt.Text = StringTable.GetString(11674);
            cmdSettings.Content = StringTable.GetString(11709);
            cmdOpenDocumentation.Content = StringTable.GetString(11690);
            item.Header = StringTable.GetString(10844);
            // end string table population

            WindowHelper.ApplyWindowSize(this, false);
        }


        /// <summary>
        /// Opens the user guide, whose file name comes from the string table. If a bookmark is
        /// given, the guide opens at that place.
        /// </summary>
        public void ShowHelpFormUserGuide(string bookMark = null)
        {
            ShowHelpFormDocument(StringTable.GetString(14704), bookMark);
        }

        /// <summary>
        /// Each ShowHelpForm overload wraps its navigation in a lambda, so that DoHelpFormAction
        /// can decide whether to create the window or reuse it.
        /// </summary>
        public void ShowHelpFormDocument(string filename, string bookMark = null)
        {
            DoHelpFormAction(help => help.NavigateUserDoc(filename, bookMark));
        }

        public void ShowHelpFormWithCustomUrl(string url)
        {
            DoHelpFormAction(help => help.NavigateCustomUrl(url));
        }

        public void ShowHelpFormWithDatabaseDocumentation(DatabaseContext database)
        {
            DoHelpFormAction(help => help.NavigateToDatabaseDocumentation(database));
        }

        public void ShowHelpFormWithDatabaseDocumentation(Table table)
        {
            DoHelpFormAction(help => help.NavigateToDatabaseDocumentation(table));
        }

        /// <summary>
        /// A new window gets the navigation before Show, so it opens directly on the requested
        /// page. An existing window is navigated, restored if it was minimized, and brought to the
        /// front. Failures are reported, not thrown.
        /// </summary>
        private void DoHelpFormAction(Action<HelpForm> action)
        {
            try
            {
                // This is true both when no help window has been opened yet and when the user has
                // closed the previous one.
                if (___helpForm == null || !___helpForm.IsLoaded)
                {
                    ___helpForm = new HelpForm();
                    action(___helpForm);
                    ___helpForm.Show();
                }
                else
                {
                    action(___helpForm);

                    if (___helpForm.WindowState == WindowState.Minimized)
                    {
                        ___helpForm.WindowState = WindowState.Normal;
                    }

                    ___helpForm.Activate();
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }


        /// <summary>
        /// Starts the program named in the string table with the data directory as its argument.
        /// Go3 does the same with the log directory.
        /// </summary>
        private void Go2(object sender, RoutedEventArgs e)
        {
            Process.Start(StringTable.GetString(10824), TempFolderState.DataDirectory);
        }

        private void Go3(object sender, RoutedEventArgs e)
        {
            Process.Start(StringTable.GetString(10824), TempFolderState.LogDirectory);
        }

        /// <summary>
        /// The three presets ask for client areas of 1125x810, 960x720 and 960x960 through
        /// SwitchSize.
        /// </summary>
        private void size1(object sender, RoutedEventArgs e)
        {
            SwitchSize(1125, 810);
        }

        private void size2(object sender, RoutedEventArgs e)
        {
            SwitchSize(960, 720);
        }

        private void size3(object sender, RoutedEventArgs e)
        {
            SwitchSize(960, 960);
        }

        /// <summary>
        /// Reads the screen DPI from a throwaway WinForms label's Graphics object, which is
        /// disposed straight after. The method resizes only when the DPI is 96 on both axes, and
        /// otherwise shows the measured values and leaves the size alone.
        /// </summary>
        private void SwitchSize(double width, double height)
        {
            float dpiX;
            float dpiY;

            using (System.Windows.Forms.Label label1 = new System.Windows.Forms.Label())
            {
                using (System.Drawing.Graphics graphics = label1.CreateGraphics())
                {
                    dpiX = graphics.DpiX;
                    dpiY = graphics.DpiY;
                }
            }

            // WPF sizes are in 1/96-inch units. Only at 96 DPI does a requested size equal the
            // same number of screen pixels, so any other DPI stops the resize.
            if (dpiX != 96 || dpiY != 96)
            {
                MessageBox.Show(StringTable.GetString(10875) + dpiX.ToString() + StringTable.GetString(10856) + dpiY.ToString());
                return;
            }

            // The window is moved out of the maximized or minimized state first; otherwise the new
            // Width and Height would not show.
            WindowState = WindowState.Normal;
            // The minimums are cleared so that a preset smaller than the current MinWidth or
            // MinHeight is not clamped back up.
            this.MinWidth = 0;
            this.MinHeight = 0;
            // The frame is added on both sides. For example, if the fixed and resize vertical
            // borders were 3 and 4 units, a 960 request would give 960 + 7 * 2 = 974.
            this.Width = width + (SystemParameters.FixedFrameVerticalBorderWidth + SystemParameters.ResizeFrameVerticalBorderWidth) * 2;
            // Unlike the width, the height adds the two horizontal border heights only once.
            this.Height = height + SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.ResizeFrameHorizontalBorderHeight;
        }

        /// <summary>
        /// Hides the development banner that w1_Loaded shows when the temp folder exists.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            panelDevelopmentBanner.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the welcome panel. It comes back the next time UpdateWelcomeVisibility runs, for
        /// example after the settings dialog in ShowUpgrade.
        /// </summary>
        private void v1_Click(object sender, RoutedEventArgs e)
        {
            panel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The welcome panel is visible exactly when the license manager reports the license as not
        /// valid. This is re-checked on load and after ShowUpgrade.
        /// </summary>
        private void UpdateWelcomeVisibility()
        {
            if (Support.LicenseManager.Instance.IsValid)
            {
                panel.Visibility = Visibility.Collapsed;
            }
            else
            {
                panel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sets the menu states, the title and the status labels once the visual tree is loaded.
        /// </summary>
        private void w1_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateButtonSettings();

            Title = WindowHelper.ApplicationTitle;
            // " Latest" is appended whenever the folder of the running executable contains
            // "\Latest" anywhere in its path, including in a parent folder.
            if (Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).Contains(@"\Latest"))
            {
                Title += " Latest";
            }

            UpdateWelcomeVisibility();

            // When a temp folder was created, the banner turns green with string-table text. The
            // two path labels below are filled in either way.
            if (TempFolderState.IsTempFolderCreated)
            {
                panelDevelopmentBanner.Visibility = Visibility.Visible;
                lblDevelopmentMessage.Foreground = new SolidColorBrush(Colors.Green);
                panelDevelopmentBanner.Background = new SolidColorBrush(Colors.LightGreen);
                lblDevelopmentMessage.Content = StringTable.GetString(10754);
            }

            lblDocumentPath.Text = StringTable.GetString(10946) + TempFolderState.DataDirectory;
            lblApplicationPath.Text = StringTable.GetString(10982) + TempFolderState.LogDirectory;
        }

        /// <summary>
        /// Handles the command line on the first activation only.
        /// </summary>
        private void w1_Activated(object sender, EventArgs e)
        {
            try
            {
                if (___isInitialised)
                {
                    return;
                }

                // The flag is set before the arguments are processed, so a failure below is
                // reported once and never retried on later activations.
                ___isInitialised = true;

                panelDevelopmentBanner.Visibility = Visibility.Collapsed;

                if (CommandLineArguments != null)
                {
                    if (CommandLineArguments.Count == 0)
                    {
                        // An empty argument list is a plain start with nothing to open.
                        return;
                    }
                    else if (CommandLineArguments.Count == 2 && CommandLineArguments[0].ToUpper() == "OPEN")
                    {
                        // Open existing 
                        LoadDatabase(CommandLineArguments[1]);
                    }
                    else
                    {
                        // Arguments that match neither case are listed one per line between two
                        // string-table texts. For example, ["a","b","c"] becomes "a\r\nb\r\nc".
                        // The message is shown as a warning and also written to the log.
                        var message = StringTable.GetString(10882) + string.Join("\r\n", CommandLineArguments) + StringTable.GetString(10915);
                        MessageBox.Show(this, message, StringTable.GetString(11081), MessageBoxButton.OK, MessageBoxImage.Warning);
                        LogWriter.Current.WriteLine(message);
                    }
                }
                else
                {
                    // Reaching this branch means the setter was never called. The exception goes
                    // to the catch below and is reported.
                    throw new ApplicationException(StringTable.GetString(11108));
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// The view is replaced only when the dialog returns true; a cancel or close leaves the
        /// current view as it is. SetCurrentDatabaseView disposes any previous view.
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NewDatabaseForm form = new NewDatabaseForm();
                form.Owner = this;

                bool? result = form.ShowDialog();
                if (result == true)
                {
                    // db created
                    SetCurrentDatabaseView(new DatabaseTabs(this, form.DatabaseCreated));
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Lets the user pick a database file and hands the chosen path to LoadDatabase.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Title = StringTable.GetString(14878);
                openFileDialog.InitialDirectory = CommandFileReader.DefaultFolder;
                // The filter is "description|*" followed by the second default value, so that
                // value acts as the file suffix the dialog matches.
                openFileDialog.Filter = CommandFileReader.DefaultNameOne + "|*" + CommandFileReader.DefaultNameTwo;
                bool? result = openFileDialog.ShowDialog(this);
                if (result == true)
                {
                    //Db chosen
                    LoadDatabase(openFileDialog.FileName);
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Does nothing unless a database view is shown. UpdateButtonSettings also keeps this menu
        /// item disabled in that case.
        /// </summary>
        private void cmdCreateDesktopShortcut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DatabaseTabs db = databaseViewContainer.Content as DatabaseTabs;
                if (db != null)
                {
                    db.CreateShortcut();
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }


        /// <summary>
        /// Used by startup arguments and by the open dialog. It always runs the command check and
        /// disposes the current view before the loader dialog starts. If loading fails or is
        /// cancelled, the container is left without a database view. Only a successful load sets
        /// the new view and moves the path up in the recent list kept by JumpListHost.
        /// </summary>
        private void LoadDatabase(string databaseFolderFull)
        {
            DisposeCheckSaveDatabase();
            DisposeCurrentDatabaseView();

            DatabaseLoaderForm form = new DatabaseLoaderForm(databaseFolderFull, false);
            form.Owner = this;

            bool? result = form.ShowDialog();
            if (result == true)
            {
                // db loaded
                SetCurrentDatabaseView(new DatabaseTabs(this, form.LoadedDatabase));
                new JumpListHost().Promote(databaseFolderFull);
            }
        }


        //-- IMPORT MENU --

        private void ImportKitBase1_Click(object sender, RoutedEventArgs e)
        {
            // Starting the migration tool also closes this window when the launch succeeds.
            StartKitBase1MigrationTool();
        }

        private void ImportSpreadsheet_Click(object sender, RoutedEventArgs e)
        {
            // This menu item does not import anything itself; it opens the user guide at a
            // bookmark taken from the string table.
            Instance.ShowHelpFormUserGuide(StringTable.GetString(11055));
        }

        /// <summary>
        /// Creates a database copied from a sync server, shows it, and then synchronises it at once
        /// with the remote client prepared by the form.
        /// </summary>
        private void NewFromSyncServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NewCopyFromSyncServerForm form = new NewCopyFromSyncServerForm();
                form.Owner = this;

                bool? result = form.ShowDialog();
                if (result == true)
                {
                    var db = new DatabaseTabs(this, form.CreatedDatabase);
                    SetCurrentDatabaseView(db);

                    // The using statement disposes the remote client when synchronising finishes,
                    // even if Synchronise throws.
                    using (var client = form.DatabaseSynchroniserRemote)
                    {
                        db.Synchronise(client, ApplicationOptions.Instance);
                    }
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Reads a template file chosen from the user's documents folder, then opens the
        /// new-database dialog already filled from that template. Only a confirmed dialog replaces
        /// the current view.
        /// </summary>
        private void NewDatabaseFromTemplateFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    var openFileDialog = new OpenFileDialog();
                    openFileDialog.Title = StringTable.GetString(11221);
                    openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // The filter pattern is built in the same way as in Open_Click: the
                    // description, then "|*", then the template extension.
                    openFileDialog.Filter = DatabaseTemplateFile.FileExtensionDescription + "|*" + DatabaseTemplateFile.FileExtension;

                    if (openFileDialog.ShowDialog(this) == true)
                    {
                        FileTemplateReader dtf = new FileTemplateReader(openFileDialog.FileName);

                        NewDatabaseForm form = new NewDatabaseForm(dtf.ReadTemplateFile());
                        form.Owner = this;

                        bool? result = form.ShowDialog();
                        if (result == true)
                        {
                            // db created
                            SetCurrentDatabaseView(new DatabaseTabs(this, form.DatabaseCreated));
                        }
                    }
                }
                catch (Exception generatedExceptionName)
                {
                    ErrorHandler.Instance.HandleException(generatedExceptionName);
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Writes a template file from the database that is currently shown, and does nothing when
        /// none is.
        /// </summary>
        private void CreateTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DatabaseTabs db = databaseViewContainer.Content as DatabaseTabs;
                if (db != null)
                {
                    db.CreateTemplateFileFromDatabase();
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        //-- KB IMPORTS MENU --

        public void StartKitBase1MigrationTool()
        {
            try
            {
                // The setup executable is looked for first in the folder of the running
                // executable.
                DirectoryInfo mainWindowFolder = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                string file = mainWindowFolder.FullName + @"\KitBase2MigrationSetup.exe";
                if (!File.Exists(file))
                {
                    // Development mode: Try the path from bin\
                    file = mainWindowFolder.Parent.Parent.Parent.FullName + @"\KitBase2MigrationSetup\" + mainWindowFolder.Name + @"\KitBase2MigrationSetup.exe";
                }

                try
                {
                    // When a temp folder exists, the tool is started with an extra argument from
                    // the string table; otherwise it is started with none.
                    if (TempFolderState.IsTempFolderCreated)
                    {
                        Process.Start(file, StringTable.GetString(11764));
                    }
                    else
                    {
                        Process.Start(file);
                    }
                }
                catch (Exception e)
                {
                    // A launch failure is rethrown with the attempted path appended to the message
                    // and the original exception kept as the inner one. Because of this, Close
                    // below is skipped.
                    throw new ApplicationException(StringTable.GetString(11140) + file, e);
                }

                // The window closes only after the tool has started. Closing it runs main_Closing,
                // and so the command check.
                Close();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }


        /// <summary>
        /// Recent entries on the start page use the overload that also takes the database name.
        /// </summary>
        private void StartPage_OpenRecentClick(object sender, StartPage.OpenRecentEventArgs e)
        {
            try
            {
                LoadDatabase(e.FullPath, e.Name);
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// This is an item within the recently opens list
        /// </summary>
        private void OpenDatabase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Tag is the RecentDatabase that Menu_SubmenuOpened attached to the menu item.
                var tag = (RecentDatabase)((MenuItem)sender).Tag;
                LoadDatabase(tag.FullPath, tag.Name);
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Used for recent databases. It passes true to the loader, where LoadDatabase(string)
        /// passes false. When loading fails or is cancelled, the start page's recent list is
        /// refreshed if a start page is still shown. That is possible because
        /// DisposeCurrentDatabaseView leaves non-disposable content in place.
        /// </summary>
        private void LoadDatabase(string databaseFolderFull, string databaseName)
        {
            DisposeCheckSaveDatabase();
            DisposeCurrentDatabaseView();

            DatabaseLoaderForm form = new DatabaseLoaderForm(databaseFolderFull, true);
            form.Owner = this;

            bool? result = form.ShowDialog();
            if (result == true)
            {
                // db loaded
                SetCurrentDatabaseView(new DatabaseTabs(this, form.LoadedDatabase));
                // The path is moved up the recent list only after a successful load.
                new JumpListHost().Promote(databaseFolderFull);
            }
            else
            {
                StartPage sp = databaseViewContainer.Content as StartPage;
                if (sp != null)
                {
                    sp.RefreshRecentDatabasesList();
                }
            }
        }

        /// <summary>
        /// Rebuilds the recent-databases submenu every time a submenu opens, so it always matches
        /// JumpListHost's current items.
        /// </summary>
        private void Menu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first stops the items from piling up, since this handler runs on every
                // opening.
                mnuRecentDatabases.Items.Clear();
                var userSettings = new JumpListHost();

                foreach (RecentDatabase recentDB in userSettings.Items)
                {
                    // Each item shows the name, has the full path as its tooltip, and keeps the
                    // record in Tag for OpenDatabase_Click.
                    var menuItem = new MenuItem();
                    menuItem.Header = recentDB.Name;
                    menuItem.ToolTip = recentDB.FullPath;
                    menuItem.Tag = recentDB;

                    menuItem.Click += new RoutedEventHandler(OpenDatabase_Click);

                    mnuRecentDatabases.Items.Add(menuItem);
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Asks the shown database view to open its folder, and does nothing when no database is
        /// shown.
        /// </summary>
        private void cmdShowDatabaseInExplorer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DatabaseTabs db = databaseViewContainer.Content as DatabaseTabs;
                if (db != null)
                {
                    db.ShowExplorer();
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Does the same as Go2, but reports a failed start to ErrorHandler.
        /// </summary>
        private void cmdShowDefaultDatabasesFolderInExplorer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(StringTable.GetString(10824), TempFolderState.DataDirectory);
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Runs the command check for the open database before the application shuts down.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DisposeCheckSaveDatabase();
                Application.Current.Shutdown();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Opens the options dialog modally.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var sf = new OptionsForm();
                sf.Owner = this;
                bool? dr = sf.ShowDialog();
                if (dr == true)
                {
                    // A view is refreshed only when the dialog returned true and a database is
                    // actually shown.
                    DatabaseTabs db = databaseViewContainer.Content as DatabaseTabs;
                    if (db != null)
                    {
                        // formatting options may have been changed, so reload grid from those settings now
                        db.GridFormatChanged();
                    }
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        private void Help_Click1(object sender, RoutedEventArgs e)
        {
            // Opens the user guide from its start, with no bookmark.
            Instance.ShowHelpFormUserGuide();
        }

        private void Help_Click2(object sender, RoutedEventArgs e)
        {
            // Opens a second help document, whose file name comes from the string table.
            Instance.ShowHelpFormDocument(StringTable.GetString(11180), null);
        }

        private void Help_Click3(object sender, RoutedEventArgs e)
        {
            // Help_Click3 and Help_Click4 both open the same settings dialog through ShowUpgrade.
            ShowUpgrade();
        }

        private void Help_Click4(object sender, RoutedEventArgs e)
        {
            ShowUpgrade();
        }

        private void Help_Click5(object sender, RoutedEventArgs e)
        {
            try
            {
                // The license manager's status text is opened as a hyperlink in the browser.
                HyperlinkUtility.OpenHyperlinkInBrowser(Support.LicenseManager.Instance.StatusText);
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// The settings dialog can change the license state, so the welcome panel is evaluated
        /// again once it closes.
        /// </summary>
        private void ShowUpgrade()
        {
            try
            {
                var vif = new SettingsForm();
                vif.Owner = this;
                vif.ShowDialog();
                UpdateWelcomeVisibility();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        private void Help_Click6(object sender, RoutedEventArgs e)
        {
            try
            {
                // With UseShellExecute, the string-table value is opened by the shell's default
                // handler instead of being started as an executable.
                Process.Start(new ProcessStartInfo(StringTable.GetString(10330)) { UseShellExecute = true });
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        private void Help_Click7(object sender, RoutedEventArgs e)
        {
            try
            {
                // The mailing-list dialog is modal and owned by this window.
                var ml = new MailingListForm();
                ml.Owner = this;
                ml.ShowDialog();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        private void Help_Click8(object sender, RoutedEventArgs e)
        {
            try
            {
                // The support page is opened through ErrorHandler.
                ErrorHandler.Instance.OpenSupportPage();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }

        /// <summary>
        /// Runs the command check while the window is closing. The close is never cancelled here,
        /// even if the check fails.
        /// </summary>
        private void main_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                DisposeCheckSaveDatabase();
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }


        /// <summary>
        /// After the window has closed, the database view is disposed. The help window is closed
        /// too, so it does not stay open on its own.
        /// </summary>
        private void main_Closed(object sender, EventArgs e)
        {
            try
            {
                DisposeCurrentDatabaseView();

                if (___helpForm != null)
                {
                    ___helpForm.Close();
                }
            }
            catch (Exception generatedExceptionName)
            {
                ErrorHandler.Instance.HandleException(generatedExceptionName);
            }
        }


        /// <summary>
        /// The old view is disposed before the new one goes into the container, so two views never
        /// exist at once. The menu states are updated after the assignment because the update
        /// inside DisposeCurrentDatabaseView saw an empty container. The description of the new
        /// view's database is then logged.
        /// </summary>
        private void SetCurrentDatabaseView(DatabaseTabs control)
        {
            DisposeCurrentDatabaseView();

            databaseViewContainer.Content = control;

            UpdateButtonSettings();

            LogWriter.Current.WriteLine(StringTable.GetString(10341) + control.Database.Description);
            LogWriter.Current.WriteBlankLine();
        }

        /// <summary>
        /// Only IDisposable content is disposed and removed. Anything else, such as a
        /// non-disposable start page, stays in the container.
        /// </summary>
        private void DisposeCurrentDatabaseView()
        {
            if (databaseViewContainer.Content is IDisposable)
            {
                ((IDisposable)databaseViewContainer.Content).Dispose();
                databaseViewContainer.Content = null;
            }

            UpdateButtonSettings();
        }

        /// <summary>
        /// The template, explorer and shortcut menu items are enabled only while a database view is
        /// in the container.
        /// </summary>
        private void UpdateButtonSettings()
        {
            bool dbSet = databaseViewContainer.Content is DatabaseTabs;
            mnuCreateTemplateFileFromDatabase.IsEnabled = dbSet;
            mnuShowDatabaseInExplorer.IsEnabled = dbSet;
            mnuCreateDesktopShortcut.IsEnabled = dbSet;
        }

        /// <summary>
        /// Despite its name, this method disposes nothing. It builds a command runner for the shown
        /// database and shows it only if that database has commands; when no database view is
        /// shown, it does nothing.
        /// </summary>
        private void DisposeCheckSaveDatabase()
        {
            if (databaseViewContainer.Content is DatabaseTabs)
            {
                var db = (DatabaseTabs)databaseViewContainer.Content;
                CommandRunnerForm cmdr = new CommandRunnerForm(this, db.Database);
                cmdr.ShowIfCommandsPresent();
            }
        }
    }
}
