/*
 * Keeps the list of sync locations. It loads the list once from the session's default file and
 * rewrites that file after each add, remove or replace. Names must be unique ignoring case and
 * surrounding spaces. The check runs before the list changes, so a rejected add or replace leaves
 * both the list and the file as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CymeNex.Sync;

namespace Support
{
    public class SyncLocationStore
    {
        private ISyncSession session;
        private System.Collections.Generic.List<CymeNex.Sync.SyncLocation> locations = new System.Collections.Generic.List<CymeNex.Sync.SyncLocation>();

        internal SyncLocationStore(ISyncSession session)
        {
            // The file is read only when the session reports HasLog; otherwise the list starts
            // empty.
            if(session.HasLog)
            {
                try
                {
                    using (System.IO.TextReader reader = session.OpenDefaultReader())
                    {
                        Support.SyncLocationsReader locationsReader = new Support.SyncLocationsReader(reader, this);
                        locationsReader.ReadSyncLocations();
                        reader.Close();
                    }
                }
                catch (System.Exception exception)
                {
                    throw new System.ApplicationException(Support.StringTable.GetString(87054), exception);
                }
            }

            // The session is stored only after loading, so any Save reached during the read writes
            // nothing.
            this.session = session;
        }

        // Operations

        public void AddLocation(CymeNex.Sync.SyncLocation location)
        {
            this.EnsureUniqueName(location);

            this.locations.Add(location);

            this.Save();
        }
        public void RemoveLocation(CymeNex.Sync.SyncLocation location)
        {
            // Removing a location that is not in the list changes nothing but still rewrites the
            // file.
            this.locations.Remove(location);

            this.Save();
        }
        public void ReplaceLocation(CymeNex.Sync.SyncLocation oldLocation, CymeNex.Sync.SyncLocation newLocation)
        {
            // The old location is excluded from the check, so a replacement that keeps the same
            // name passes.
            this.EnsureUniqueName(newLocation, oldLocation);

            this.locations.Remove(oldLocation);
            this.locations.Add(newLocation);

            this.Save();
        }

        // Properties

        public System.Collections.Generic.IReadOnlyList<CymeNex.Sync.SyncLocation> Locations
        {
            get
            {
                // Each get sorts the live list in place and returns that same list, not a copy.
                this.locations.Sort();
                return this.locations;
            }
        }

        // Helpers

        private void EnsureUniqueName(CymeNex.Sync.SyncLocation location, CymeNex.Sync.SyncLocation ignored = null)
        {
            foreach(CymeNex.Sync.SyncLocation existing in this.locations)
            {
                // Compared by reference, so only the exact instance being replaced is skipped.
                if((object)existing == (object)ignored)
                {
                    continue;
                }

                // For example, an existing " Home " and a new "HOME" both become "HOME" and the
                // new one is rejected.
                if(existing.Name.Trim().ToUpper() == location.Name.Trim().ToUpper())
                {
                    throw new Support.ReportDisabledException(Support.StringTable.GetString(87261) + existing.Name + Support.StringTable.GetString(87238));
                }
            }
        }
        private void Save()
        {
            // If there is no database associated with this store
            if(this.session == null)
            {
                return;
            }

            using (System.IO.TextWriter writer = this.session.OpenDefaultWriter())
            {
                Support.SyncLocationsWriter locationsWriter = new Support.SyncLocationsWriter(this);
                locationsWriter.Save(writer);
                writer.Close();
            }
        }
    }
}
