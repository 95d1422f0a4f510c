/*
 * Decides, as one shared instance, whether the stored license keys allow unlimited editing, and
 * reports this through IsValid and IEditPermission.CanEdit. The first access reads the keys from
 * the DefaultDatabasePath application option, passed through TextShifter and split on '~'. Each
 * key is decoded with KeyBlock and flagged by the product code it matches, and the flags are
 * evaluated into IsValid. ActivateKeys applies a new key list and then stores it the same way.
 * ResetInstance drops the instance so the next access reads the stored keys again.
 */
using System;
using System.Collections.Generic;

namespace Support
{
    class LicenseManager : IEditPermission
    {
        private static LicenseManager instance;

        bool isValid;

        private LicenseManager()
        {
            // Any failure while reading or checking stored keys is logged and swallowed, leaving
            // IsValid false instead of making Instance throw.
            try
            {
                var serials = StoredKeys;
                string r;
                ApplyKeys(serials, out r);
            }
            catch (Exception ex)
            {
                LogWriter.Current.LogException(ex);
            }

        }

        public static LicenseManager Instance
        {
            get
            {
                // Created on first access and reused until ResetInstance clears it.
                if (instance == null)
                {
                    instance = new LicenseManager();
                }

                return instance;
            }
        }

        public string StatusText
        {
            get
            {
                return StringTable.GetString(29968);
            }
        }

        internal static void ResetInstance()
        {
            instance = null;
        }

        internal IReadOnlyList<string> StoredKeys
        {
            get
            {
                // Keys are read back through TextShifter and split on '~', dropping empty
                // segments, in the same form ActivateKeys writes.
                return TextShifter.ShiftText(ApplicationOptions.Instance.DefaultDatabasePath).Split(KeySeparator, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        internal void ActivateKeys(IReadOnlyList<string> keys, out string message)
        {
            // If applying throws, for an unknown or malformed key, the save below is never
            // reached; keys that are merely not valid are still stored.
            ApplyKeys(keys, out message);
            var s = TextShifter.ShiftText(string.Join(new string(KeySeparator), keys));
            ApplicationOptions.Instance.DefaultDatabasePath = s;
            ApplicationOptions.Instance.Save();
        }

        private const string FirstProductCode = "9D42BFA1";
        private const string SecondProductCode = "56BF1AA8";
        private const string ThirdProductCode = "9B16A8FF";
        readonly char[] KeySeparator = new char[] { '~' }; 

        public bool IsValid
        {
            get
            {
                return isValid;
            }
        }

        /// <summary>
        /// A database linked to this manager may be edited without limits only while the stored
        /// keys are valid.
        /// </summary>
        bool IEditPermission.CanEdit
        {
            get { return IsValid; }
        }

        void ApplyKeys(IReadOnlyList<string> keys, out string message)
        {
            var r = ParseKeys(keys);
            // IsValid is updated before the message is chosen, so it reflects the last applied key
            // list even when that list fails.
            isValid = EvaluateKeys(r);
            if (!isValid)
            {
                message = StringTable.GetString(30001);
                return;
            }

            message = StringTable.GetString(30180);
        }

        struct KeyFlags
        {
            public bool Perpetual;
            public bool Subscription;
            public bool SubscriptionCurrent;
            public bool Temporary;
        }

        /// <summary>
        /// Every key must decode and match one of three string-table product codes, or the whole
        /// list is rejected with an exception naming that key. A subscription key counts as current
        /// when its decrypted checksum is at least 5868.
        /// </summary>
        KeyFlags ParseKeys(IReadOnlyList<string> keys)
        {
            var r = new KeyFlags();
            foreach (var s in keys)
            {
                var serial = new KeyBlock();
                serial.Decode(s);
                if (serial.MatchesCode(StringTable.GetString(29297)))
                {
                    r.Perpetual = true;
                }
                else if (serial.MatchesCode(StringTable.GetString(29304)))
                {
                    r.Temporary = true;
                }
                else if (serial.MatchesCode(StringTable.GetString(29295)))
                {
                    r.Subscription = true;
                    if (serial.Checksum >= 5868)
                    {
                        r.SubscriptionCurrent = true;
                    }
                }
                else
                {
                    throw new ReportDisabledException(StringTable.GetString(29206) + s);
                }
            }
            return r;
        }

        /// <summary>
        /// Checks run in order. A perpetual key or a current subscription is enough. An expired
        /// subscription is valid only together with a temporary key, and otherwise throws. A
        /// temporary key alone throws with its own message. An empty key list returns false.
        /// </summary>
        bool EvaluateKeys(KeyFlags flags)
        {
            if (flags.Perpetual)
            {
                return true;
            }

            if (flags.SubscriptionCurrent)
            {
                return true;
            }

            if (flags.Subscription)
            {
                if (flags.Temporary)
                {
                    return true;
                }
                throw new ReportDisabledException(StringTable.GetString(29221));
            }

            if (flags.Temporary)
            {
                throw new ReportDisabledException(StringTable.GetString(29350));
            }

            return false;
        }
    }
}
