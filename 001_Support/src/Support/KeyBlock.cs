/*
 * Turns a license key string into three 32-bit values and decrypts them with TeaCipher using fixed
 * key parts. The first decrypted value is kept as the product code and the third as the checksum.
 * Decode has to run before MatchesCode or Checksum give meaningful results; until then the fields
 * hold their default values.
 */
using System;
using System.Globalization;

namespace Support
{
    class KeyBlock
    {
        uint code;
        uint middle;
        uint checksum;

        const uint KeyPart0 = 3255957258;
        const uint KeyPart1 = 139448519;
        const uint KeyPart2 = 502697883;
        const uint KeyPart3 = 1592286092;

        public void Decode(string key)
        {
            // Two string-table separators are removed first; what remains must be exactly 24 hex
            // digits, read as three groups of 8.
            var s = key.Replace(StringTable.GetString(10917), "").Replace(StringTable.GetString(3297), "");
            if (s.Length != 24)
            {
                throw new ReportDisabledException(StringTable.GetString(29451) + key);
            }

            try
            {
                code = uint.Parse(s.Substring(0, 8), NumberStyles.HexNumber);
                middle = uint.Parse(s.Substring(8, 8), NumberStyles.HexNumber);
                checksum = uint.Parse(s.Substring(16, 8), NumberStyles.HexNumber);
            }
            catch (FormatException)
            {
                throw new ReportDisabledException(StringTable.GetString(29658) + key);
            }

            var v0 = code;
            var v1 = middle;
            var v2 = checksum;

            // The second call takes the third value as produced by the first call, so the third
            // value passes through both decryptions and the two calls cannot be swapped without
            // changing the results.
            TeaCipher.DecryptBlock(v1, v2, out v1, out v2, KeyPart0, KeyPart1, KeyPart2, KeyPart3);
            TeaCipher.DecryptBlock(v0, v2, out v0, out v2, KeyPart0, KeyPart1, KeyPart2, KeyPart3);

            code = v0;
            middle = v1;
            checksum = v2;
        }

        /// <summary>
        /// The product code is parsed as hex on every call, so a non-hex code throws instead of
        /// returning false.
        /// </summary>
        public bool MatchesCode(string productCode)
        {
            if (code == uint.Parse(productCode, NumberStyles.HexNumber))
            {
                return true;
            }
            return false;
        }

        public uint Checksum
        {
            get
            {
                return checksum;
            }
        }
    }
}
