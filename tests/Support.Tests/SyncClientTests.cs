using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App.Catalog;
using CymeNex.Sync;
using CymeNex.Sync.Web;
using CymeNex.Sync.Web.Server;
using Support;
using Xunit;

namespace Support.Tests
{
    public class SyncBeaconTests
    {
        [Fact]
        public void ABeaconSentToThisMachineGivesTheServerAddressAndPort()
        {
            // The listener's port is the client broadcast receiver port of the options; here a free
            // port of this machine, and the beacon goes to 127.0.0.1.
            int port = FreeUdpPort();
            var received = new List<string>();
            using (var got = new ManualResetEventSlim())
            using (var listener = new SyncBroadcastListener(port, xml => { lock (received) received.Add(xml); got.Set(); }))
            {
                listener.StartListening();
                using (var sender = new UdpClient())
                {
                    byte[] beacon = Encoding.ASCII.GetBytes(new BroadcastMessage(49051, "Cars").MessageText);
                    sender.Send(beacon, beacon.Length, new IPEndPoint(IPAddress.Loopback, port));
                }
                Assert.True(got.Wait(5000));
            }

            var server = new SyncServerBroadcastMessage(received[0]);
            Assert.Equal(49051, server.PortNumber);
            Assert.Equal("127.0.0.1", server.IPAddress);
        }

        static int FreeUdpPort()
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
            }
        }
    }

    [Collection("ServerHost")]
    public class SyncServerClientTests
    {
        class Served : IServerDatabase
        {
            public Guid DatabaseId { get; set; }
            public string Name { get; set; }
        }

        class Registry : IServerDatabaseRegistry
        {
            public IList<IServerDatabase> Databases { get; } = new List<IServerDatabase>();
            // The database file cannot be read here (its header id has the hidden GUID format, id
            // 8457), so no database is open to be served.
            public DatabaseCache GetDatabase(Guid databaseId) { return null; }
        }

        class Log : ILogSink
        {
            public readonly List<string> Lines = new List<string>();
            public void Write(string message) { lock (Lines) Lines.Add(message); }
        }

        [Fact]
        public void TheClientReachesTheServerOnThisMachineAsFarAsTheCodeRuns()
        {
            int port = FreeTcpPort();
            var registry = new Registry();
            registry.Databases.Add(new Served { DatabaseId = Guid.NewGuid(), Name = "Cars" });
            var log = new Log();
            ServerHost.Instance.Start("http://127.0.0.1:" + port + "/", registry, log, "test");
            try
            {
                // The session request reaches the server's opensyncsession route, and its refusal
                // of a database it does not serve comes back to the user.
                Guid databaseId = Guid.NewGuid();
                var connection = new SyncServerConnection("127.0.0.1", port.ToString(), true);
                var refused = Assert.Throws<ReportDisabledException>(() => connection.AddAuthentication("2.0", databaseId));
                Assert.Contains(databaseId.ToString() + " is not served by this sync server (test)", refused.Message);

                // Without a session the download of the server's database is refused: the server
                // logs the missing header first, and its log file name stops on the hidden GUID
                // format (id 8457), so the answer is 500 rather than 400.
                using (var remote = new SyncRemoteConnection(connection))
                {
                    Assert.True(remote.IsExportable);
                    Assert.Equal(StringTable.GetString(43879), remote.ExportName);
                    var e = Assert.Throws<HttpRequestException>(() => remote.SetExportOptions(p => false));
                    Assert.Equal(HttpStatusCode.InternalServerError, e.StatusCode);
                }

                // The database reader's api path and route are hidden strings (ids 43816, 43618):
                // the server does not know them, and the reader's log of that failure stops on the
                // log file name (id 8457) before it can report the database unavailable.
                Assert.Throws<FormatException>(() => new SyncServerDatabaseReader("127.0.0.1", port.ToString()));
            }
            finally
            {
                ServerHost.Instance.Stop(log);
            }
        }

        [Theory]
        [InlineData("localhost", "49051")]
        [InlineData("127.0.0.1", "port")]
        public void OnlyAnAddressAndANumericPortAreAccepted(string host, string port)
        {
            Assert.Throws<ReportDisabledException>(() => new SyncServerConnection(host, port, true));
        }

        static int FreeTcpPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
