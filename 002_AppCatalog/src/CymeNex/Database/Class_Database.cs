/*
 * Value is the abstract reading of one field on one entry, giving its latest display, edit, sort
 * and stored forms plus the keys of its update history. EmptyValue is one shared instance for a
 * field with no data. HistoryValue keeps every stored string in a SortedDictionary keyed by
 * UpdateKey and treats the last one as current. Conversions go through the owning FieldRecord, and
 * an EmptyReportException raised while resolving is turned into marker text or null instead of
 * being passed on.
 */
using App.Catalog;
using CymeNex.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CymeNex.Database {
	abstract class Value : IComparable<Value> {
		public abstract string DisplayValueLatest { get; }
		public abstract string EditValueLatest { get; }
		public abstract object SortValueLatest { get; }
		public abstract IEnumerable<UpdateKey> Updates { get; }
		internal abstract string GetStoredValueLatest(uint callDepth);
		internal abstract string GetStoredValue(UpdateKey update);
		public abstract int CompareTo(Value other);
		internal abstract UpdateKey? EarliestUpdate { get; }
		internal abstract UpdateKey? LatestUpdate { get; }

		/// <summary>
		/// Starts at depth zero, and an EmptyReportException becomes a fixed marker string, so
		/// callers always get text back.
		/// </summary>
		internal string StoredValueLatest {
			get {
				try {
					return GetStoredValueLatest(0);
				}
				catch (EmptyReportException) {
					return "*CIRCULAR REFERENCE";
				}
			}
		}
	}
}

namespace App.Catalog {
	/// <summary>Representerar NULL dvs. det värde som returneras för tomt fält.</summary>
	sealed class EmptyValue : Value {
		const string DisplayValueReturned = "";
		/// <summary>
		/// Created on first use; every empty field reading returns this same object.
		/// </summary>
		static EmptyValue instance;
		List<UpdateKey> EmptyUpdatesList = new List<UpdateKey>();
		EmptyValue() { }
		public static EmptyValue Instance {
			get {
				if (instance == null) {
					instance = new EmptyValue();
				}
				return instance;
			}
		}
		public override string EditValueLatest {
			get {
				return DisplayValueReturned;
			}
		}
		public override string DisplayValueLatest {
			get {
				return DisplayValueReturned;
			}
		}
		public override object SortValueLatest {
			get {
				return null;
			}
		}
		public override IEnumerable<UpdateKey> Updates {
			get {
				return EmptyUpdatesList;
			}
		}
		internal override string GetStoredValueLatest(uint callDepth) {
			return DisplayValueReturned;
		}
		internal override string GetStoredValue(UpdateKey update) {
			return DisplayValueReturned;
		}
		/// <summary>
		/// Empty equals empty. Against any other value the comparison is handed to that value and
		/// negated, so both sides agree on order; other must not be null.
		/// </summary>
		public override int CompareTo(Value other) {
			if (other is EmptyValue) {
				return 0;
			} else {
				return -other.CompareTo(this);
			}
		}

		internal override UpdateKey? EarliestUpdate {
			get {
				return null;
			}
		}

		internal override UpdateKey? LatestUpdate {
			get {
				return null;
			}
		}
	}

	sealed class HistoryValue : Value {
		readonly FieldRecord field;
		/// <summary>
		/// Stored strings by update, ordered like the record histories, so Last() is current and
		/// First() is earliest.
		/// </summary>
		readonly SortedDictionary<UpdateKey, string> storedValues = new SortedDictionary<UpdateKey, string>();
		public HistoryValue(FieldRecord f) {
			field = f;
		}
		public override string DisplayValueLatest {
			get {
				try {
					return field.ConvertToDisplay(StoredValueLatest);
				}
				catch (EmptyReportException) {
					return "* Circular reference";
				}
			}
		}
		public override string EditValueLatest {
			get {
				try {
					return field.ConvertToEdit(StoredValueLatest);
				}
				catch (EmptyReportException) {
					return "* Circular reference";
				}
			}
		}
		public override object SortValueLatest {
			get {
				try {
					return field.ConvertToSortKey(StoredValueLatest);
				}
				catch (EmptyReportException) {
					return null;
				}
			}
		}
		public override IEnumerable<UpdateKey> Updates {
			get {
				return storedValues.Keys;
			}
		}
		/// <summary>
		/// A duplicate id is ignored, so replaying an update neither changes the history nor
		/// notifies the listener again. calledByFieldId is only passed on to the listener.
		/// </summary>
		internal void AddUpdate(Guid calledByFieldId, Guid updateId, DateTime updateTimeUTC, string s) {
			if (!UpdateKey.ContainsId(updateId, storedValues.Keys)) {
				UpdateKey update = new UpdateKey(updateId, updateTimeUTC);
				storedValues.Add(update, s);
				if (field.Listener != null) {
					field.Listener.WriteNestedSet(field.Owner.Id, calledByFieldId, field.ItemId, update, s);
				}
			}
		}
		/// <summary>
		/// callDepth is not used here; an empty history gives the empty display text.
		/// </summary>
		internal override string GetStoredValueLatest(uint callDepth) {
			if (storedValues.Count == 0) {
				return EmptyValue.Instance.DisplayValueLatest;
			} else {
				return storedValues.Last().Value;
			}
		}
		/// <summary>
		/// Throws KeyNotFoundException for an update that is not in this history.
		/// </summary>
		internal override string GetStoredValue(UpdateKey update) {
			return storedValues[update];
		}
		/// <summary>
		/// Compares the latest stored strings by the owning field's rules, using the other value's
		/// stored string even when it is an EmptyValue.
		/// </summary>
		public override int CompareTo(Value other) {
			return field.Compare(StoredValueLatest, other.StoredValueLatest);
		}

		internal override UpdateKey? EarliestUpdate {
			get {
				if (storedValues.Count == 0) {
					return null;
				} else {
					KeyValuePair<UpdateKey, string> upd = storedValues.First();
					return upd.Key;
				}
			}
		}

		internal override UpdateKey? LatestUpdate {
			get {
				if (storedValues.Count == 0) {
					return null;
				} else {
					KeyValuePair<UpdateKey, string> upd = storedValues.Last();
					return upd.Key;
				}
			}
		}
	}
}
