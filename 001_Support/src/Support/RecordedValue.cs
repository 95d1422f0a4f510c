/*
 * Keeps every stored string written for one field of one row, keyed by update stamp. Display, edit
 * and sort values all format or parse the latest string through the owning field, and they replace
 * a depth overflow with fixed text or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CymeNex.Database;

namespace Support
{
	internal class RecordedValue : Value
	{
		Field field;
		/// <summary>
		/// SortedDictionary orders keys by UpdateStamp's comparison, and First() and Last() rely on
		/// that order to give the earliest and latest update.
		/// </summary>
		SortedDictionary<UpdateStamp, string> storedValues = new SortedDictionary<UpdateStamp, string>();

		public RecordedValue(Field field) { this.field = field; }

		public override string DisplayValueLatest
		{
			get
			{
				try { return this.field.FormatStoredValue(StoredValueLatest); } catch (ReportUnavailableException) { return StringTable.GetString(48713); }
			}
		}

		public override string EditValueLatest
		{
			get
			{
				try { return this.field.FormatDisplayValue(StoredValueLatest); } catch (ReportUnavailableException) { return StringTable.GetString(48713); }
			}
		}

		public override object SortValueLatest
		{
			get
			{
				try { return this.field.ParseStoredValue(StoredValueLatest); } catch (ReportUnavailableException) { return null; }
			}
		}

		public override IEnumerable<UpdateStamp> Updates
		{
			get { return storedValues.Keys; }
		}

		internal void AddUpdate(Guid rowId, Guid updateId, DateTime updateTime, string storedValue)
		{
			// An update id that is already present is ignored entirely: no new entry is added and
			// nothing is written to persistence.
			if (!UpdateStamp.ContainsId(updateId, storedValues.Keys))
			{
				var update = new UpdateStamp(updateId, updateTime); storedValues.Add(update, storedValue);
				// Written only for a newly added update, and only when the field has a persistence
				// target.
				if (field.Persistence != null) { field.Persistence.WriteAttachmentTextSet(field.ParentTable.Id, rowId, field.Id, update, storedValue); }
			}
		}

		/// <summary>
		/// With no updates, the latest stored value is an empty string, the same as EmptyValue
		/// returns.
		/// </summary>
		internal override string GetStoredValueLatest(uint callDepth) { return (storedValues.Count == 0) ? "" : storedValues.Last().Value; }
		/// <summary>
		/// The stamp must be one of Updates, because the dictionary indexer throws
		/// KeyNotFoundException otherwise.
		/// </summary>
		internal override string GetStoredValue(UpdateStamp update) { return storedValues[update]; }
		public override int CompareTo(Value other) { return field.Compare(StoredValueLatest, other.StoredValueLatest); }

		internal override UpdateStamp? EarliestUpdate { get { return (storedValues.Count == 0) ? (UpdateStamp?)null : storedValues.First().Key; } }
		internal override UpdateStamp? LatestUpdate { get { return (storedValues.Count == 0) ? (UpdateStamp?)null : storedValues.Last().Key; } }
	}
}
