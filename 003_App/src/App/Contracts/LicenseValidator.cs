/*
 * A lazily created singleton that decides whether editing is permitted, based on license key
 * segments. The segments are stored in the DefaultDatabasePath option, passed through TextShifter
 * and separated by '~'. The constructor evaluates the stored segments once, and SaveKeys evaluates
 * a new list and then persists it. Each segment is decoded by LicenseKey and mapped to a flag.
 * CalculateIfAllowed turns the flags into IsValid, which also answers IEditPermission.CanEdit.
 */
using System;
using System.Collections.Generic;
using Support;
using ActivityLog = Support.LogWriter;
using UserException = Support.ReportDisabledException;

namespace App.Contracts
{
    internal class LicenseValidator : IEditPermission
    {
        private static LicenseValidator mInstance;

        private bool mIsValid;

        private readonly char[] mServerSeparator = new char[] { '~' };

        const string TAG_ALLOW = "9D42BFA1";
        const string TAG_PREVENT = "56BF1AA8";
        const string TAG_DLV1 = "9B16A8FF";

        #region Singleton

        /// <summary>
        /// Exceptions from the first evaluation are logged instead of thrown, so the instance is
        /// still created and IsValid stays false.
        /// </summary>
        private LicenseValidator()
        {
            try
            {
                var serverList = KeySegments;
                string errorMessage;
                Update(serverList, out errorMessage);
            }
            catch (Exception ex)
            {
                ActivityLog.Current.LogException(ex);
            }
        }

        public static LicenseValidator Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new LicenseValidator();
                }
                return mInstance;
            }
        }

        #endregion

        public string DisplayName
        {
            get
            {
                return "ServerList";
            }
        }

        /// <summary>
        /// After this, the next Instance access builds a fresh object and reads and evaluates the
        /// stored segments again.
        /// </summary>
        internal static void ResetInstance()
        {
            mInstance = null;
        }

        internal IReadOnlyList<string> KeySegments
        {
            get
            {
                // The stored option text goes through TextShifter and is split on '~', with empty
                // pieces dropped.
                var node = TextShifter.ShiftText(ApplicationOptions.Instance.DefaultDatabasePath);
                var servers = node.Split(mServerSeparator, StringSplitOptions.RemoveEmptyEntries);
                return servers;
            }
        }

        internal void SaveKeys(IReadOnlyList<string> serverList, out string errorText)
        {
            // Update runs first, so a malformed or unknown key throws before anything is written.
            // A key set that is well formed but not allowed is still saved.
            Update(serverList, out errorText);

            // Segments are joined with the same '~' separator that KeySegments splits on and
            // passed through TextShifter before being stored.
            var everything = TextShifter.ShiftText(String.Join(new string(mServerSeparator), serverList));
            ApplicationOptions.Instance.DefaultDatabasePath = everything;
            ApplicationOptions.Instance.Save();
        }

        public bool IsValid
        {
            get { return mIsValid; }
        }

        bool IEditPermission.CanEdit
        {
            get { return IsValid; }
        }

        private void Update(IReadOnlyList<string> serverList, out string errorText)
        {
            var tags = ParseTags(serverList);

            // mIsValid changes only after parsing succeeds. If ParseTags or CalculateIfAllowed
            // throws, the previous value stays.
            mIsValid = CalculateIfAllowed(tags);
            if (!mIsValid)
            {
                errorText = Resources.MSG_NODL_ADV;
                return;
            }

            errorText = Resources.MSG_DL_ADV;
        }

        private LicenseFlags ParseTags(IReadOnlyList<string> serverList)
        {
            LicenseFlags tags = new LicenseFlags();

            foreach (var text in serverList)
            {
                LicenseKey tag = new LicenseKey();
                tag.DecodeKey(text);

                // Each decoded key must match one of the three tags, checked in this order. Any
                // key that matches none aborts the whole list with an exception.
                if (tag.MatchesPart(TAG_ALLOW))
                {
                    tags.hasLifetime = true;
                }
                else if (tag.MatchesPart(TAG_PREVENT))
                {
                    tags.hasSubscription = true;
                }
                else if (tag.MatchesPart(TAG_DLV1))
                {
                    tags.hasExpiry = true;
                    // The build check applies only to keys with the third tag: a BuildNumber of
                    // 5868 sets hasLatestBuild, while 5867 does not.
                    if (tag.BuildNumber >= 5868u)
                    {
                        tags.hasLatestBuild = true;
                    }
                }
                else
                {
                    throw new UserException(Resources.ERR_DL_UNKNOWN_TAG_1 + text);
                }
            }

            return tags;
        }

        /// <summary>
        /// Decision order: a first-tag key, or a third-tag key with a recent build, allows at once.
        /// Otherwise a third-tag key needs a second-tag key alongside it, and either of those alone
        /// throws. An empty list or no matching flags returns false.
        /// </summary>
        private bool CalculateIfAllowed(LicenseFlags tags)
        {
            if (tags.hasLifetime)
            {
                return true;
            }

            if (tags.hasLatestBuild)
            {
                return true;
            }

            if (tags.hasExpiry)
            {
                if (tags.hasSubscription)
                {
                    return true;
                }
                else
                {
                    throw new UserException(Resources.ERR_DL_CONFLICT_1);
                }
            }
            else
            {
                if (tags.hasSubscription)
                {
                    throw new UserException(Resources.ERR_DL_NO_V1_TAG);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Flags are gathered across all segments, so repeating a key just sets the same flag
        /// again.
        /// </summary>
        private struct LicenseFlags
        {
            public bool hasLifetime;
            public bool hasExpiry;
            public bool hasLatestBuild;
            public bool hasSubscription;
        }
    }
}
