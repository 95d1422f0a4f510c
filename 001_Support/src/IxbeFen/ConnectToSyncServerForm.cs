/*
 * Lets the user pick a sync server through connectPanel and builds an authenticated remote
 * connection for the given database id. On OK, the panel's address and port become a
 * SyncServerConnection carrying the application version string and the database id. That
 * connection is wrapped in a SyncRemoteConnection, which the caller reads from
 * DatabaseSynchroniserRemote after the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.Utility;
using Support;

namespace IxbeFen
{
    public partial class ConnectToSyncServerForm : Window
    {
        private Guid mDatabaseId;
        private SyncRemoteConnection mDatabaseSynchroniserRemote = null;

        //------ Constructor -----------------------------------------

        public ConnectToSyncServerForm(Guid databaseId)
        {
            mDatabaseId = databaseId;
            this.InitializeComponent();
        }

        public ISynchroniseSettings DatabaseSynchroniserOptions
        {
            get
            {
                // Returns the shared application options object rather than anything held by this
                // form.
                return ApplicationOptions.Instance;
            }
        }

        public SyncRemoteConnection DatabaseSynchroniserRemote
        {
            get
            {
                return mDatabaseSynchroniserRemote;
            }
            private set
            {
                mDatabaseSynchroniserRemote = value;
            }
        }

        //------ Event Handlers -------------------------------------------------------------

        private void WindowLoaded(object e, RoutedEventArgs f)
        {
            // Listening for server broadcasts starts only after the window has loaded, using the
            // retry count from the application options.
            connectPanel.StartListeningForSyncServerBroadcast(ApplicationOptions.Instance.RetryCount);
        }

        private void CmdOk_Click(object e, RoutedEventArgs f)
        {
            try
            {
                // If building the connection throws, the error is reported and the dialog stays
                // open. DialogResult stays unset and DatabaseSynchroniserRemote keeps its previous
                // value.
                SyncServerConnection webServerStatus = new SyncServerConnection(connectPanel.IpAddress, connectPanel.PortNumber, true);
                webServerStatus.AddAuthentication(VersionHelper.VersionString, mDatabaseId);

                DatabaseSynchroniserRemote = new SyncRemoteConnection(webServerStatus);

                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        
        private void CmdCancel_Click(object e, RoutedEventArgs f)
        {
            try
            {
                // Setting DialogResult to false makes ShowDialog return false, and
                // DatabaseSynchroniserRemote is left unassigned.
                DialogResult = false;
                Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
        
        private void CmdHelp_Click(object e, RoutedEventArgs f)
        {
            try
            {
                MainWindow.Instance.ShowHelpFormUserGuide("syncserver");
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}
