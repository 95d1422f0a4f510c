/*
 * Holds a named sync target: a folder path plus four flags saying which kinds of settings to
 * exchange. It is the ISynchroniseSettings that DatabaseSynchroniser reads. The constructor trims
 * and checks its inputs, DatabaseSynchroniserRemote turns the path into a file-system remote each
 * time it is read, and locations sort by name.
 */
using System;
using System.Text;

namespace CymeNex.Sync
{
    public class SyncLocation : IComparable<SyncLocation>, Support.ISynchroniseSettings
    {
        /// <summary>
        /// Checked against the trimmed name, so surrounding spaces do not count toward the limit.
        /// </summary>
        const int MAX_SYNC_LOCATION_NAME_LENGTH = 100;
        string _name;
        string _locationFullPath;
        bool _synchroniseDatabaseSettings;
        bool _synchroniseTableSettings;
        bool _synchroniseForms;
        bool _synchroniseViews;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SyncLocation(string name, string locationFullPath, bool synchroniseDatabaseSettings, bool synchroniseTableSettings, bool synchroniseForms, bool synchroniseViews)
        {
            // Trimming happens before validation and storage, so a name of only spaces is rejected
            // as empty, and the stored values never carry surrounding whitespace. Null arguments
            // fail here with NullReferenceException.
            name = name.Trim();
            locationFullPath = locationFullPath.Trim();

            if (name.Trim() == "") throw new Support.ReportDisabledException(Support.StringTable.GetString(31437));
            // Example: a name that is 101 characters long after trimming throws, while one of
            // exactly 100 is accepted.
            if (name.Length > MAX_SYNC_LOCATION_NAME_LENGTH) throw new Support.ReportDisabledException(Support.StringTable.GetString(31466) + MAX_SYNC_LOCATION_NAME_LENGTH.ToString() + Support.StringTable.GetString(31360));
            if (locationFullPath.Trim() == "") throw new Support.ReportDisabledException(Support.StringTable.GetString(31411));

            _name = name;
            _locationFullPath = locationFullPath;
            _synchroniseDatabaseSettings = synchroniseDatabaseSettings;
            _synchroniseTableSettings = synchroniseTableSettings;
            _synchroniseForms = synchroniseForms;
            _synchroniseViews = synchroniseViews;
        }

        /// <summary>
        /// Getter.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Getter.
        /// </summary>
        public string LocationFullPath { get { return _locationFullPath; } }

        /// <summary>
        /// Getter.
        /// </summary>
        public bool SynchroniseDatabaseSettings { get { return _synchroniseDatabaseSettings; } }

        /// <summary>
        /// Getter.
        /// </summary>
        public bool SynchroniseTableSettings { get { return _synchroniseTableSettings; } }

        /// <summary>
        /// Getter.
        /// </summary>
        public bool SynchroniseForms { get { return _synchroniseForms; } }

        /// <summary>
        /// Getter.
        /// </summary>
        public bool SynchroniseViews { get { return _synchroniseViews; } }

        /// <summary>
        /// Implements IComparable.
        /// </summary>
        public int CompareTo(SyncLocation other)
        {
            // Uses string.CompareTo, which compares the trimmed names with the current culture's
            // rules.
            return this.Name.CompareTo(other.Name);
        }

        /// <summary>
        /// Support.ISynchroniseSettings.
        /// </summary>
        public Support.IExportSource DatabaseSynchroniserRemote { get { return new Support.FileSystemRemote(_name, _locationFullPath); } }
    }

}
