using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using App.Catalog;
using Support;
using Xunit;

namespace Support.Tests
{
    public class SyncServerCommandLineTests
    {
        [Fact]
        public void SwitchesGiveDatabasePortsAndFirewallFlag()
        {
            var cmd = new CommandLineArgs(new[] { "/open", "db.kitbase2", "/PORT", "49051", "/BroadcastPort", "49050", "/FIREWALL" });
            Assert.Equal("db.kitbase2", cmd.DatabasePath);
            Assert.Equal(49051, cmd.PortNumber);
            Assert.Equal(49050, cmd.BroadcastPort);
            Assert.True(cmd.ConfigureFirewall);
        }

        [Theory]
        [InlineData("/PORT 1 /BROADCASTPORT 2", "/OPEN command line parameter must be supplied")]
        [InlineData("/OPEN d /PORT x /BROADCASTPORT 2", "/PORT must be followed by an integer parameter")]
        [InlineData("/OPEN d /PORT 1 /BROADCASTPORT", "/BROADCASTPORT must be followed by another parameter")]
        [InlineData("/OPEN d /PORT 1 /BROADCASTPORT 2 /X", "/X command line parameter is invalid")]
        [InlineData("/OPEN d /HELP", "Sync Server Command Line Help")]
        public void BadOrMissingSwitchIsReportedToTheUser(string line, string message)
        {
            var e = Assert.Throws<ReportDisabledException>(() => new CommandLineArgs(line.Split(' ')));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void FirewallCommandRunnerReturnsExitCodeAndKeepsOutput()
        {
            // The server runs netsh this way; here a shell stands in as the command.
            var runner = new ProcessRunner("sh", "-c \"echo rule added; echo denied >&2; exit 3\"");
            Assert.Equal(3, runner.Execute());
            Assert.StartsWith("Run sh with -c", runner.Output);
            Assert.Contains("rule added\n", runner.Output);
            Assert.EndsWith("\ndenied\n", runner.Output);
        }
    }

    [Collection("ServerHost")]
    public class SyncServerHostTests
    {
        private class LogLines : ILogSink
        {
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
            public void Write(string message) { lock (Lines) Lines.Add(message); }
        }

        private static string MakeDatabaseFile(Guid databaseId)
        {
            string folder = Path.Combine(Path.GetTempPath(), "syncserver" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Kits" + CommandFormat.DatabaseFileExtension);
            // The identifier command, the database file's first line.
            File.WriteAllText(path, StringTable.GetString(43601) + CommandFormat.FieldSeparators[0] + databaseId.ToString() + "\n");
            return path;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void FileWithoutIdentifierCommandIsNotADatabase()
        {
            string path = MakeDatabaseFile(Guid.NewGuid());
            File.WriteAllText(path, "not a database\n");
            Assert.Throws<ApplicationException>(() => new ServerRequest().OpenDatabase(path));
        }

        [Fact]
        public void InterfaceListingStopsAtTheLogFileName()
        {
            // Each network interface is written to the log, whose file name takes the hidden GUID
            // format (8457).
            Assert.Throws<FormatException>(() => new NetworkInfoReporter().GetActiveIPv4Addresses());
        }

        [Fact]
        public void ServerAnswersOverHttpUntilStopped()
        {
            Guid databaseId = Guid.NewGuid();
            var request = new ServerRequest();
            // The database file's header id is parsed with CommandFormat's GUID format, string id
            // 8457, so the made database cannot be opened and none is served.
            Assert.Throws<FormatException>(() => request.OpenDatabase(MakeDatabaseFile(databaseId)));
            Assert.Empty(request.Databases);

            string url = "http://127.0.0.1:" + FreePort() + "/";
            var log = new LogLines();
            ServerHost.Instance.Start(url, request, log, "1.0");
            try
            {
                Assert.True(ServerHost.Instance.IsRunning);
                Assert.Throws<ApplicationException>(() => ServerHost.Instance.Start(url, request, log, "1.0"));

                using (var client = new HttpClient { BaseAddress = new Uri(url + "api/") })
                {
                    // No database is served, so a session on the made database is refused in the answer.
                    var open = client.PostAsync("sync/opensyncsession", new StringContent(
                        "{\"ApplicationVersion\":\"1.0\",\"DatabaseId\":\"" + databaseId + "\"}", Encoding.UTF8, "application/json")).Result;
                    Assert.Equal(HttpStatusCode.OK, open.StatusCode);
                    string answer = open.Content.ReadAsStringAsync().Result;
                    Assert.Contains("\"IsSuccessful\":false", answer);
                    Assert.Contains(databaseId.ToString(), answer);
                    Assert.Contains(log.Lines, l => l.Contains("Sync Session Error"));

                    // An unknown session id is logged before its 403 answer; the log file's name
                    // takes the hidden GUID format (8457), so it ends as 500, as does asking for
                    // the id of a database when none is served.
                    client.DefaultRequestHeaders.Add("syncsession", Guid.NewGuid().ToString());
                    Assert.Equal(HttpStatusCode.InternalServerError, client.GetAsync("sync/downloaddatabase").Result.StatusCode);
                    Assert.Equal(HttpStatusCode.InternalServerError, client.GetAsync("syncserver/getdatabaseid").Result.StatusCode);
                }
            }
            finally
            {
                ServerHost.Instance.Stop(log);
            }
            Assert.False(ServerHost.Instance.IsRunning);
            using (var client = new HttpClient())
            {
                Assert.ThrowsAny<Exception>(() => client.GetAsync(url + "api/syncserver/getdatabaseid").Result);
            }
        }
    }
}
