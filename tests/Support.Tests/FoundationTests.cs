/*
 * Tests small support pieces one at a time: block decryption, licence key decoding and matching,
 * text shifting, CSV record reading and command value escaping. Each test builds its object
 * directly and asserts on the returned value or on the exception thrown. The CSV test runs its
 * reader through InCulture, because its records are split on the list separator.
 */
using System;
using System.IO;
using Support;
using Xunit;
using static Support.Tests.TestSupport;

namespace Support.Tests
{
    public class LicenceKeyDecodingTests
    {
        [Fact]
        public void TeaDecryptionUndoesTheStandardTestVector()
        {
            // TEA with an all-zero key encrypts the zero block to 41ea3a0a 94baa940.
            TeaCipher.DecryptBlock(0x41ea3a0a, 0x94baa940, out uint h, out uint l, 0, 0, 0, 0);
            Assert.Equal(0u, h);
            Assert.Equal(0u, l);
        }

        [Fact]
        public void KeyThatDecodesToAnotherCodeIsNotMatched()
        {
            var block = new KeyBlock();
            // Twenty-four zero characters make a key that Decode accepts without throwing, yet the
            // code it yields does not match "0".
            block.Decode("000000000000000000000000");
            Assert.False(block.MatchesCode("0"));
        }

        [Theory]
        [InlineData("0000000000000000000000000")]
        [InlineData("zzzzzzzz0000000000000000")]
        public void MalformedKeysAreRefused(string key)
        {
            // A 25-character key, or a 24-character key that opens with eight 'z', is refused with
            // ReportDisabledException.
            Assert.Throws<ReportDisabledException>(() => new KeyBlock().Decode(key));
        }

        [Fact]
        public void TextShiftingTwiceRestoresTheText()
        {
            Assert.Equal("p", TextShifter.ShiftText("A"));
            Assert.Equal("Key: 12-ab~\u00e9", TextShifter.ShiftText(TextShifter.ShiftText("Key: 12-ab~\u00e9")));
        }
    }

    public class CsvRecordReaderTests
    {
        [Fact]
        public void RecordsStartWithTheRowNumberAndSplitOnTheListSeparator()
        {
            var records = InCulture(() =>
            {
                // The input mixes CRLF, LF and lone CR line ends, has spaces and a tab around
                // values, and has a quoted field holding a comma, doubled quotes and a newline.
                var reader = new CsvRecordReader(new StringReader("a, b\t,c\r\nd,\"e,\"\"f\"\"\ng\"\n\rlast"));
                return new[] { reader.ReadRecord(1), reader.ReadRecord(2), reader.ReadRecord(3), reader.ReadRecord(4) };
            });
            // Padding around values is trimmed, the number passed to ReadRecord becomes the first
            // value, and ReadRecord returns null once input runs out.
            Assert.Equal(new[] { "1", "a", "b", "c" }, records[0]);
            Assert.Equal(new[] { "2", "d", "e,\"f\"\ng" }, records[1]);
            Assert.Equal(new[] { "3", "last" }, records[2]);
            Assert.Null(records[3]);
        }
    }

    public class CommandEscaperTests
    {
        [Fact]
        public void ControlCharactersWithoutEscapeAreDroppedAndTextRoundTrips()
        {
            var escaper = new CommandEscaper();
            var encoded = escaper.EncodeCommandValue("a\u0001b c");
            Assert.Equal("ab c", encoded);
            Assert.Equal("ab c", escaper.DecodeCommandValue(encoded));
        }
    }
}
