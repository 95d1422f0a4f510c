using ActivityLog = Support.LogWriter;

namespace Support
{
    /// <summary>
    /// Class SyncBroadcastListener.
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class SyncBroadcastListener : System.IDisposable
    {
        private int port;
        private System.Net.Sockets.UdpClient udpClient;
        private System.Action<string> eventAction;
        private int errorCount;
        private bool started;
        private bool disposed;
        private object syncLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncBroadcastListener" /> class.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="eventAction">The event action.</param>
        public SyncBroadcastListener(int port, System.Action<string> eventAction)
        {
            this.port = port;
            // The socket is bound to the port here, so constructing a second listener on the same
            // port throws before StartListening is ever called.
            udpClient = new System.Net.Sockets.UdpClient(port);
            this.eventAction = eventAction;
        }

        /// <summary>
        /// Starts the listener.
        /// </summary>
        public void StartListening()
        {
            // StartListening is only effective once per instance, which keeps a single receive pending at a
            // time.
            if (started)
            {
                return;
            }

            udpClient.BeginReceive(new System.AsyncCallback(OnReceive), null);
            // The flag is set after BeginReceive, so a failed BeginReceive leaves the listener
            // unstarted.
            started = true;
        }

        private void OnReceive(System.IAsyncResult ar)
        {
            // The lock is shared with Dispose, so the client cannot be closed while a datagram is
            // being read.
            lock (syncLock)
            {
                try
                {
                    // After Dispose the callback still runs once for the cancelled receive, and
                    // this check stops it from touching a closed client.
                    if (udpClient == null)
                    {
                        return;
                    }

                    var ep = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                    var request = udpClient.EndReceive(ar, ref ep);
                    // The payload is decoded as ASCII, so any byte above 127 becomes a question
                    // mark.
                    var requestString = System.Text.Encoding.ASCII.GetString(request);

                    try
                    {
                        var dataResponse = new CymeNex.Sync.Web.SyncServerBroadcastMessage(requestString, ep.Address);
                        eventAction.Invoke(dataResponse.Content);
                    }
                    catch (System.Exception ex)
                    {
                        // Only the first nine failures are logged, but receiving continues after
                        // every failure.
                        errorCount++;
                        if (errorCount < 10)
                        {
                            ActivityLog.Current.LogException(ex);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ActivityLog.Current.LogException(ex);
                }

                // The next receive is queued after a datagram is handled, and after a failing
                // EndReceive too, so listening goes on until Dispose.
                if (udpClient != null)
                {
                    try
                    {
                        udpClient.BeginReceive(new System.AsyncCallback(OnReceive), null);
                    }
                    catch (System.Exception ex)
                    {
                        ActivityLog.Current.LogException(ex);
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && udpClient != null)
                {
                    lock (syncLock)
                    {
                        udpClient.Close();
                        udpClient = null;
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // No finalizer is declared, so the socket is released only when Dispose is called.
            Dispose(true);
        }
    }
}
