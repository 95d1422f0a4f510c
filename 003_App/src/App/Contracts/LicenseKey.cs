/*
 * Parses a key string of 24 hex digits into three 32-bit words and unscrambles them with two
 * TeaCipher.DecryptBlock calls. The decoded words are then exposed in two ways: MatchesPart
 * compares the first word with a hex tag, and BuildNumber returns the third. DecodeKey must run
 * first, otherwise both members see zeros.
 */
using System;
using System.Globalization;
using Support;
using UserException = Support.ReportDisabledException;

namespace App.Contracts
{
    internal class LicenseKey
    {
        private UInt32 text1;
        private UInt32 text2;
        private UInt32 text3;

        const UInt32 key1 = 0xC211F70Au;
        const UInt32 key2 = 0x084FD0C7u;
        const UInt32 key3 = 0x1DF68F9Bu;
        const UInt32 key4 = 0x5EE85B8Cu;

        public void DecodeKey(string guidText1)
        {
            // Both resource tag strings are removed before the length check, so only the remaining
            // characters count toward the required 24.
            var guidText = guidText1.Replace(Resources.GUID_TAG_06B46DA5, "").Replace(Resources.GUID_TAG_B66238C8, "");
            if (guidText.Length != 24)
            {
                throw new UserException(Resources.ERR_GUID_TOTAL_LENGTH + guidText1);
            }

            try
            {
                text1 = UInt32.Parse(guidText.Substring(0, 8), NumberStyles.HexNumber);
                text2 = UInt32.Parse(guidText.Substring(8, 8), NumberStyles.HexNumber);
                text3 = UInt32.Parse(guidText.Substring(16, 8), NumberStyles.HexNumber);
            }
            catch (FormatException)
            {
                // A parse failure becomes a user-facing exception that carries the raw input text.
                throw new UserException(Resources.ERR_GUID_PARSE_FAIL + guidText1);
            }

            UInt32 tmp0;
            UInt32 tmp1;
            UInt32 tmp2;
            tmp0 = text1;
            tmp1 = text2;
            tmp2 = text3;
            // Order matters: the second and third words are decrypted first. The third word from
            // that result is then paired with the first word in the second call.
            TeaCipher.DecryptBlock(tmp1, tmp2, out tmp1, out tmp2, key1, key2, key3, key4);
            TeaCipher.DecryptBlock(tmp0, tmp2, out tmp0, out tmp2, key1, key2, key3, key4);
            text1 = tmp0;
            text2 = tmp1;
            text3 = tmp2;
        }

        public bool MatchesPart(string mDLTag)
        {
            // The tag is parsed as hex on each call, so a tag that is not valid hex throws
            // FormatException here.
            if (text1 == UInt32.Parse(mDLTag, NumberStyles.HexNumber))
            {
                return true;
            }

            return false;
        }

        public UInt32 BuildNumber
        {
            get { return text3; }
        }
    }
}
