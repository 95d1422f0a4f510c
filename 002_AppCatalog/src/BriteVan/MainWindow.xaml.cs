using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;

using System.Windows.Interop;

using System.Windows.Markup;
using System.Windows.Threading;

using App.Catalog;
using Support;

using System.Windows.Media;
using System.Net.Sockets;
using System.Net;
using System.Text;

using System.Threading;
using System.Threading.Tasks;
using BriteVan.Utility;

using System.Dynamic;
using System.IO;

namespace BriteVan {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, ILogSink {
        private string mDatabaseFilename;
        private int mPortNumber;
        private int mBroadcastPortNumber;
        private bool mConfigureFirewall;
        private const string FIREWALL_RULE_NAME = "KitBase2SyncServer4937";
        /// <summary>
        /// mCts and mCtsTask are set together when the broadcaster starts and cleared together when
        /// it stops; both are null while it is not running.
        /// </summary>
        private CancellationTokenSource mCts;
        private Task mCtsTask;

        public MainWindow( string databaseFilename, int portNumber,
            int broadcastPortNumber, bool configureFirewall ) {
            
            this.InitializeComponent();

            mDatabaseFilename = databaseFilename;
            mPortNumber = portNumber;
            mBroadcastPortNumber = broadcastPortNumber;
            mConfigureFirewall = configureFirewall;
        }

        /// <summary>
        /// Writes the message to the log.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Write(string message) {
            // Invoke blocks a calling thread until the UI thread has applied the text, so messages
            // keep their order in the box and in the session log.
            this.Dispatcher.Invoke( delegate {
                this.txtLog.Text += message;
                this.txtLog.ScrollToEnd();

                // add to the session log
                var l = message.Split( new char[] { '\n' } );
                foreach ( var i in l ) {
                    LogWriter.Current.WriteLine( i );
                }
            } );
        }

        private string DatabaseName {
            // Filename without folder or extension, used in the title and in the broadcast
            // message.
            get { return Path.GetFileNameWithoutExtension(this.mDatabaseFilename); }
        }

        /// <summary>
        /// Handles the Loaded event of the DockPanel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DockPanel_Loaded( object sender, RoutedEventArgs e ) {
            try {
                this.setDisplayStatus( "Loaded" );

                // get the local ip addresses
                this.lblIpAddresses.Text = new NetworkInfoReporter().GetActiveIPv4Addresses();

                this.lblBroadcastPortNumber.Text = this.mBroadcastPortNumber.ToString();
                this.lblPortNumber.Text = this.mPortNumber.ToString();
                this.Title = this.Title + " - " + this.DatabaseName + " Database Sync Server";

                this.Write( "Attempting to load kitBase 2 database file '" + this.mDatabaseFilename + "'...\n" );
                
                // start the sync server
                this.StartSyncServer( this.mPortNumber, this.mBroadcastPortNumber, this.mDatabaseFilename );
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }
        
