using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CymeNex.Sync.Web;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for SyncServerConnectionPanel.xaml
    /// </summary>
    public partial class SyncServerConnectionPanel : UserControl
    {
        private Support.SyncBroadcastListener objBroadcastReceiver;
        
        /// <summary>
        /// Broadcasts are kept as their raw XML strings; each one is parsed only when the user
        /// selects it.
        /// </summary>
        readonly ObservableCollection<string> objAvailableSyncServers = new ObservableCollection<string>();
        private const string msgListenForBroadcastMessagesDescription = "Please select a sync server from the list or enter connection information.\n\nIf no servers are listed, please ensure that you have started a server on the machine you are trying to synchronise with.";
    	private object objLockObject = new object();
    	private string strBroadcastReceiverPortNumber;

        public SyncServerConnectionPanel()
        {
            InitializeComponent();
        }

    	public string BroadcastReceiverPortNumber
    	{
    		get { return strBroadcastReceiverPortNumber; }
    		set { strBroadcastReceiverPortNumber = value; }
    	}

    	/// <summary>
        /// Gets IP address of sync server
        /// </summary>
        public string IpAddress
        {
            get
            {
                // A blank or whitespace-only entry throws. Otherwise the text is returned
                // untrimmed.
                if (string.IsNullOrEmpty(txtIPAddress.Text.Trim()))
                {
                    throw new Support.ReportDisabledException("Please select a sync server from the list or enter connection information.");
                }
                return txtIPAddress.Text;
            }
        }

        /// <summary>
        /// Gets the port number of the sync server
        /// </summary>
        public string PortNumber
        {
            get
            {
                if (string.IsNullOrEmpty(txtPortNumber.Text.Trim()))
                {
                    throw new Support.ReportDisabledException("Please select a sync server from the list or enter connection information.");
                }
                return txtPortNumber.Text;
            }
        }

        /// <summary>
        /// Gets the list of available sync servers
        /// </summary>
        public ObservableCollection<string> AvailableSyncServers
        {
            get
            {
                return objAvailableSyncServers;
            }
        }

        /// <summary>
        /// Starts listening for sync server broadcast messages
        /// </summary>
        /// <param name="portNumber">The port number to listen on</param>
        public void StartListeningForSyncServerBroadcast(int portNumber)
        {
            lblListeningPortNumber.Text = portNumber.ToString();
            // Must run before the listener starts. Broadcasts add items off the UI thread, and
            // this lock lets the bound ListBox read the collection safely.
            BindingOperations.EnableCollectionSynchronization(AvailableSyncServers, objLockObject);
            objBroadcastReceiver = new Support.SyncBroadcastListener(portNumber, ReceivedSyncServerBroadcastMessage);
          	objBroadcastReceiver.StartListening();
        }

        /// <summary>
        /// Event: user selects a sync server; the text boxes are populated with the specified values
        /// </summary>
    	private void lstBroadcastMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            	var listBox = (ListBox) sender;
            	if (listBox.SelectedValue != null)
                {
                    // The selected item is the raw broadcast XML, which is parsed here to fill
                    // both text boxes.
                    var objSelectedSyncServer = new SyncServerBroadcastMessage((string)listBox.SelectedValue);
                    txtPortNumber.Text = objSelectedSyncServer.PortNumber.ToString();
                    txtIPAddress.Text = objSelectedSyncServer.IPAddress;
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }
       
        /// <summary>
        /// Event: the panel is unloaded; stops listening for sync server broadcasts
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The listener is disposed and cleared, so a second Unloaded, or one that comes
                // before listening has started, does nothing.
                if (objBroadcastReceiver != null)
                {
                    objBroadcastReceiver.Dispose();
                    objBroadcastReceiver = null;
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Event: Received a broadcast from a sync server
        /// </summary>
        private void ReceivedSyncServerBroadcastMessage(string xml)
        {
            try
            {
                // The Contains check followed by Add runs under the collection lock, so each
                // server appears only once.
                lock (objLockObject)
                {
                    if (!AvailableSyncServers.Contains(xml))
                    {
                        AvailableSyncServers.Add(xml);
                    }
                }
            }
            catch (Exception ex)
            {
				Support.ErrorHandler.Instance.LogException(ex);
            }
        }
    }
}
