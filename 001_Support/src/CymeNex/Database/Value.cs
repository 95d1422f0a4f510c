/*
 * Abstract base for one field's value in a row. It exposes display, edit and sort forms plus an
 * update history, and resolves the stored value through a depth-tracked call.
 */
using CymeNex.Database;
using Support;
using System;
using System.Collections.Generic;

namespace CymeNex.Database
{
    public abstract class Value : IComparable<Value>
    {
        public abstract string DisplayValueLatest { get; }

        public abstract string EditValueLatest { get; }

        public abstract object SortValueLatest { get; }

        public abstract IEnumerable<UpdateStamp> Updates { get; }

        /// <summary>
        /// Starts resolution at depth 0 and turns ReportUnavailableException into a
        /// circular-reference marker string instead of letting it propagate.
        /// </summary>
        internal string StoredValueLatest
        {
            get
            {
                try { return GetStoredValueLatest(0); }
                catch (ReportUnavailableException) { return "*CIRCULAR REFERENCE"; }
            }
        }

        internal abstract string GetStoredValueLatest(uint callDepth);

        internal abstract string GetStoredValue(UpdateStamp update);

        public abstract int CompareTo(Value other);

        internal abstract UpdateStamp? EarliestUpdate { get; }

        internal abstract UpdateStamp? LatestUpdate { get; }
    }
}