        /// <summary>
        /// Opens the session log file.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ButtonViewLog_Click(object sender, RoutedEventArgs e) {
            try {
                // The session log is written with AutoFlush, so the file opened here holds
                // everything logged so far.
                Process.Start("notepad.exe", LogWriter.Current.LogFilePath);
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonShutDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void buttonShutDown_Click(object sender, RoutedEventArgs e) {
            try {
                // close this window
                this.Close();
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }

        /// <summary>
        /// Handles the Closing event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void Window_Closing(object sender, CancelEventArgs e) {
            try {

                // The prompt appears only while the server is running. Any answer but Yes leaves
                // both the window and the server as they are.
                if ( ServerHost.Instance.IsRunning && MessageBox.Show("Are you sure you want to shut down the Database Sync Server now?", 
                    "Shut Down Database Sync Server", 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes ) {
                    e.Cancel = true;
                    return;
                }

                // Stopping comes before the keep-open check so the server stops even when the
                // window stays.
                this.StopSyncServer();

                // keep the window open if the user asked not to close it upon shut down
                var r = this.chkCloseWindowUponShutDown.IsChecked;
                // With the box unchecked the window stays open once. The box is then forced on and
                // disabled, so the next close goes through without a prompt.
                if (r.HasValue && r.Value == false) {
                    this.chkCloseWindowUponShutDown.IsChecked = true;
                    this.chkCloseWindowUponShutDown.IsEnabled = false;
                    this.buttonShutDown.IsEnabled = false;
                    e.Cancel = true;
                    return;
                }
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }

        /// <summary>
        /// Handles the Closed event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Window_Closed(object sender, EventArgs e) {
            try {
                // ensure that we also stop the server
                this.StopSyncServer();
            }
            catch ( Exception X ) {
                ErrorHandler.Instance.HandleException( X );
            }
        }

        /// <summary>
        /// Starts the sync server.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="broadcastPortNumber">The broadcast port number.</param>
        /// <param name="databaseFilename">The database filename.</param>
        private void StartSyncServer( int portNumber, int broadcastPortNumber, string databaseFilename ) {
            
            // This escapes to the caller's catch, which shows it in a message box.
            if ( ServerHost.Instance.IsRunning ) {
				throw new ReportDisabledException( "Database is locked from previous action.  Cowardly refusing to attach sync server to database." );
            }

            string url = "http://+:" + portNumber.ToString() + "/";

            try {
                // configure the local firewall if required
                if ( mConfigureFirewall ) {
                    this.Write( "Configuring firewall...\n" );
                    ConfigureFirewall(portNumber,broadcastPortNumber);
                }
                else {
                    this.Write( "Leaving firewall configuration unchanged...\n" );
                }

                // load the database with progress and cancel; a cancel or failure leaves the server unstarted
                var loader = new DatabaseCacheLoaderForm( databaseFilename ) { Owner = this };
                if ( loader.ShowDialog() != true ) {
                    this.ShowFailure( "Database not loaded" );
                    return;
                }

                // create the request that opens the database
                var request = new ServerRequest();
                request.OpenDatabase( loader.LoadedDatabaseCache );

                // start the sync server
                ServerHost.Instance.Start( url, request, this, Utility.VersionHelper.VersionString );
            }
            catch ( TargetInvocationException X ) {
                // The useful text is on the inner exception; an HttpListenerException there gets
                // an added hint about a port already in use.
                string exception = X.InnerException.Message;
                
                if ( X.InnerException is System.Net.HttpListenerException ) {
                    exception += "\n\nThe port number may be already used by another application.  If so, please select a different port number.";
                }
                
                this.ShowFailure( exception );

                ErrorHandler.Instance.LogException( X );
                // Returning here leaves the broadcaster unstarted, so mCtsTask stays null.
                return;
            }
            catch ( Exception X ) {
                this.ShowFailure( X.Message );

                ErrorHandler.Instance.LogException( X );
                return;
            }
            
            this.setDisplayStatus( "Loaded " + this.DatabaseName + " Database Successfully", true );

            this.Write( "Sync server started at port #" + portNumber.ToString() + "...\n" );
            
            // start listening for a request to sync server...
            this.mCts = new CancellationTokenSource();
            // The listener checks the token once per loop, and each loop sleeps a second, so
            // stopping can wait about that long.
            this.mCtsTask = Task.Factory.StartNew( () => StartUDPListenerForBroadcast( portNumber, broadcastPortNumber, this.DatabaseName, mCts.Token) );
            this.Write( "Thread started to broadcast server location on port #" + broadcastPortNumber.ToString() + "...\n" );
        }

        /// <summary>
        /// Stops the sync server.
        /// </summary>
        private void StopSyncServer() {
            // stop the sync server
            ServerHost.Instance.Stop( this );

            this.setDisplayStatus( "Shutting down the server..." );

            if ( mCtsTask != null ) {
                // Cancel first, then wait for the task to end, then dispose. The source is
                // disposed only after the task has stopped reading its token. Wait blocks the UI
                // thread.
                mCts.Cancel();
                mCtsTask.Wait();
                mCtsTask.Dispose();
                mCtsTask = null;
                mCts.Dispose();
                mCts = null;

                this.Write( "Closed thread that broadcasts the server location.\n" );
            }

            if ( mConfigureFirewall ) {
                this.Write( "Deconfiguring firewall...\n" );
                // Cleared before deleting so a second stop does not run the delete again, even if
                // the delete throws.
                mConfigureFirewall = false;
                DeconfigureFirewall();   
            }
        }

        /// <summary>
        /// Configures the firewall.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="broadcastPortNumber">The broadcast port number.</param>
        private void ConfigureFirewall(int portNumber, int broadcastPortNumber) {
            // All four rules share one name so the single delete in DeconfigureFirewall can remove
            // them together. If one add fails, RunCommand throws and the later adds are skipped.
            RunCommand( "advfirewall firewall add rule name=\"KitBase2SyncServer4937\" dir=in action=allow protocol=TCP localport=" + portNumber.ToString() );
            RunCommand( "advfirewall firewall add rule name=\"KitBase2SyncServer4937\" dir=out action=allow protocol=TCP localport=" + portNumber.ToString() );

            RunCommand( "advfirewall firewall add rule name=\"KitBase2SyncServer4937\" dir=in action=allow protocol=TCP localport=" + broadcastPortNumber.ToString() );
            RunCommand( "advfirewall firewall add rule name=\"KitBase2SyncServer4937\" dir=out action=allow protocol=TCP localport=" + broadcastPortNumber.ToString() );
        }

        /// <summary>
        /// Deconfigures the firewall.
        /// </summary>
        private void DeconfigureFirewall() {
            // netsh deletes every rule matching the name, so this removes all four rules added by
            // ConfigureFirewall.
            RunCommand("advfirewall firewall delete rule name=\"KitBase2SyncServer4937\"");
        }

        /// <summary>
        /// Runs a netsh command and logs its output.
        /// </summary>
        /// <param name="arguments">The netsh arguments.</param>
        private void RunCommand( string arguments ) {
            var runner = new ProcessRunner( "netsh", arguments );
            // The tool's output is logged before the exit code is checked, so failures leave their
            // text in the log. A nonzero code clears mConfigureFirewall and throws.
            int exitCode = runner.Execute();

            this.Write( runner.Output );

            if ( exitCode != 0 ) {
                mConfigureFirewall = false;
                this.Write( "Bailing with exit code " + exitCode.ToString() + "\n" );
                throw new ApplicationException( "Failed to perform networking command, see log for details." );
            }
        }

        /// <summary>
        /// Shows and logs a failure to start the server.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        private void ShowFailure( string errorMessage ) {
            this.setDisplayStatus( "Failure to start service", false, errorMessage );
            this.Write( "Failure to start service '" + errorMessage + "'...\n" );
        }

        /// <summary>
        /// Sets the display status.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="success">The success.</param>
        /// <param name="errorMessage">The error message.</param>
        private void setDisplayStatus( string message, bool? success = null, string errorMessage = "" ) {
            // null gives grey, true green and false red. errorMessage defaults to empty, which
            // clears any earlier error text.
            if (success==true) {
                this.lblStatus.Foreground = Brushes.Green;
            }
            else if (success == false) {
                this.lblStatus.Foreground = Brushes.Red;
            }
            else {
                this.lblStatus.Foreground = Brushes.DarkGray;
            }

            this.lblStatus.Text = message;
            this.lblError.Text = errorMessage;
        }

        /// <summary>
        /// Starts the UDP listener for broadcast.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="broadcastPortNumber">The broadcast port number.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="token">The cancellation token.</param>
        private void StartUDPListenerForBroadcast(
            int portNumber, int broadcastPortNumber, string databaseName, CancellationToken token) {

            try {

                var udpClient = new UdpClient();
                var ip = new IPEndPoint(IPAddress.Parse(Properties.Settings.Default.BroadcastAddress), broadcastPortNumber);

                // One datagram per second until cancelled. ASCII encoding turns any non-ASCII
                // character in the message, such as one in the database name, into '?'.
                while (!token.IsCancellationRequested ) {
                    var serverName = new BroadcastMessage( portNumber, databaseName );
                    var data = Encoding.ASCII.GetBytes(serverName.MessageText);
                    udpClient.Send( data, data.Length, ip );

                    Thread.Sleep(1000);
                }
                udpClient.Close();
            }
            catch ( Exception X ) {
                // Any exception ends broadcasting for the rest of the session and is written only
                // to the session log.
                ErrorHandler.Instance.LogException( X );
            }
        }
    }
}
