/*
 * Creates a new local database as a copy from a sync server, in two stages shown in one window. In
 * the connect stage the user picks a server through connectPanel, and Connect asks that server for
 * a suggested name and database id, then switches stages. In the create stage the database is
 * built under the chosen folder with that id, added to the jump list and returned through
 * CreatedDatabase. Editing the name or folder refreshes a preview of the resulting paths.
 * DatabaseSynchroniserRemote lets the caller then connect to the same server for the new database.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using CymeNex.Database;
using CymeNex.DatabasePersistence;
using IxbeFen.Utility;
using Support;

namespace IxbeFen
{
    public partial class NewCopyFromSyncServerForm : Window
    {
        /// <summary>
        /// Assigned only by a successful Connect. Both Create and DatabaseSynchroniserRemote read
        /// it, so they depend on that stage having run.
        /// </summary>
        private Guid mNewDatabaseId;
        private DatabaseContext mCreatedDatabase;

        //------ Constructor -----------------------------------------

        public NewCopyFromSyncServerForm()
        {
            InitializeComponent();
        }

        public DatabaseContext CreatedDatabase
        {
            get
            {
                return mCreatedDatabase;
            }
            private set
            {
                mCreatedDatabase = value;
            }
        }

        public SyncRemoteConnection DatabaseSynchroniserRemote
        {
            get
            {
                // Each read builds a fresh connection from the panel's current address and port,
                // so it uses whatever server was last entered.
                SyncServerConnection webServerStatus = new SyncServerConnection(connectPanel.IpAddress, connectPanel.PortNumber, true);
                webServerStatus.AddAuthentication(VersionHelper.VersionString, mNewDatabaseId);

                return new SyncRemoteConnection(webServerStatus);
            }
        }

        //------ Event Handlers -------------------------------------------------------------

        //------ Initial load event ---------------
        private void DialogLoaded(object sender, RoutedEventArgs e)
        {
            // The window always opens on the connect stage with the create stage hidden. Filling
            // the folder box with the default root also refreshes the path preview through its
            // TextChanged handler when the text changes.
            connectStagePanel.Visibility = Visibility.Visible;
            createStagePanel.Visibility = Visibility.Collapsed;
            txtLocationOfDatabaseFolder.Text = DatabaseCreation.DefaultRootFolder;
            connectPanel.StartListeningForSyncServerBroadcast(ApplicationOptions.Instance.RetryCount);
        }

        //------ Copy event ---------------
        private void CmdConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The reader is disposed as soon as the name and id are read. If it throws, the
                // stage does not switch and the id keeps its earlier value.
                using(SyncServerDatabaseReader newCopyResponse = new SyncServerDatabaseReader(connectPanel.IpAddress, connectPanel.PortNumber))
                {
                    // Setting the name fires TxtNewDatabaseName_TextChanged, which recomputes the
                    // path preview.
                    txtNewDatabaseName.Text = newCopyResponse.SuggestedName;
                    mNewDatabaseId = newCopyResponse.DatabaseId;
                }
                connectStagePanel.Visibility = Visibility.Collapsed;
                createStagePanel.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        //------ Create event ---------------
        private void CmdCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create the new database
                DatabaseCreation databaseStorage = new DatabaseCreation(txtLocationOfDatabaseFolder.Text, this.txtNewDatabaseName.Text);
                // The database is opened with the id obtained from the server rather than a new
                // one, so the local copy carries the server's id.
                DatabaseContext newDatabase = databaseStorage.OpenDocument(mNewDatabaseId, LicenseManager.Instance);

                JumpListHost jumpListHost = new JumpListHost();
                // The new database file is added to the jump list before the dialog closes.
                jumpListHost.Promote(databaseStorage.DatabaseFilePath);

                CreatedDatabase = newDatabase;
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        // Event Handlers ----------------------------------------------

        private void TxtNewDatabaseName_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDatabaseFileAndFolderText();
        }

        private void TxtLocationOfDatabaseFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateDatabaseFileAndFolderText();
        }

        private void UpdateDatabaseFileAndFolderText()
        {
            try
            {
                // Constructs DatabaseCreation from the same folder and name text as Create, so the
                // labels show the paths Create will use.
                DatabaseCreation databaseStorage = new DatabaseCreation(txtLocationOfDatabaseFolder.Text, this.txtNewDatabaseName.Text);
                this.lblDatabaseFolderFullPath.Text = databaseStorage.DatabaseFolder;
                this.lblDatabaseFileFullPath.Text = databaseStorage.DatabaseFilePath;
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        //------ Other Event Handlers

        private void CmdHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.Instance.ShowHelpFormUserGuide("database_from_syncserver");
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void CmdEditFolderLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                {
                    fbd.Description = "select the parent folder for your new database";
                    fbd.SelectedPath = txtLocationOfDatabaseFolder.Text;
                    // The enum is fully qualified because, inside a WPF Window, DialogResult would
                    // resolve to the window's own property. The folder text changes only when the
                    // user presses OK.
                    if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        txtLocationOfDatabaseFolder.Text = fbd.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void Commands_HyperlinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the help topic about database commands.
                MainWindow.Instance.ShowHelpFormUserGuide("database_commands");
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}
