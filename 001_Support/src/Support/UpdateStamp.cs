/*
 * Identifies one update by id and UTC time, and orders updates by time, so the histories keyed by
 * it put the latest update last.
 */
using System;
using System.Collections.Generic;

namespace Support
{
    public struct UpdateStamp : IComparable<UpdateStamp>
    {
        private Guid _updateId;
        private DateTime _updateDateTime;

        /// <summary>
        /// Rejects any non-UTC DateTime and an empty id, so every stored stamp is comparable on one
        /// clock.
        /// </summary>
        internal UpdateStamp(Guid updateId, DateTime updateDateTime)
        {
            if (updateDateTime.Kind != DateTimeKind.Utc) { throw new ApplicationException("Update Moment is not in UTC form"); }
            if (updateId == default(Guid)) { throw new ApplicationException("Update GUID is an empty GUID"); }
            _updateId = updateId;
            _updateDateTime = updateDateTime;
        }

        /// <summary>
        /// A linear scan by id only, ignoring time, which is how Apply* methods detect an update
        /// they have already applied.
        /// </summary>
        internal static bool ContainsId(Guid updateId, IEnumerable<UpdateStamp> existingUpdateObjects)
        {
            foreach (UpdateStamp singleUpdate in existingUpdateObjects) { if (singleUpdate.Id == updateId) { return true; } }
            return false;
        }

        public Guid Id => _updateId;
        public DateTime Timestamp => _updateDateTime;

        /// <summary>
        /// Orders by timestamp and breaks ties by id, so two updates at the same instant with
        /// different ids are still distinct keys.
        /// </summary>
        public int CompareTo(UpdateStamp other)
        {
            if (Timestamp == other.Timestamp)
            { return Id.CompareTo(other.Id); }
            else
            { return Timestamp.CompareTo(other.Timestamp); }
        }
    }
}
