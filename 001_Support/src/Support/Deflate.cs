/*
 * Decompresses a block-structured, Huffman-coded bit stream into bytes. Inflater.Decompress keeps
 * calling DeflateDecoder.Read. When no block is in progress, Read parses a block header, then
 * decodes that block's data, and it stops after the block flagged as last. BitReader hands out
 * bits least-significant first; stored blocks are copied byte for byte, while coded blocks decode
 * literals and length/distance back-references through HuffmanTrees built by DeflateTables. Every
 * output byte also goes into a SlidingWindow, which back-references copy from. If the caller's
 * buffer fills in the middle of a match, the rest is kept in pendingLength and distance and
 * finished on the next Read.
 */
using System;
using System.IO;

namespace Support
{
    /// <summary>
    /// Int list backed by an array that starts at 16 slots and doubles when full; Add returns the
    /// index the value was stored at.
    /// </summary>
    internal class GrowableIntList
    {
        private int[] items;
        private int count;

        public int Count
        {
            get
            {
                return count;
            }
        }

        public int this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public GrowableIntList()
        {
            items = new int[16];
        }

        public int Add(int value)
        {
            if (count == items.Length)
            {
                int[] grown = new int[count*2];
                Array.Copy(items, 0, grown, 0, count);
                items = grown;
            }
            items[count] = value;
            return count++;
        }

        public int[] ToArray()
        {
            // Returns a new array trimmed to Count, so later Adds don't change it.
            int[] result = new int[count];
            Array.Copy(items, 0, result, 0, count);
            return result;
        }
    }

    /// <summary>
    /// Node of a binary decoding tree: an internal node picks ZeroChild or OneChild per input bit,
    /// and a leaf carries the decoded Symbol.
    /// </summary>
    internal sealed class HuffmanNode
    {
        internal bool IsLeaf;
        internal ushort Symbol;
        internal HuffmanNode ZeroChild;
        internal HuffmanNode OneChild;

        public HuffmanNode()
        {
        }
    }

    /// <summary>
    /// Pairs the literal/length tree with the distance tree used by one coded block.
    /// </summary>
    internal sealed class HuffmanTrees
    {
        internal HuffmanNode LiteralTree;
        internal HuffmanNode DistanceTree;

        public HuffmanTrees()
        {
        }
    }

