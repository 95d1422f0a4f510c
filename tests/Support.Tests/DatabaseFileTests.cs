using System;
using System.Collections.Generic;
using System.Globalization;
using Support;
using Xunit;

namespace Support.Tests
{
    public class CommandLineTests
    {
        static string T(int id) { return StringTable.GetString(id); }

        class CapturingWriter : CommandWriter
        {
            public readonly List<string> Lines = new List<string>();
            protected override void WriteCommand(string txt) { Lines.Add(txt); }
        }

        [Fact]
        public void ACommandStopsOnTheFileCultureBeforeItsLineIsWritten()
        {
            // Every command formats its ids in the file's culture, whose name is hidden (id 3052).
            var writer = new CapturingWriter();
            Assert.Throws<CultureNotFoundException>(() => writer.WriteDatabaseId(Guid.NewGuid()));
            Assert.Throws<CultureNotFoundException>(() => writer.WriteRowFlagSet(Guid.NewGuid(), Guid.NewGuid(), new UpdateStamp(Guid.NewGuid(), DateTime.UtcNow), true));
            Assert.Empty(writer.Lines);
        }

        [Fact]
        public void FlagsRoundTripAndOtherTextReadsAsFalse()
        {
            Assert.Equal(T(2762), CommandFormat.FormatBool(true));
            Assert.True(CommandFormat.ParseBool(CommandFormat.FormatBool(true)));
            Assert.False(CommandFormat.ParseBool(CommandFormat.FormatBool(false)));
            Assert.False(CommandFormat.ParseBool("1"));
        }

        [Fact]
        public void AnIdStopsOnTheHiddenGuidFormat()
        {
            // The GUID format of the file is a hidden string (id 8457).
            Assert.Throws<FormatException>(() => CommandFormat.ParseGuid(Guid.NewGuid().ToString()));
        }
    }

    public class MessageLogTests
    {
        [Fact]
        public void AnErrorLineSetsTheFlagUntilTheLogIsCleared()
        {
            var log = new MessageLog();
            log.AppendLine("a");
            Assert.False(log.HasErrors);
            log.AppendError("b");
            Assert.True(log.HasErrors);
            Assert.Equal("a" + StringTable.GetString(16094) + StringTable.GetString(16562) + "b" + StringTable.GetString(16094), log.LogText);
            log.Clear();
            Assert.False(log.HasErrors);
            Assert.Equal("", log.LogText);
        }
    }
}
