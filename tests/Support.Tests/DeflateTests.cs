using System.IO;
using System.IO.Compression;
using System.Text;
using Support;
using Xunit;

namespace Support.Tests
{
    public class DeflateTests
    {
        // Inflater reads the block type in 4 bits (fixed 1, dynamic 6) where RFC 1951 has 2 bits
        // (fixed 1, dynamic 2); the rest of a Huffman block is standard. This compresses with
        // DeflateStream into one final block and rewrites its 3 header bits into that layout.
        private static byte[] Compress(string text, out int standardType)
        {
            MemoryStream compressed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] data = Encoding.ASCII.GetBytes(text);
                deflate.Write(data, 0, data.Length);
            }
            byte[] input = compressed.ToArray();
            Assert.Equal(1, input[0] & 1);
            standardType = (input[0] >> 1) & 3;
            int header = 1 | (standardType == 1 ? 1 : 6) << 1;
            int totalBits = 5 + input.Length * 8 - 3;
            byte[] output = new byte[(totalBits + 7) / 8];
            for (int bit = 0; bit < totalBits; bit++)
            {
                int value = bit < 5 ? (header >> bit) & 1 : (input[(bit - 2) >> 3] >> ((bit - 2) & 7)) & 1;
                output[bit >> 3] |= (byte)(value << (bit & 7));
            }
            return output;
        }

        private static string Decompress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            Inflater.Decompress(new MemoryStream(data), output);
            return Encoding.ASCII.GetString(output.ToArray());
        }

        [Fact]
        public void FixedCodeBlockComesBackWhole()
        {
            string text = "Hello, hello, hello world";
            byte[] data = Compress(text, out int type);
            Assert.Equal(1, type);
            Assert.Equal(text, Decompress(data));
        }

        [Fact]
        public void DynamicCodeBlockComesBackWhole()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < 300; i++)
            {
                text.Append("row ").Append(i % 17).Append(" value ").Append(i * 7 % 101).Append(";\n");
            }
            byte[] data = Compress(text.ToString(), out int type);
            Assert.Equal(2, type);
            Assert.Equal(text.ToString(), Decompress(data));
        }

        // A stream that hands out one byte a call, as a network stream may.
        private sealed class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] data) : base(data) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, System.Math.Min(count, 1));
            }
        }

        [Fact]
        public void StoredBlockComesBackWholeFromAStreamThatGivesOneByteACall()
        {
            // Final stored block (1, then 0011 for type 3), length 5 XOR 0x4D2D, then the bytes.
            byte[] data = { 0x07, 0x28, 0x4D, (byte)'h', (byte)'e', (byte)'l', (byte)'l', (byte)'o' };
            MemoryStream output = new MemoryStream();
            Inflater.Decompress(new TrickleStream(data), output);
            Assert.Equal("hello", Encoding.ASCII.GetString(output.ToArray()));
        }

        [Fact]
        public void LengthSymbolBeyond285IsRejected()
        {
            // Final fixed block (1, then 1000 for type 1) whose first code 11000110 is symbol 286.
            Assert.Throws<InvalidDataException>(() => Decompress(new byte[] { 0x63, 0x0C }));
        }
    }
}
