namespace Support
{
    /// <summary>
    /// Fixed tables of the deflate format (RFC 1951) and the building of decoding trees from code
    /// lengths. A HuffmanCode stands for one symbol: Length is its code length, Code its
    /// canonical code.
    /// </summary>
    internal static class DeflateTables
    {
        private static readonly int[] lengthBases = new int[]
        {
            3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
            35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
        };

        private static readonly int[] lengthExtraBits = new int[]
        {
            0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
            3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
        };

        /// <summary>
        /// Base distance of each distance symbol.
        /// </summary>
        internal static readonly int[] DistanceBases = new int[]
        {
            1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
            257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
        };

        /// <summary>
        /// Extra bits read after each distance symbol.
        /// </summary>
        internal static readonly int[] DistanceExtraBits = new int[]
        {
            0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
            7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
        };

        /// <summary>
        /// Order in which the code lengths of the code-length alphabet are stored.
        /// </summary>
        internal static readonly int[] CodeLengthOrder = new int[]
        {
            16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15
        };

        /// <summary>
        /// Trees of fixed-code blocks: literal/length 0-143 take 8 bits, 144-255 9, 256-279 7,
        /// 280-287 8; the 30 distance symbols take 5 bits.
        /// </summary>
        internal static readonly HuffmanTrees FixedBlockTrees = FixedTrees();

        private static HuffmanTrees FixedTrees()
        {
            int[] literalLengths = new int[288];
            for (int i = 0; i < 288; i++)
            {
                literalLengths[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
            }
            int[] distanceLengths = new int[30];
            for (int i = 0; i < 30; i++)
            {
                distanceLengths[i] = 5;
            }
            return BuildTrees(CanonicalCodes(literalLengths), CanonicalCodes(distanceLengths));
        }

        /// <summary>
        /// Base length and extra bits of a length symbol (257 to 285).
        /// </summary>
        internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
        {
            baseLength = lengthBases[symbol - 257];
            extraBits = lengthExtraBits[symbol - 257];
        }

        internal static HuffmanTrees BuildTrees(HuffmanCode[] literalLengths, HuffmanCode[] distanceLengths)
        {
            HuffmanTrees trees = new HuffmanTrees();
            trees.LiteralTree = BuildDecodingTree(literalLengths);
            trees.DistanceTree = BuildDecodingTree(distanceLengths);
            return trees;
        }

        /// <summary>
        /// One cursor per symbol with its length and canonical code.
        /// </summary>
        internal static HuffmanCode[] CanonicalCodes(int[] lengths)
        {
            HuffmanCode[] codes = new HuffmanCode[lengths.Length];
            for (int i = 0; i < lengths.Length; i++)
            {
                codes[i].Length = lengths[i];
            }
            AssignCanonicalCodes(codes);
            return codes;
        }

        /// <summary>
        /// Assigns canonical codes (RFC 1951 3.2.2): shorter codes come first, and codes of one
        /// length run consecutively in symbol order. Symbols of length 0 get no code.
        /// </summary>
        internal static void AssignCanonicalCodes(HuffmanCode[] codes)
        {
            int[] lengthCount = new int[16];
            for (int i = 0; i < codes.Length; i++)
            {
                lengthCount[codes[i].Length]++;
            }
            lengthCount[0] = 0;
            int[] nextCode = new int[16];
            int code = 0;
            for (int bits = 1; bits < 16; bits++)
            {
                code = (code + lengthCount[bits - 1]) << 1;
                nextCode[bits] = code;
            }
            for (int i = 0; i < codes.Length; i++)
            {
                if (codes[i].Length != 0)
                {
                    codes[i].Code = nextCode[codes[i].Length]++;
                }
            }
        }

        /// <summary>
        /// Decoding tree whose paths spell each code from its most significant bit, the order the
        /// bits arrive in.
        /// </summary>
        internal static HuffmanNode BuildDecodingTree(HuffmanCode[] codes)
        {
            HuffmanNode root = new HuffmanNode();
            for (int i = 0; i < codes.Length; i++)
            {
                HuffmanNode node = root;
                for (int bit = codes[i].Length - 1; bit >= 0; bit--)
                {
                    if (((codes[i].Code >> bit) & 1) != 0)
                    {
                        if (node.OneChild == null)
                        {
                            node.OneChild = new HuffmanNode();
                        }
                        node = node.OneChild;
                    }
                    else
                    {
                        if (node.ZeroChild == null)
                        {
                            node.ZeroChild = new HuffmanNode();
                        }
                        node = node.ZeroChild;
                    }
                }
                if (node != root)
                {
                    node.IsLeaf = true;
                    node.Symbol = (ushort)i;
                }
            }
            return root;
        }
    }
}
