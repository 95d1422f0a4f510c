/*
 * Displays one open database as a tab control. The start page lists main, other and deleted
 * tables, the default-tab selector and the sync location buttons, and each opened table gets its
 * own tab holding a DatabaseTableView. The database field is the shared state. RefreshStartPage
 * rebuilds the start page panels from it and runs again after every table change, the
 * deleted-tables toggle and every database swap. Table tabs are found by scanning tabControl.Items
 * for a view with a matching TableId, and each tab header is a StackPanel whose second child is
 * the name TextBlock. Sync and server actions first close the table tabs, then either switch to a
 * replacement database through ChangeDatabase or reload it from its file path; Dispose releases
 * the current database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxbeFen.UserInterface;
using IxbeFen.Utility;
using App.Catalog;
using CymeNex.Database;
using CymeNex.DatabaseTemplate.File;
using CymeNex.Sync;
using Microsoft.Win32;
using Support;

namespace IxbeFen.UserControls
{
    public partial class DatabaseTabs : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// Window hosting this control. Every dialog opened here is owned by it, its title is set
        /// in the constructor, and it is closed once the sync server has been launched.
        /// </summary>
        private Window owningWindow;
        /// <summary>
        /// Database currently shown. ChangeDatabase replaces it after a sync or reload,
        /// buttonStartSyncServer_Click sets it to null after disposing it, and Dispose(bool)
        /// disposes it.
        /// </summary>
        private DatabaseContext database;

        /// <summary>
        /// Decides whether RefreshStartPage lists deleted tables and which of the show and hide
        /// buttons is visible; buttonShowDeletedTables_Click flips it.
        /// </summary>
        private bool showDeletedTables = false;
        /// <summary>
        /// Makes Dispose(bool) return early on any repeat call, so the database is disposed at most
        /// once through this path.
        /// </summary>
        private bool disposed = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Both fields are assigned before InitializeComponent, because the steps that follow read
        /// them. Tabs for active tables and the sync location buttons are built here, but the start
        /// page panels are only filled later by OpenTabs.
        /// </summary>
        public DatabaseTabs(Window owningWindow, DatabaseContext database)
        {
            this.owningWindow = owningWindow;
            this.database = database;

            InitializeComponent();

            // Creating the active-table tabs now lets OpenTabs select the default tab among them.
            LoadDatabaseNotAlreadyLoaded();

            RefreshSyncLocations();

            this.owningWindow.Title = this.database.Name + " - " + WindowHelper.ApplicationTitle;
            // The title gets the mobile suffix only when the folder of the entry assembly contains
            // the mobile folder string.
            if (Path.GetDirectoryName(Assembly.GetEntryAssembly().Location).Contains(Strings.KitBase2MobileFolder))
            {
                this.owningWindow.Title = this.owningWindow.Title + Strings.MobileKitbaseTitleSuffix;
            }

            // Description is used as the database file path elsewhere in this control: for the
            // shortcut arguments, the Explorer selection and reloading after a failed sync.
            lblDatabasePath.Content = this.database.Description;
            lblVersion.Content = Strings.Version + VersionHelper.VersionString;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the current database, which is null after the sync server has been started.
        /// </summary>
        public DatabaseContext Database
        {
            get { return database; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Rebuilds the start page, then selects the tab whose view's TableId equals the settings'
        /// DefaultTabId. When no open tab matches, for example because the default table has no
        /// tab, the selection is left as it was. The loop does not stop at the first match, so if
        /// several tabs share the id, the last one is selected.
        /// </summary>
        private void OpenTabs(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshStartPage();

                var tabSettings = this.database.Settings;

                Guid selectedTable = tabSettings.DefaultTabId;

                // Set the selected tab to be the default one
                foreach (TabItem tab in tabControl.Items)
                {
                    // Tabs that are not table views, such as the start page, are skipped.
                    if (tab.Content is DatabaseTableView)
                    {
                        DatabaseTableView table = tab.Content as DatabaseTableView;
                        if (table.TableId == selectedTable)
                        {
                            tabControl.SelectedItem = tab;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// We want tabs to exist for main tables already present, even if they
        /// don't yet have any records or haven't been opened.
        /// 
        /// Tabs for other tables shouldn't be created until the table is opened
        /// in the UI, so keep the UI window nice and clean, only showing
        /// main tables.
        /// </summary>
        private void LoadDatabaseNotAlreadyLoaded()
        {
            // Only tables whose storage is active get a tab here; any other table gets a tab
            // later, when MainTableOpenTable opens it.
            foreach (IdentifierListItem item in this.database.ListTables())
            {
                if (this.database.GetTable(item.Id).AssociatedStorage.IsActive)
                {
                    this.CreateTabForNewTable(item.Id);
                }
            }
        }

        /// <summary>
        /// Creates a shortcut on the desktop which opens this database
        /// </summary>
        public void CreateShortcut()
        {
            // Uses the Windows Script Host shell COM object to write a shell shortcut file.
            IWshRuntimeLibrary.WshShellClass wsh = new IWshRuntimeLibrary.WshShellClass();
            // The shortcut name is the SuffixForShortcutOnDesktop string followed by the database
            // file name without its extension.
            string shortcutName = Strings.SuffixForShortcutOnDesktop + Path.GetFileNameWithoutExtension(this.database.Description);
            // The shortcut file is placed directly in the current user's desktop folder.
            string shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + Strings.PathFolderSeparator + shortcutName + Strings.ShortcutExtension;

            IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(shortcutPath);

            // Shortcut Target - path to the running executable
            shortcut.TargetPath = Environment.ProcessPath;

            // Shortcut Arguments - the main window's open command and the path to database
            shortcut.Arguments = "open " + Strings.PathQuoteEncapsulation + this.database.Description + Strings.PathQuoteEncapsulation;

            // Shortcut Description
            shortcut.Description = shortcutName;

            // Exceptions from Save are not caught here; they reach the caller.
            shortcut.Save();

            // The confirmation appears only after Save has returned.
            System.Windows.MessageBox.Show(Strings.MessageShortcutCreated1 + shortcutName + Strings.MessageShortcutCreated2, Strings.MessageSoftware, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// Opens Window explorer to show directory containing the database
        /// </summary>
        public void ShowExplorer()
        {
            // A failure to launch Explorer is passed to ErrorHandler rather than thrown to the
            // caller.
            try
            {
                // Windows path guaranteed to exist, select database file seems to be standard behaviour for "Explore" menu options in Windows.
                Process.Start(Strings.CommandExploreInWindowExplorer, Strings.ArgumentDatabaseFileSelectedInWindowExplorer + this.database.Description);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates a template file from the current database
        /// </summary>
        public void CreateTemplateFileFromDatabase()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = Strings.MessageCreateTemplateFromDatabase;
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                saveFileDialog.Filter = DatabaseTemplateFile.FileExtensionDescription + Strings.MultiFileTypingAppliesToTemplateNamesIncludingPath + DatabaseTemplateFile.FileExtension;
                // ShowDialog returns a nullable bool, so only an explicit true (the user confirmed
                // a file name) continues; Cancel or closing the dialog does nothing.
                if (saveFileDialog.ShowDialog(this.owningWindow) == true)
                {
                    this.owningWindow.Cursor = Cursors.Wait;
                    DatabaseTemplateWriter databaseTemplateExporter = new DatabaseTemplateWriter(this.database);
                    // The template file is stamped with the running application's major and minor
                    // version.
                    databaseTemplateExporter.WriteTemplateFile(saveFileDialog.FileName, VersionHelper.MajorVersion, VersionHelper.MinorVersion);
                    // The cursor is reset here on success and again in finally, so an exception
                    // thrown by WriteTemplateFile does not leave the wait cursor showing.
                    this.owningWindow.Cursor = Cursors.Arrow;

                    System.Windows.MessageBox.Show(Strings.MessageDatabaseTemplateSuccessfullyCreatedFromDatabase, Strings.MessageCreateTemplateFromDatabase, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
            finally
            {
                this.owningWindow.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shows the database properties window
        /// </summary>
        public void DatabaseProperties()
        {
            try
            {
                // The properties window is modal and owned by the hosting window.
                new DatabaseProperties(this.database) { Owner = this.owningWindow }.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Passes a grid format change on to every open table view; the as-cast returns null for
        /// the start page and any other non-table tab, and those are skipped.
        /// </summary>
        public void GridFormatChanged()
        {
            foreach (TabItem tabItem in tabControl.Items)
            {
                DatabaseTableView databaseTableView = tabItem.Content as DatabaseTableView;
                if (databaseTableView != null)
                {
                    databaseTableView.GridFormatChanged();
                }
            }
        }

        /// <summary>
        /// A new database may be loaded locally when syncing down from a server with
        /// different template migrations from the client.
        /// </summary>
        public void ChangeDatabase(DatabaseContext replacementDatabase)
        {
            // Only the reference is swapped; this method does not dispose the previous database
            // and does not rebuild table tabs, so callers close the tabs beforehand.
            this.database = replacementDatabase;
            RefreshStartPage();
            // Sync location buttons are rebuilt because each location comes from the new
            // database's options.
            RefreshSyncLocations();
        }

        /// <summary>
        /// Closing all table tabs helps stop further losses in the window if sync
        /// is in progress, as well as cleaning things up when the database has changed
        /// anyway.
        /// </summary>
        public void CloseTableTabs()
        {
            // The tabs are copied into a separate list first, because removing items from
            // tabControl.Items while enumerating it throws.
            List<TabItem> listOfTabsEastablishedBefore = new List<TabItem>();

            foreach (TabItem tab in tabControl.Items)
            {
                listOfTabsEastablishedBefore.Add(tab);
            }

            foreach (TabItem tab in listOfTabsEastablishedBefore)
            {
                // Only table-view tabs are removed; the start page tab stays.
                if (tab.Content is DatabaseTableView)
                {
                    tabControl.Items.Remove(tab);
                }
            }
        }

        /// <summary>
        /// We reload to refresh changes but also in case any were deleted
        /// </summary>
        public void RefreshSyncLocations()
        {
            // Clearing first means locations that were removed disappear, and the remaining ones
            // are rebuilt with their current values.
            panelSyncLocations.Children.Clear();

            foreach (SyncLocation syncLocation in this.database.Options.Locations)
            {
                // Each button receives this control, so it can call Synchronise with its location.
                panelSyncLocations.Children.Add(new SyncManagementButton(this.owningWindow, this, syncLocation));
            }
        }

        /// <summary>
        /// Uses the location's remote as the export source and the location itself as the sync
        /// settings.
        /// </summary>
        public void Synchronise(SyncLocation syncLocation)
        {
            Synchronise(syncLocation.DatabaseSynchroniserRemote, syncLocation);
        }

        /// <summary>
        /// Closes the table tabs, then runs the modal sync form. On success the view switches to
        /// the synchronised local database. Otherwise the current database is disposed and reopened
        /// from its file path. If the reload is also declined or fails, every tab is cleared,
        /// including the start page.
        /// </summary>
        public void Synchronise(IExportSource databaseSynchroniserRemote, ISynchroniseSettings databaseSynchroniserOptions)
        {
            // Max amount of data loss is the UI panels and any UI panels in this database
            // which are also showing in other windows.
            this.CloseTableTabs();

            SyncForm syncForm = new SyncForm(this.Database, databaseSynchroniserRemote, databaseSynchroniserOptions);
            syncForm.Owner = owningWindow;

            // The path is read before the dialog so that it is still available for the reload
            // after this.database has been disposed.
            string pathToDatabase = this.Database.Description;

            if (syncForm.ShowDialog() == true)
            {
                // On success SynchronisedLocalDatabase replaces the current database.
                ChangeDatabase(syncForm.SynchronisedLocalDatabase);
            }
            else
            {
                // The database is disposed before DatabaseLoaderForm opens the same path.
                this.database.Dispose();

                // DatabaseLoaderForm reloads from the saved path; a true result means
                // LoadedDatabase holds the reopened database.
                DatabaseLoaderForm databaseLoaderForm = new DatabaseLoaderForm(pathToDatabase, false);
                databaseLoaderForm.Owner = owningWindow;
                if (databaseLoaderForm.ShowDialog() == true)
                {
                    ChangeDatabase(databaseLoaderForm.LoadedDatabase);
                }
                else
                {
                    // should never create a new database at this point as we know the
                    // previous database can't have been in a good state/if a new
                    // database was in a good state it would have already been returned.
                    tabControl.Items.Clear();
                }
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Destructor - implementation of IDisposable contract
        /// </summary>
        ~DatabaseTabs()
        {
            // The finalizer passes false, so it does not touch the database, which is a managed
            // object; it only sets the disposed flag.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose - implementation of IDisposable contract
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so cleanup does not run a
            // second time.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">Whether disposing is true or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Dispose managed resources
            if (disposing)
            {
                // The null check is needed because buttonStartSyncServer_Click disposes the
                // database and then sets it to null.
                if (this.database != null)
                {
                    this.database.Dispose();   
                }
            }

            this.disposed = true;
        }

        #endregion

        #region Database Table UI creation methods

        /// <summary>
        /// Rebuilds the start page: title, default tab, table panels and deleted tables
        /// </summary>
        private void RefreshStartPage()
        {
            // The title is the database name followed by a string-table entry.
            txtDatabaseTitle.Text = this.database.Name + StringTable.GetString(8043);

            panelDefaultTab.Children.Clear();
            // A new DefaultTab is built on each refresh, so it reads the current database's
            // settings.
            panelDefaultTab.Children.Add(new DefaultTab(this.database));

            panelMainTables.Children.Clear();
            panelOtherTables.Children.Clear();

            // Every listed table gets a button. Tables with active storage go to the main panel
            // and the rest to the other-tables panel.
            foreach (IdentifierListItem item in this.database.ListTables())
            {
                TableManagementButton button = new TableManagementButton(this.owningWindow, this);
                button.Initialise(this.database.GetTable(item.Id));
                // OpenTable opens the table's tab, or selects that tab if it is already open,
                // through MainTableOpenTable.
                button.OpenTable += new RoutedEventHandler(MainTableOpenTable);
                // Changed leads to DatabaseTabsChanged, which calls this method again, so any
                // change to one table rebuilds the whole start page.
                button.Changed += new RoutedEventHandler(DatabaseTabsChanged);

                if (this.database.GetTable(item.Id).AssociatedStorage.IsActive)
                {
                    panelMainTables.Children.Add(button);
                }
                else
                {
                    panelOtherTables.Children.Add(button);
                }

                // Keep the header of an open tab in line with the table name
                TabItem openTab = FindDatabaseTableForId(item.Id);
                // FindDatabaseTextBlockForTab depends on the header layout built by
                // CreateTabForNewTable. For example, an open tab labelled "Parts" for a table now
                // named "Stock" is relabelled "Stock" on this pass.
                if (openTab != null)
                {
                    TextBlock textBlock = FindDatabaseTextBlockForTab(openTab);
                    if (textBlock.Text != item.Name)
                    {
                        textBlock.Text = item.Name;
                    }
                }
            }

            // The deleted-tables panel is cleared even when it stays hidden, so stale buttons
            // never remain.
            panelDeletedTables.Children.Clear();

            IReadOnlyList<IdentifierListItem> deletedTables = this.database.ListDeletedTables();
            // With no deleted tables, the placeholder label is shown and both the show and hide
            // buttons are collapsed, whatever showDeletedTables holds.
            if (deletedTables.Count > 0)
            {
                lblNoDeletedTables.Visibility = Visibility.Collapsed;
                // Exactly one of the two buttons is visible: with showDeletedTables false, Show is
                // visible and Hide is collapsed; with it true, this is reversed.
                buttonShowDeletedTables.Visibility = showDeletedTables ? Visibility.Collapsed : Visibility.Visible;
                buttonHideDeletedTables.Visibility = showDeletedTables ? Visibility.Visible : Visibility.Collapsed;

                if (showDeletedTables)
                {
                    foreach (IdentifierListItem item in deletedTables)
                    {
                        // Deleted-table buttons get only the Changed handler and no OpenTable
                        // handler, so they cannot open a tab.
                        TableManagementButton button = new TableManagementButton(this.owningWindow, this);
                        button.Initialise(this.database.GetTable(item.Id));
                        button.Changed += new RoutedEventHandler(DatabaseTabsChanged);
                        panelDeletedTables.Children.Add(button);
                    }
                }

                // Deleted tables must not stay open in a tab
                foreach (IdentifierListItem item in deletedTables)
                {
                    // This runs whether or not the deleted list is shown, so a table deleted
                    // elsewhere loses its open tab on the next refresh.
                    TabItem openTab = FindDatabaseTableForId(item.Id);
                    if (openTab != null)
                    {
                        tabControl.Items.Remove(openTab);
                    }
                }
            }
            else
            {
                lblNoDeletedTables.Visibility = Visibility.Visible;
                buttonShowDeletedTables.Visibility = Visibility.Collapsed;
                buttonHideDeletedTables.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Creates a tab for the specified Id if it exists
        /// </summary>
        public void CreateTabForNewTable(Guid id)
        {
            // This method does not check for an existing tab for the id; MainTableOpenTable checks
            // before calling it.
            CymeNex.Database.Table table = this.database.GetTable(id);

            TabItem newTab = new TabItem();

            StackPanel panel = new StackPanel();
            // The header's children are added as image, name TextBlock, close button.
            // FindDatabaseTextBlockForTab reads index 1, so this order must be kept.
            panel.Orientation = Orientation.Horizontal;

            // Image
            Viewbox viewBox = (Viewbox)FindResource(ImageConstants.ImageGrid);

            // Text
            TextBlock textBlock = new TextBlock();
            textBlock.Text = table.Name;
            textBlock.Margin = new Thickness(8, 2, 8, 2);

            // Close button
            CloseButton button = new CloseButton();
            button.Click += new RoutedEventHandler(CloseDatabaseTable_Click);
            // The close button's Tag holds its own tab, so CloseDatabaseTable_Click can remove
            // that tab without searching for it.
            button.Tag = newTab;

            // Add items to panel
            panel.Children.Add(viewBox);
            panel.Children.Add(textBlock);
            panel.Children.Add(button);

            // Finish off
            newTab.Header = panel;
            // Tag holds the table id, but lookups in this control match on the view's TableId
            // instead.
            newTab.Tag = table.Id;
            // The view's TableId is what FindDatabaseTableForId and OpenTabs match against.
            newTab.Content = new DatabaseTableView(this.owningWindow, this.database.GetTable(table.Id));

            tabControl.Items.Add(newTab);

            // Thickness is a struct, so a copy is edited and then assigned back. The right padding
            // becomes the top value; for example, top 2 and right 8 becomes right 2.
            Thickness newTabPadding = newTab.Padding;
            newTabPadding.Right = newTabPadding.Top;
            newTab.Padding = newTabPadding;
        }

        /// <summary>
        /// Finds and returns a table tab for the specified table id
        /// </summary>
        private TabItem FindDatabaseTableForId(Guid id)
        {
            // A linear scan that returns the first tab whose view has the id, or null when none
            // does.
            foreach (TabItem tab in tabControl.Items)
            {
                DatabaseTableView dtv = tab.Content as DatabaseTableView;
                if (dtv != null)
                {
                    if (dtv.TableId == id)
                    {
                        return tab;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the text block holding the table name in the header of a table tab
        /// </summary>
        private TextBlock FindDatabaseTextBlockForTab(TabItem tabItem)
        {
            // Casts the header to a Panel and the child at index 1 to a TextBlock, the layout
            // built by CreateTabForNewTable; any other header makes these casts or the index
            // throw.
            System.Windows.Controls.Panel panel = (System.Windows.Controls.Panel)tabItem.Header;
            return (TextBlock)panel.Children[1];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the modal table name form. It returns true with the chosen table id only when the
        /// form is confirmed, and otherwise returns false with Guid.Empty, since the out parameter
        /// must be set on both paths.
        /// </summary>
        private bool GetNewTableSelection(out Guid id)
        {
            TableNameForm tableNameForm = new TableNameForm(this.database);
            tableNameForm.Owner = this.owningWindow;

            if (tableNameForm.ShowDialog() == true)
            {
                id = tableNameForm.TableId;
                return true;
            }

            id = Guid.Empty;

            return false;
        }

        #endregion

        #region Database table tab control event handlers

        private void CloseDatabaseTable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // e.Source is the CloseButton, whose Tag was set to its tab in
                // CreateTabForNewTable.
                TabItem ti = (TabItem)((CloseButton)e.Source).Tag;
                tabControl.Items.Remove(ti);
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Loads a table view's data when its tab becomes selected. SelectionChanged is a bubbling
        /// routed event, so the e.Source check ignores selection changes raised by selectors nested
        /// inside the tabs. LoadData runs on every selection of a table tab, not only the first.
        /// </summary>
        private void SelectionChangedTabItem(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.Source is TabControl)
                {
                    // This local variable shadows the tabControl field and refers to the event's
                    // source.
                    TabControl tabControl = (TabControl)e.Source;
                    if (tabControl.SelectedItem is TabItem)
                    {
                        TabItem tabItem = (TabItem)tabControl.SelectedItem;
                        if (tabItem.Content is DatabaseTableView)
                        {
                            ((DatabaseTableView)tabItem.Content).LoadData();
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonShowDeletedTables_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is flipped rather than set, so each call switches between showing and
                // hiding deleted tables before the rebuild.
                showDeletedTables = !showDeletedTables;
                RefreshStartPage();
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void DatabaseTabsChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshStartPage();
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void MainTableOpenTable(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender must be the TableManagementButton this handler was attached to in
                // RefreshStartPage.
                TableManagementButton button = (TableManagementButton)sender;

                // if the table is not already showing, show it, otherwise select the table tab already added
                if (FindDatabaseTableForId(button.TableId) == null)
                {
                    this.CreateTabForNewTable(button.TableId);
                }

                // The second lookup finds either the tab that already existed or the one just
                // created.
                tabControl.SelectedItem = FindDatabaseTableForId(button.TableId);
            }
            catch(Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonGettingStarted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.Instance.ShowHelpFormWithDatabaseDocumentation(this.database);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonAddMainTable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid tableId;
                if (this.GetNewTableSelection(out tableId))
                {
                    // Marking the storage active moves the table into the main panel on refresh;
                    // its tab is still created only when it is opened.
                    this.database.GetTable(tableId).AssociatedStorage.IsActive = true;
                    RefreshStartPage();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonAddOtherTable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Guid tableId;
                if (this.GetNewTableSelection(out tableId))
                {
                    // Only a refresh follows. The table's storage flag is left as it is, so the
                    // table is listed among the other tables unless it is already active.
                    RefreshStartPage();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonStartSyncServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks for the sync server executable beside the entry assembly. If it is not
                // there, the path is rebuilt three folders up; for example, an install folder
                // C:\a\b\c\d gives C:\a plus the relative folder, "d" and the executable name.
                System.IO.DirectoryInfo installDirectory = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location));
                string externalExeLocation = installDirectory.FullName + Strings.KitBase2SyncBinExe;
                if (!System.IO.File.Exists(externalExeLocation))
                {
                    // debug location
                    externalExeLocation = installDirectory.Parent.Parent.Parent.FullName + Strings.KitBase2SyncRelativeToBin + installDirectory.Name + Strings.KitBase2SyncBinExe;
                }

                // The path is read while the database is still open, because the database is
                // disposed and set to null below.
                string pathToDatabase = this.Database.Description;

                CommandRunnerForm commandRunnerForm = new CommandRunnerForm(this.owningWindow, this.Database);
                // The command runner uses the database, so it runs before the database is
                // disposed.
                commandRunnerForm.ShowIfCommandsPresent();

                // close/unload the database as the user is starting a server which will host the files,
                // the database can't be touched further until release
                this.database.Dispose();
                this.database = null; // prevent accidental requests being made and file locks

                // Closing the tabs after nulling the field is safe, because CloseTableTabs does
                // not read the database.
                CloseTableTabs();

                try
                {
                    // The first two settings strings are format strings filled with the listen
                    // port and the secondary port; the third is empty unless hidden tables are
                    // shown.
                    string sql1 = string.Format(DatabaseTableView.LegacySettingsSql1, ApplicationOptions.Instance.ListenPort);
                    string sql2 = string.Format(DatabaseTableView.LegacySettingsSql2, ApplicationOptions.Instance.SecondaryPort);
                    string sql3 = ApplicationOptions.Instance.ShowHiddenTables ? DatabaseTableView.LegacySettingsSql3 : "";

                    using (Process externalProcess = new Process())
                    {
                        externalProcess.StartInfo.FileName = externalExeLocation;
                        // The database path is wrapped in quotes so a path with spaces stays a
                        // single argument after the server's open switch. The three settings
                        // strings follow the action prefix, joined by the separator.
                        externalProcess.StartInfo.Arguments = CommandLineArgs.c_constDATABASE_FILENAME + Strings.ExternalKitBase2SyncExeArgumentActionSpecifiedSeperator + Strings.PathQuoteEncapsulation + pathToDatabase + Strings.ExternalKitBase2SyncExeArgumentActionSpecifiedPrefix + sql1 + Strings.ExternalKitBase2SyncExeArgumentActionSpecifiedSeperator + sql2 + Strings.ExternalKitBase2SyncExeArgumentActionSpecifiedSeperator + sql3;
                        // A shell verb takes effect only when UseShellExecute is true, which the
                        // next line sets.
                        externalProcess.StartInfo.Verb = Strings.ExternalKitBase2SyncExeVerbRunAs;
                        externalProcess.StartInfo.UseShellExecute = true;
                        // The using block disposes only the Process object once the launch
                        // returns; the started server keeps running.
                        externalProcess.Start();
                    }
                }
                catch(Exception exceptionRunningSync)
                {
                    // On any launch failure the user is warned, the exception is logged, and the
                    // database is reopened from the saved path, as in the failure branch of
                    // Synchronise.
                    MessageBox.Show(Strings.MessageExceptionRunningKitBase2Sync, Strings.MessageSoftware, MessageBoxButton.OK, MessageBoxImage.Warning);
                    ErrorHandler.Instance.LogException(exceptionRunningSync);

                    // reopen database
                    DatabaseLoaderForm databaseLoaderForm = new DatabaseLoaderForm(pathToDatabase, false);
                    databaseLoaderForm.Owner = owningWindow;
                    if (databaseLoaderForm.ShowDialog() == true)
                    {
                        ChangeDatabase(databaseLoaderForm.LoadedDatabase);
                    }
                    else
                    {
                        // should never create a new database at this point as we know the
                        // previous database can't have been in a good state/if a new
                        // database was in a good state it would have already been returned.
                        tabControl.Items.Clear();
                    }

                    // Returning here keeps the window open on the reopened database.
                    return;
                }

                // Reached only after the server process has been started.
                owningWindow.Close(); // we don't want this database to be being accessed, to prevent segmenting of centralised database
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonConnectToSyncServer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConnectToSyncServerForm connectToSyncServerForm = new ConnectToSyncServerForm(this.Database.DatabaseId);
                connectToSyncServerForm.Owner = this.owningWindow;
                if (connectToSyncServerForm.ShowDialog() == true)
                {
                    // The remote connection is disposed when Synchronise returns, whether the sync
                    // succeeded or not.
                    using (SyncRemoteConnection databaseSynchroniserRemote = connectToSyncServerForm.DatabaseSynchroniserRemote)
                    {
                        Synchronise(databaseSynchroniserRemote, connectToSyncServerForm.DatabaseSynchroniserOptions);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonAddSyncLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SyncLocationForm syncLocationForm = new SyncLocationForm(this);
                syncLocationForm.Owner = this.owningWindow;
                syncLocationForm.ShowDialog();
                // The sync location buttons are rebuilt only when the form was confirmed.
                if (syncLocationForm.DialogResult == true)
                {
                    this.RefreshSyncLocations();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonTemplateCreationHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.Instance.ShowHelpFormUserGuide("TemplateCreation.html");
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonCreateTemplateFromDatabase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CreateTemplateFileFromDatabase();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonDatabaseProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DatabaseProperties();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void SocialMediaButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's Tag holds the target for the shell to open. UseShellExecute must be
                // set to true because on .NET Core and later it defaults to false, and without it
                // Process.Start cannot open a non-executable target.
                Process.Start(new ProcessStartInfo((string)((Button)sender).Tag) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void SubscribeToNewsletter_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MailingListForm form = new MailingListForm();
                // The form has no owner, so it is centred on the screen.
                form.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        #endregion

    }
}