    internal sealed class Inflater
    {
        /// <summary>
        /// Pumps the decoder into output in 4096-byte chunks until Read returns 0, which happens
        /// once the last block is finished; output is written to but not flushed or closed.
        /// </summary>
        public static void Decompress(Stream input, Stream output)
        {
            byte[] buffer = new byte[4096];
            DeflateDecoder decoder = new DeflateDecoder(input);
            int read;
            while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        public Inflater()
        {
        }

        internal static int NormalizeState(int state)
        {
            // Maps 30, 36 and 38 to 7, 22 and 11, and every other value to -1.
            switch (state)
            {
                case 30:
                    return 7;
                case 36:
                    return 22;
                case 38:
                    return 11;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Pull-style decoder: each Read fills as much of the caller's buffer as it can and keeps
        /// all progress (current block, remaining stored bytes, unfinished match) in fields, so the
        /// next call resumes exactly where the last one stopped.
        /// </summary>
        public sealed class DeflateDecoder
        {
            /// <summary>
            /// Block type codes as read from the 4-bit type field of each header.
            /// </summary>
            private const int StoredBlock = 3;
            private const int FixedBlock = 1;
            private const int DynamicBlock = 6;
            /// <summary>
            /// The 16-bit stored-block length field is XORed with this key to give the byte count.
            /// </summary>
            private const int StoredLengthKey = 0x4D2D;
            /// <summary>
            /// Literal/length symbols below 256 are literal bytes, 256 ends the block, and 257
            /// through 285 start a back-reference.
            /// </summary>
            private const int EndOfBlock = 256;
            private const int MaxLengthSymbol = 285;

            private BitReader reader;
            private HuffmanTrees trees;
            private bool isLastBlock;
            private int storedRemaining;
            private long blockStart;
            private long blockEnd;
            private bool finished;
            /// <summary>
            /// Bytes of the current back-reference not yet emitted because the caller's buffer
            /// filled; CopyMatch finishes them first on the next call.
            /// </summary>
            private int pendingLength;
            private bool blockDone;
            /// <summary>
            /// History of recent output that back-references copy from; its size also caps the
            /// largest accepted distance.
            /// </summary>
            private SlidingWindow window = new SlidingWindow(32769);
            /// <summary>
            /// -1 means no block is in progress, so Read must parse a header before decoding data.
            /// </summary>
            private int blockType = -1;
            /// <summary>
            /// Kept after a match starts so an unfinished match can resume in a later call.
            /// </summary>
            private int distance = -1;

            public DeflateDecoder(Stream input)
            {
                reader = new BitReader(input);
            }

            /// <summary>
            /// Loops until count bytes are produced or the stream ends: parse a header while
            /// blockType is -1, decode block data, and on a 0-byte result reset blockType so the
            /// next header is read. Returns fewer than count only at the end of the stream, and 0
            /// once finished.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0 || finished)
                {
                    return 0;
                }
                int total = 0;
                while (total < count)
                {
                    while (blockType < 0 && !finished)
                    {
                        // ReadBlockHeader returns false only after the last block has been used
                        // up, which also makes every later Read return 0.
                        finished = !ReadBlockHeader();
                    }
                    if (finished)
                    {
                        break;
                    }
                    int read = ReadBlockData(buffer, offset + total, count - total);
                    if (read > 0)
                    {
                        total += read;
                    }
                    else
                    {
                        // A block that yields nothing is used up; clearing blockType makes the
                        // next pass read the following header.
                        blockType = -1;
                    }
                }
                return total;
            }

            /// <summary>
            /// Reads a 1-bit last-block flag and a 4-bit type, then sets up state for that type: a
            /// byte count for stored blocks, the fixed trees, or trees built from tables read from
            /// the stream. Returns false without reading anything when the previous header was
            /// flagged last.
            /// </summary>
            private bool ReadBlockHeader()
            {
                if (isLastBlock)
                {
                    return false;
                }
                blockStart = reader.BitPosition;
                isLastBlock = reader.ReadBits(1) > 0;
                blockType = reader.ReadBits(4);
                if (blockType == StoredBlock)
                {
                    // Stored data starts on a byte boundary, so the unread bits of the current
                    // byte are dropped before the length is read.
                    reader.AlignToByte();
                    storedRemaining = reader.ReadBits(16) ^ StoredLengthKey;
                    trees = null;
                    blockDone = true;
                }
                else if (blockType == FixedBlock)
                {
                    storedRemaining = 0;
                    trees = DeflateTables.FixedBlockTrees;
                    blockDone = false;
                }
                else if (blockType == DynamicBlock)
                {
                    HuffmanCode[] literalLengths;
                    HuffmanCode[] distanceLengths;
                    ReadDynamicTables(reader, out literalLengths, out distanceLengths);
                    storedRemaining = 0;
                    trees = DeflateTables.BuildTrees(literalLengths, distanceLengths);
                    blockDone = false;
                }
                blockEnd = reader.BitPosition;
                return true;
            }

            /// <summary>
            /// Fills the buffer from the current block and returns the number of bytes written, or
            /// 0 when the block has nothing left. Stored blocks copy raw bytes; coded blocks first
            /// finish any pending match, then decode symbols until the buffer is full or the
            /// end-of-block symbol appears.
            /// </summary>
            private int ReadBlockData(byte[] buffer, int offset, int count)
            {
                int start = offset;
                if (blockType == StoredBlock)
                {
                    if (storedRemaining > 0)
                    {
                        int length = reader.ReadBytes(buffer, offset, Math.Min(count, storedRemaining));
                        // Raw bytes still go into the window so that later back-references can
                        // reach them.
                        window.Write(buffer, offset, length);
                        offset += length;
                        storedRemaining -= length;
                        count -= length;
                    }
                }
                else if (!blockDone)
                {
                    if (pendingLength > 0)
                    {
                        // Finishes a match cut off by the previous call before decoding new
                        // symbols, so output stays in stream order.
                        CopyMatch(buffer, ref offset, ref count);
                    }
                    while (count > 0)
                    {
                        int symbol = DecodeSymbol(reader, trees.LiteralTree);
                        // blockDone persists across calls, so after the end symbol the next call
                        // returns 0 and Read moves on to the next header.
                        blockDone = symbol == EndOfBlock;
                        if (blockDone)
                        {
                            break;
                        }
                        if (symbol < EndOfBlock)
                        {
                            buffer[offset++] = (byte)symbol;
                            window.WriteByte((byte)symbol);
                            count--;
                        }
                        else if (symbol <= MaxLengthSymbol)
                        {
                            int length = DecodeLength(reader, symbol);
                            distance = DecodeDistance(reader, trees.DistanceTree);
                            // A distance beyond the window would need bytes it no longer holds,
                            // and a distance below 1 points to no earlier byte.
                            if (distance < 1 || distance > window.WindowSize)
                            {
                                throw new InvalidDataException("Invalid back-reference distance.");
                            }
                            // The whole match length is recorded so CopyMatch can emit only what
                            // fits now and leave the rest pending.
                            pendingLength = length;
                            CopyMatch(buffer, ref offset, ref count);
                        }
                        else
                        {
                            throw new InvalidDataException("Invalid literal/length symbol.");
                        }
                    }
                }
                blockEnd = reader.BitPosition;
                return offset - start;
            }

            /// <summary>
            /// Emits up to count bytes of the pending match and advances offset, count and
            /// pendingLength. Only min(length, distance) bytes are fetched, because when distance
            /// is shorter than the match the output repeats with period distance, so the chunk is
            /// written repeatedly. Example: history ending in 'ab', distance 2, length 5 gives
            /// chunk 'ab', written as 'ab', 'ab', then 'a', for 'ababa'.
            /// </summary>
            private void CopyMatch(byte[] buffer, ref int offset, ref int count)
            {
                int length = Math.Min(pendingLength, count);
                byte[] chunk = window.CopyFromHistory(distance, Math.Min(length, distance));
                count -= length;
                pendingLength -= length;
                while (length > chunk.Length)
                {
                    Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                    offset += chunk.Length;
                    length -= chunk.Length;
                    // Each piece enters the window as it is emitted, keeping the history in step
                    // with the output for later references.
                    window.Write(chunk, 0, chunk.Length);
                }
                Array.Copy(chunk, 0, buffer, offset, length);
                offset += length;
                window.Write(chunk, 0, length);
            }

            /// <summary>
            /// Decodes and discards up to count bytes in 1024-byte steps; returns true if all were
            /// skipped or count was 0 or less, and false if the stream ended first.
            /// </summary>
            public bool SkipBytes(int count)
            {
                byte[] buffer = new byte[1024];
                int read;
                while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
                {
                    count -= read;
                }
                return count <= 0;
            }

            /// <summary>
            /// Decodes and discards everything up to the end of the last block.
            /// </summary>
            public void Drain()
            {
                byte[] buffer = new byte[1024];
                do
                {
                } while (Read(buffer, 0, 1024) > 0);
            }

            /// <summary>
            /// Walks from the root one bit per level until a leaf; a missing child or a null tree
            /// means the bits form no valid code.
            /// </summary>
            private static int DecodeSymbol(BitReader reader, HuffmanNode node)
            {
                while (node != null && !node.IsLeaf)
                {
                    node = reader.ReadBits(1) > 0 ? node.OneChild : node.ZeroChild;
                }
                if (node == null)
                {
                    throw new InvalidDataException("Invalid Huffman code.");
                }
                return node.Symbol;
            }

            /// <summary>
            /// Adds extra bits read after the symbol to the base from DeflateTables; if the table
            /// gave base 11 with 1 extra bit, the result would be 11 or 12.
            /// </summary>
            private static int DecodeLength(BitReader reader, int symbol)
            {
                int baseLength;
                int extraBits;
                DeflateTables.GetLengthBase(symbol, out baseLength, out extraBits);
                if (extraBits > 0)
                {
                    return baseLength + reader.ReadBits(extraBits);
                }
                return baseLength;
            }

            /// <summary>
            /// Decodes a distance symbol, then adds its extra bits to the table base, as
            /// DecodeLength does for lengths.
            /// </summary>
            private static int DecodeDistance(BitReader reader, HuffmanNode tree)
            {
                int symbol = DecodeSymbol(reader, tree);
                int baseDistance = DeflateTables.DistanceBases[symbol];
                int extraBits = DeflateTables.DistanceExtraBits[symbol];
                if (extraBits <= 0)
                {
                    return baseDistance;
                }
                return baseDistance + reader.ReadBits(extraBits);
            }

            /// <summary>
            /// Header counts follow the deflate layout: 257 to 288 literal codes, 1 to 32 distance
            /// codes, 4 to 19 code-length codes, the last read in the permuted order of
            /// CodeLengthOrder.
            /// </summary>
            private void ReadDynamicTables(BitReader reader, out HuffmanCode[] literalLengths, out HuffmanCode[] distanceLengths)
            {
                int literalCount = reader.ReadBits(5) + 257;
                int distanceCount = reader.ReadBits(5) + 1;
                int codeLengthCount = reader.ReadBits(4) + 4;
                int[] order = DeflateTables.CodeLengthOrder;
                // Code-length symbols the header does not list keep length 0, so they get no code
                // in the tree.
                int[] codeLengths = new int[19];
                for (int k = 0; k < codeLengthCount; k++)
                {
                    codeLengths[order[k]] = reader.ReadBits(3);
                }
                HuffmanNode codeLengthTree = DeflateTables.BuildDecodingTree(DeflateTables.CanonicalCodes(codeLengths));
                // Literal/length and distance lengths are read as one sequence, so a repeat run
                // may cross from the literal part into the distance part; the array is split
                // afterwards.
                int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
                literalLengths = new HuffmanCode[literalCount];
                for (int l = 0; l < literalCount; l++)
                {
                    literalLengths[l].Length = lengths[l];
                }
                DeflateTables.AssignCanonicalCodes(literalLengths);
                distanceLengths = new HuffmanCode[distanceCount];
                for (int m = 0; m < distanceCount; m++)
                {
                    distanceLengths[m].Length = lengths[m + literalCount];
                }
                DeflateTables.AssignCanonicalCodes(distanceLengths);
            }

            /// <summary>
            /// Expands run-length coded code lengths: 0-15 are lengths, 16 repeats the previous
            /// length 3-6 times, 17 writes 3-10 zeros and 18 writes 11-138 zeros. Example: at index
            /// 5, symbol 16 with extra bits 2 copies lengths[4] into indexes 5 to 9 and leaves
            /// index at 10.
            /// </summary>
            private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
            {
                int[] lengths = new int[count];
                int index = 0;
                while (index < count)
                {
                    int symbol = DecodeSymbol(reader, tree);
                    if (symbol < 16)
                    {
                        lengths[index] = symbol;
                    }
                    else if (symbol == 16)
                    {
                        int repeat = reader.ReadBits(2) + 3;
                        // Symbol 16 needs an earlier length to copy, and no run may extend past
                        // count.
                        if (index == 0 || index + repeat > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat.");
                        }
                        for (int i = 0; i < repeat; i++)
                        {
                            lengths[index + i] = lengths[index - 1];
                        }
                        index += repeat - 1;
                    }
                    else if (symbol == 17)
                    {
                        int zeros = reader.ReadBits(3) + 3;
                        if (index + zeros > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat.");
                        }
                        // Zero runs only advance index because the new array is already all zeros;
                        // the -1 offsets the shared index++ below.
                        index += zeros - 1;
                    }
                    else if (symbol == 18)
                    {
                        int zeros = reader.ReadBits(7) + 11;
                        if (index + zeros > count)
                        {
                            throw new InvalidDataException("Invalid code length repeat.");
                        }
                        index += zeros - 1;
                    }
                    index++;
                }
                return lengths;
            }
        }

        /// <summary>
        /// Reads bits least-significant first: bytes are loaded into bitBuffer above the
        /// still-unread bits, and bitsConsumed counts the low bits already used. BitPosition counts
        /// every bit handed out or skipped.
        /// </summary>
        private sealed class BitReader
        {
            private uint bitBuffer;
            private int bitsConsumed;
            private int bitsAvailable;
            private Stream stream;

            internal long BitPosition;

            internal BitReader(Stream input)
            {
                stream = input;
            }

            internal int ReadBits(int count)
            {
                BitPosition += count;
                // Loads whole bytes until enough unread bits are present; at end of stream
                // ReadByte returns -1, which the checked cast turns into an OverflowException.
                int missing = count - (bitsAvailable - bitsConsumed);
                while (missing > 0)
                {
                    bitBuffer |= checked((uint)stream.ReadByte()) << bitsAvailable;
                    bitsAvailable += 8;
                    missing -= 8;
                }
                // Takes the next count bits. Example: after 6 of 8 bits are used, ReadBits(4)
                // loads one byte (16 available), returns bits 6 to 9, then compacts, leaving 6
                // unread bits and bitsConsumed 0.
                int value = (int)(bitBuffer >> bitsConsumed) & ((1 << count) - 1);
                bitsConsumed += count;
                if (bitsAvailable == bitsConsumed)
                {
                    bitsAvailable = bitsConsumed = 0;
                    bitBuffer = 0U;
                    return value;
                }
                // Shifting out the used bits keeps the unread ones low, so new bytes still fit in
                // the 32-bit buffer.
                if (bitsConsumed >= 8)
                {
                    bitBuffer >>= bitsConsumed;
                    bitsAvailable -= bitsConsumed;
                    bitsConsumed = 0;
                }
                return value;
            }

            /// <summary>
            /// Bytes are loaded only as needed, so fewer than 8 bits are left unread after any
            /// ReadBits; dropping them moves to the next byte boundary, and they are counted in
            /// BitPosition.
            /// </summary>
            internal void AlignToByte()
            {
                if (bitsAvailable != bitsConsumed)
                {
                    BitPosition += bitsAvailable - bitsConsumed;
                }
                bitsAvailable = bitsConsumed = 0;
                bitBuffer = 0U;
            }

            /// <summary>
            /// Bypasses the bit buffer, so it is only valid straight after AlignToByte. Returns
            /// the number of bytes read, which a short stream read makes less than count.
            /// </summary>
            internal int ReadBytes(byte[] buffer, int offset, int count)
            {
                int read = stream.Read(buffer, offset, count);
                // Shifting left by 3 converts the bytes read into bits.
                BitPosition += read << 3;
                return read;
            }
        }

        /// <summary>
        /// Circular buffer of the last WindowSize output bytes; position is where the next byte
        /// goes, so the newest byte sits just before it.
        /// </summary>
        private sealed class SlidingWindow
        {
            private byte[] buffer;
            private int position;

            internal int WindowSize;
            internal long TotalWritten;

            internal SlidingWindow(int size)
            {
                WindowSize = size;
                buffer = new byte[size];
            }

            internal void WriteByte(byte value)
            {
                buffer[position++] = value;
                if (position >= WindowSize)
                {
                    position = 0;
                }
                TotalWritten++;
            }

            internal void Write(byte[] data, int offset, int count)
            {
                TotalWritten += count;
                // A write at least as large as the window keeps only its last WindowSize bytes,
                // laid out from index 0, so position 0 again sits just past the newest byte.
                if (count >= WindowSize)
                {
                    Array.Copy(data, offset + count - WindowSize, buffer, 0, WindowSize);
                    position = 0;
                    return;
                }
                // Writes that cross the end are split. Example: WindowSize 10, position 8, count 5
                // puts 2 bytes at 8-9 and 3 at 0-2, and position becomes 3.
                if (position + count > WindowSize)
                {
                    int first = WindowSize - position;
                    int rest = position + count - WindowSize;
                    Array.Copy(data, offset, buffer, position, first);
                    Array.Copy(data, offset + first, buffer, 0, rest);
                    position = rest;
                    return;
                }
                Array.Copy(data, offset, buffer, position, count);
                position += count;
                if (position == WindowSize)
                {
                    position = 0;
                }
            }

            /// <summary>
            /// Returns length bytes starting distance bytes before position, wrapping when the
            /// start lies in the tail. Example: WindowSize 10, position 3, distance 5, length 4
            /// reads indexes 8, 9, 0, 1. CopyMatch keeps length at most distance, so the copy never
            /// reaches past the newest byte.
            /// </summary>
            internal byte[] CopyFromHistory(int distance, int length)
            {
                byte[] result = new byte[length];
                if (position < distance)
                {
                    int tail = distance - position;
                    if (tail < length)
                    {
                        Array.Copy(buffer, WindowSize - tail, result, 0, tail);
                        Array.Copy(buffer, 0, result, tail, length - tail);
                    }
                    else
                    {
                        Array.Copy(buffer, WindowSize - tail, result, 0, length);
                    }
                }
                else
                {
                    Array.Copy(buffer, position - distance, result, 0, length);
                }
                return result;
            }
        }
    }
}
