/*
 * Exercises the sync server's start-up pieces: how `CommandLineArgs` turns switches into a
 * database path, two ports and a firewall flag, or reports a bad line to the user; how
 * `ProcessRunner` runs a command and gathers its exit code and output; and how the single
 * `ServerHost` instance starts once and stops. The host test shares the application-folders
 * collection, so it never runs alongside another test that starts the host.
 */
using System;
using System.Net.Http;
using App.Catalog;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class SyncServerCommandLineTests
    {
        [Fact]
        public void SwitchesGiveDatabasePortsAndFirewallFlag()
        {
            // Switch names match whatever their case, so "/open", "/PORT" and "/BroadcastPort" all
            // parse, and each value switch takes the argument that follows it.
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
            // The line is split on single spaces, so "/PORT x" gives "x" as the port's argument;
            // both the errors and the help text arrive as the exception's message.
            var e = Assert.Throws<ReportDisabledException>(() => new CommandLineArgs(line.Split(' ')));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void FirewallCommandRunnerReturnsExitCodeAndKeepsOutput()
        {
            // The server runs netsh this way; here a shell stands in as the command.
            var runner = new ProcessRunner("sh", "-c \"echo rule added; echo denied >&2; exit 3\"");
            // The exit code is the shell's own: "exit 3" gives 3.
            Assert.Equal(3, runner.Execute());
            // The output starts with a line naming the command and its arguments; here the error
            // text comes after the standard output, at its end.
            Assert.StartsWith("Run sh with -c", runner.Output);
            Assert.Contains("rule added\n", runner.Output);
            Assert.EndsWith("\ndenied\n", runner.Output);
            // Error text larger than the pipe's buffer, written before the output ends, is read
            // while the output is.
            var flood = new ProcessRunner("sh", "-c \"yes denied | head -c 200000 >&2; echo rule added\"");
            // Running on a task lets a hang fail the test after 20 seconds instead of blocking the
            // whole run.
            var run = System.Threading.Tasks.Task.Run(() => flood.Execute());
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the runner waits on a full error pipe");
            Assert.Contains("rule added\n", flood.Output);
        }
    }

    /// <summary>
    /// The server logs to the application's folders, so these tests run with the other tests of
    /// those folders (one at a time, which also keeps the one server host free).
    /// </summary>
    [Collection("Application folders")]
    public class SyncServerHostTests : ApplicationFolders
    {
        [Fact]
        public void ServerRunsOnceUntilStopped()
        {
            string url = "http://127.0.0.1:" + FreeTcpPort() + "/";
            var request = new ServerRequest();
            var log = new LogLines();
            ServerHost.Instance.Start(url, request, log, "1.0");
            try
            {
                Assert.True(ServerHost.Instance.IsRunning);
                // The host is one shared instance, and a second Start while it runs throws.
                Assert.Throws<ApplicationException>(() => ServerHost.Instance.Start(url, request, log, "1.0"));
            }
            finally
            {
                ServerHost.Instance.Stop(log);
            }
            Assert.False(ServerHost.Instance.IsRunning);
            using (var client = new HttpClient())
            {
                // After Stop nothing answers at the address, so the request fails; ThrowsAny also
                // accepts the AggregateException that .Result wraps around it.
                Assert.ThrowsAny<Exception>(() => client.GetAsync(url + "api/syncserver/getdatabaseid").Result);
            }
        }
    }
}
