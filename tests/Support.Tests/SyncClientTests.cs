using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
using static Support.Tests.TestSupport;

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

            // The listener adds the address the beacon came from.
            Assert.Equal("127.0.0.1", new SyncServerBroadcastMessage(received[0]).IPAddress);
        }
    }

    /// <summary>
    /// The server and the client log to the application's folders, so these tests run with the
    /// other tests of those folders (one at a time, which also keeps the one server host free).
    /// </summary>
    [Collection("Application folders")]
    public class SyncServerClientTests : ApplicationFolders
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

        [Fact]
        public void TheClientReachesTheServerOnThisMachineAsFarAsTheCodeRuns()
        {
            int port = FreeTcpPort();
            var registry = new Registry();
            registry.Databases.Add(new Served { DatabaseId = Guid.NewGuid(), Name = "Cars" });
            var log = new LogLines();
            ServerHost.Instance.Start("http://127.0.0.1:" + port + "/", registry, log, "test");
            try
            {
                // The session request reaches the server's opensyncsession route, and its refusal
                // of a database it does not serve comes back to the user.
                Guid databaseId = Guid.NewGuid();
                var connection = new SyncServerConnection("127.0.0.1", port.ToString(), true);
                Assert.Throws<ReportDisabledException>(() => connection.AddAuthentication("2.0", databaseId));

                // Every other call reaches an action of the server (a route it does not serve would
                // answer 404, a wrong verb 405); each is refused for want of a session: the server
                // logs the missing header first, and its log file name stops on the hidden GUID
                // format (id 8457), so the answer is 500 rather than 400.
                Guid t = Guid.NewGuid(), v = Guid.NewGuid();
                var calls = new Action[] {
                    () => connection.GetAll(), () => connection.SetServerName("line"),
                    () => connection.GetRecord(t, v), () => connection.DownloadFile(t, v),
                    () => connection.UploadFile(t, v, new MemoryStream(new byte[] { 1 })),
                    () => connection.GetDatabases(), () => connection.GetSettings(), () => connection.CreateDatabase("s"),
                    () => connection.GetTable(t), () => connection.GetItem(t), () => connection.RenameTable(t, "s"),
                    () => connection.IsLocked(t), () => connection.GetField(t), () => connection.RenameField(t, "f"),
                    () => connection.GetRows(t), () => connection.GetChildRows(t, v), () => connection.GetRelatedRows(t, v),
                    () => connection.SaveLinkedData(t, v, "v") };
                foreach (var call in calls)
                {
                    var e = Assert.ThrowsAny<Exception>(call);
                    var http = Assert.IsType<HttpRequestException>(e is AggregateException ? e.InnerException : e);
                    Assert.Equal(HttpStatusCode.InternalServerError, http.StatusCode);
                }

                // Synchronising the open database with the server starts by downloading it, which
                // is refused in the same way.
                using (var temp = new TempFolder())
                using (var remote = new SyncRemoteConnection(connection))
                using (var local = new DatabaseContext(databaseId) { Store = new FileStore(temp.File("local.db"), FileStore.Mode.Append) })
                {
                    var synchroniser = new DatabaseSynchroniser(local, remote, new SyncLocation("s", "f", false, false, false, false));
                    Assert.Equal(DatabaseSynchroniser.SyncStep.DowloadRemoteIntoTemp, synchroniser.Steps[0].SyncStep);
                    var e = Assert.Throws<HttpRequestException>(() => synchroniser.Synchronise(null, (step, p) => false));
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
    }

    public class SyncLocationTests : IDisposable
    {
        readonly TempFolder temp = new TempFolder();

        public SyncLocationTests()
        {
            Directory.CreateDirectory(temp.File("local"));
            Directory.CreateDirectory(temp.File("remote"));
        }

        public void Dispose()
        {
            temp.Dispose();
        }

        string DbFile(string side)
        {
            return Path.Combine(temp.FolderPath, side, side + ".db");
        }

        class Permission : IEditPermission
        {
            public bool CanEdit { get { return false; } }
        }

        [Fact]
        public void SynchronisingWithAFolderStopsOnTheRemoteHeadersGuidFormat()
        {
            // The other database's file starts with its header command: the name (id 43601) and
            // the database id, whose GUID format is hidden (id 8457).
            File.WriteAllText(DbFile("remote"), T(43601) + "|" + Guid.NewGuid().ToString() + "\n", new UTF8Encoding(false));
            var location = new SyncLocation("  Laptop ", DbFile("remote"), false, true, false, true);
            var local = new DatabaseContext(Guid.NewGuid()) { Store = new FileStore(DbFile("local"), FileStore.Mode.Append) };
            var synchroniser = new DatabaseSynchroniser(local, location);

            // A folder is not downloaded first; only the chosen settings steps are run.
            Assert.Equal(new[] {
                DatabaseSynchroniser.SyncStep.MergeRemoteIntoLocal, DatabaseSynchroniser.SyncStep.LoadRemote,
                DatabaseSynchroniser.SyncStep.MergeLocalIntoRemote, DatabaseSynchroniser.SyncStep.SynchroniseTableSettings,
                DatabaseSynchroniser.SyncStep.SynchroniseViews, DatabaseSynchroniser.SyncStep.ReloadLocal },
                synchroniser.Steps.Select(x => x.SyncStep));

            var reported = new List<DatabaseSynchroniser.SyncStep>();
            Assert.Throws<FormatException>(() => synchroniser.Synchronise(new Permission(), (step, percent) => { reported.Add(step); return false; }));
            Assert.Equal(new[] { DatabaseSynchroniser.SyncStep.MergeRemoteIntoLocal }, reported);
            local.Dispose();
        }

        [Theory]
        [InlineData(" ", "folder")]
        [InlineData("Laptop", " ")]
        public void ALocationNeedsANameAndAPath(string name, string path)
        {
            Assert.Throws<ReportDisabledException>(() => new SyncLocation(name, path, true, true, true, true));
        }

        [Fact]
        public void ALocationNameIsTrimmedAndAtMostAHundredCharacters()
        {
            Assert.Equal("Laptop", new SyncLocation(" Laptop ", "f", true, true, true, true).Name);
            new SyncLocation(new string('x', 100), "f", true, true, true, true);
            Assert.Throws<ReportDisabledException>(() => new SyncLocation(new string('x', 101), "f", true, true, true, true));
        }

        [Fact]
        public void DatabaseSettingsAreCopiedToTheSideWithoutThemAndTheNewerDateStopsOnItsFormat()
        {
            using (var local = new FileStore(DbFile("local"), FileStore.Mode.Append))
            using (var remote = new FileStore(DbFile("remote"), FileStore.Mode.Append))
            {
                string settings = "<" + DatabaseSettingsWriter.RootElement + " />";
                using (var w = remote.OpenOutputWriter()) w.Write(settings);

                var percents = new List<int>();
                Assert.Equal(1u, new DatabaseSettingsSynchroniser(local, remote).Synchronise(p => { percents.Add(p); return false; }));
                using (var r = local.OpenInputReader()) Assert.Equal(settings, r.ReadToEnd());
                Assert.Equal(new[] { 100 }, percents);

                // Both sides without a last-saved date are equal: nothing is copied.
                Assert.Equal(0u, new DatabaseSettingsSynchroniser(local, remote).Synchronise(p => false));

                // A last-saved date is read in the settings' culture, whose name is hidden (id 3052).
                using (var w = local.OpenOutputWriter()) w.Write("<" + DatabaseSettingsWriter.RootElement + " " + DatabaseSettingsWriter.LastSavedAttribute + "=\"2026-12-13\" />");
                Assert.Throws<CultureNotFoundException>(() => new DatabaseSettingsSynchroniser(local, remote).Synchronise(p => false));
            }
        }
    }
}
