using System;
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
    }
}
