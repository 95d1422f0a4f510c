/*
 * Keeps one record definition in memory: its fields, its entries, and a name and an enabled flag
 * that are stored as timestamped update histories instead of single values. Public methods that
 * change state check their input and require the session's store. They then call the internal
 * Ensure and Add*Update methods, which also accept existing ids and skip the store write when no
 * store is attached. Each history is a SortedDictionary keyed by UpdateKey, which orders by UTC
 * time and then by id, so the current value is the last entry. FieldValues keeps per-entry field
 * values the same way through HistoryValue.
 */
using CymeNex.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Catalog {
	class Record {
		/// <summary>
		/// Length limit checked by ValidateName; a name of exactly 100 characters passes.
		/// </summary>
		const int MaxNameLength = 100;
		/// <summary>
		/// Entry cap that AddItem enforces unless the session reports parent changes.
		/// </summary>
		const int UnlicensedItemLimit = 30;
		readonly Guid id;
		readonly DataSession database;
		/// <summary>
		/// Created on first use by Proxy and cached after that.
		/// </summary>
		EntryRepository proxy;
		readonly Dictionary<Guid, FieldRecord> fields = new Dictionary<Guid, FieldRecord>();
		readonly Dictionary<Guid, RecordEntry> items = new Dictionary<Guid, RecordEntry>();
		/// <summary>
		/// Name history ordered by UpdateKey, so Last() is the newest update; updates with equal
		/// times are ordered by update id.
		/// </summary>
		readonly SortedDictionary<UpdateKey, string> names = new SortedDictionary<UpdateKey, string>();
		/// <summary>
		/// Enabled history with the same ordering as names; an empty history reads as disabled.
		/// </summary>
		readonly SortedDictionary<UpdateKey, bool> enabledValues = new SortedDictionary<UpdateKey, bool>();
		/// <summary>
		/// An empty id is rejected before anything is stored, and the store is told about the
		/// record only if one is attached, so a record can be built with no store.
		/// </summary>
		internal Record(DataSession session, Guid recordId) {
			if (recordId == Guid.Empty) {
				throw new ApplicationException(ResourceStrings.dgw(60330));
			}
			database = session;
			id = recordId;
			if (Engine != null) {
				Engine.WriteRecordCreate(recordId);
			}
		}
		public Guid Id {
			get {
				return id;
			}
		}
		public DataSession Database {
			get {
				return database;
			}
		}
		/// <summary>
		/// Computed on every read by asking the session; nothing is cached here.
		/// </summary>
		public IReadOnlyList<ValueLink> References {
			get {
				return database.FindReferences(this);
			}
		}
		/// <summary>
		/// The store check runs only on first access, and the repository created then is returned
		/// from then on.
		/// </summary>
		public EntryRepository Proxy {
			get {
				if (proxy == null) {
					if (database.Store == null) {
						throw new ApplicationException(ResourceStrings.dgw(60360));
					}
					proxy = new EntryRepository(this);
				}
				return proxy;
			}
		}
		/// <summary>
		/// All validation runs before the field is created, so a rejected name or text adds no
		/// field. The new field gets a fresh Guid, then its type link, value and sort value are set
		/// in that order.
		/// </summary>
		public FieldRecord AddField(FieldType type, string name, string text) {
			if (Engine == null) {
				throw new ApplicationException(ResourceStrings.dgw(60191));
			}
			if (type == null) {
				throw new ApplicationException(ResourceStrings.dgw(60247));
			}
			FieldRecord.ValidateName(this, Guid.Empty, name);
			FieldRecord.ValidateText(this, Guid.Empty, text);
			FieldRecord field = EnsureField(Guid.NewGuid());
			field.SetLink(type);
			field.SetValue(name);
			field.SetSortValue(text);
			return field;
		}
		/// <summary>
		/// Returns an existing field unchanged without writing to the store again; only a newly
		/// created field is reported to the store through WriteViewRemove, and only when a store is
		/// attached.
		/// </summary>
		internal FieldRecord EnsureField(Guid fieldId) {
			if (fields.ContainsKey(fieldId)) {
				return fields[fieldId];
			}
			FieldRecord field = new FieldRecord(this, fieldId);
			fields.Add(fieldId, field);
			if (Engine != null) {
				database.Store.WriteViewRemove(Id, field.ItemId);
			}
			return field;
		}
		public RecordEntry AddItem() {
			if (Engine == null) {
				throw new ApplicationException(ResourceStrings.dgw(60043));
			}
			// The check uses >=, so exactly 30 entries are allowed. Example: with 30 entries and
			// no parent changes, the 31st call throws.
			if (!database.HasParentChanges && items.Count >= UnlicensedItemLimit) {
				throw new UnlicensedException(ResourceStrings.dgw(60101) + UnlicensedItemLimit.ToString() + ResourceStrings.dgw(60154));
			}
			return EnsureItem(Guid.NewGuid());
		}
		/// <summary>
		/// Same pattern as EnsureField: an existing id returns the stored entry, and only a new
		/// entry is written to the store, when one exists.
		/// </summary>
		internal RecordEntry EnsureItem(Guid itemId) {
			if (items.ContainsKey(itemId)) {
				return items[itemId];
			}
			RecordEntry item = new RecordEntry(this, itemId);
			items.Add(itemId, item);
			if (Engine != null) {
				Engine.WriteItemRemove(id, itemId);
			}
			return item;
		}
		/// <summary>
		/// Static and keyed by id, so a name can be checked against the session without a Record
		/// instance. Pass the record's own id to skip it, or Guid.Empty to compare against every
		/// record. Checks run in this order: too long, blank after trimming, then a
		/// case-insensitive clash with another record's current name. A null name throws at the
		/// Length access.
		/// </summary>
		internal static void ValidateName(DataSession session, Guid recordId, string name) {
			if (name.Length > MaxNameLength) {
				throw new UnlicensedException(ResourceStrings.dgw(59904));
			}
			if (name.Trim() == "") {
				throw new UnlicensedException(ResourceStrings.dgw(53958));
			}
			foreach (IdentifiedName entry in session.ListRecords()) {
				// Example: renaming to "orders" fails if another record is called "Orders", but a
				// record can change only the casing of its own name because its own id is skipped.
				if (entry.Id != recordId && session.GetRecord(entry.Id).Name.ToUpper() == name.ToUpper()) {
					throw new UnlicensedException(ResourceStrings.dgw(59959));
				}
			}
		}
		/// <summary>
		/// An unchanged name returns before the store check, so that call succeeds even without a
		/// store. A real change adds a new update with a fresh id and the current UTC time and
		/// leaves earlier names in the history.
		/// </summary>
		public void SetName(string name) {
			if (name == Name) {
				return;
			}
			if (Engine == null) {
				throw new ApplicationException(ResourceStrings.dgw(58753));
			}
			ValidateName(database, Id, name);
			AddNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
		}
		/// <summary>
		/// An update whose id is already present is ignored, which also keeps SortedDictionary.Add
		/// from throwing on an equal key. The store is written only for updates that are actually
		/// added. ContainsId scans the whole history.
		/// </summary>
		internal void AddNameUpdate(Guid updateId, DateTime updateTimeUTC, string name) {
			if (!UpdateKey.ContainsId(updateId, names.Keys)) {
				UpdateKey update = new UpdateKey(updateId, updateTimeUTC);
				names.Add(update, name);
				if (Engine != null) {
					Engine.WriteFieldSetName(id, update, name);
				}
			}
		}
		internal int NameUpdateCount {
			get {
				return names.Count;
			}
		}
		/// <summary>
		/// Follows the same order as SetName: an unchanged value returns early, then the store is
		/// required, then a fresh timestamped update is added.
		/// </summary>
		public void SetEnabled(bool enabled) {
			if (enabled == Enabled) {
				return;
			}
			if (Engine == null) {
				throw new ApplicationException(ResourceStrings.dgw(58819));
			}
			AddEnabledUpdate(Guid.NewGuid(), DateTime.UtcNow, enabled);
		}
		/// <summary>
		/// Uses the same duplicate-id rule as AddNameUpdate.
		/// </summary>
		internal void AddEnabledUpdate(Guid updateId, DateTime updateTimeUTC, bool enabled) {
			if (!UpdateKey.ContainsId(updateId, enabledValues.Keys)) {
				UpdateKey update = new UpdateKey(updateId, updateTimeUTC);
				enabledValues.Add(update, enabled);
				if (Engine != null) {
					Engine.WriteFieldSetFlag(id, update, enabled);
				}
			}
		}
		internal int EnabledUpdateCount {
			get {
				return enabledValues.Count;
			}
		}
		internal IEnumerable<FieldRecord> Fields {
			get {
				return fields.Values;
			}
		}
		public IReadOnlyList<IdentifiedName> GetFieldList() {
			return BuildFieldList(Guid.Empty, false);
		}
		/// <summary>
		/// Flagged fields are left out, except the one named by includeFieldId, which is listed
		/// whatever its flag. With addEmpty, a Guid.Empty entry with empty text is added before
		/// sorting, so its position depends on how IdentifiedName orders.
		/// </summary>
		internal IReadOnlyList<IdentifiedName> BuildFieldList(Guid includeFieldId, bool addEmpty = false) {
			List<IdentifiedName> list = new List<IdentifiedName>();
			if (addEmpty) {
				list.Add(new IdentifiedName(Guid.Empty, ""));
			}
			foreach (Guid fieldId in fields.Keys) {
				if (!fields[fieldId].CurrentFlag || includeFieldId == fieldId) {
					list.Add(new IdentifiedName(fieldId, fields[fieldId].DisplayName));
				}
			}
			list.Sort();
			return list;
		}
		internal IReadOnlyList<IdentifiedName> GetLinkCandidates(Guid includeFieldId) {
			List<IdentifiedName> list = new List<IdentifiedName>();
			foreach (Guid fieldId in fields.Keys) {
				// Only unflagged fields whose current type is OptionedFieldType or a subclass
				// qualify; includeFieldId is added regardless of its type or flag.
				if ((fields[fieldId].CurrentLink is OptionedFieldType && !fields[fieldId].CurrentFlag) || includeFieldId == fieldId) {
					list.Add(new IdentifiedName(fieldId, fields[fieldId].DisplayName));
				}
			}
			list.Sort();
			return list;
		}
		/// <summary>
		/// With includeFlagged true every field is returned; the list is sorted by FieldRecord's
		/// own ordering.
		/// </summary>
		public IReadOnlyList<FieldRecord> GetFields(bool includeFlagged) {
			List<FieldRecord> list = new List<FieldRecord>();
			foreach (Guid fieldId in fields.Keys) {
				if (!fields[fieldId].CurrentFlag || includeFlagged) {
					list.Add(fields[fieldId]);
				}
			}
			list.Sort();
			return list;
		}
		public bool HasField(Guid fieldId) {
			return fields.ContainsKey(fieldId);
		}
		public FieldRecord GetField(Guid fieldId) {
			if (!fields.ContainsKey(fieldId)) {
				throw new ApplicationException(ResourceStrings.dgw(54120) + fieldId.ToString() + ResourceStrings.dgw(58637) + Id.ToString());
			}
			return fields[fieldId];
		}
		/// <summary>
		/// Uses is, so subclasses of T match. GetFieldOfType returns the first match in dictionary
		/// order and throws when there is none.
		/// </summary>
		internal bool HasFieldOfType<T>() where T : FieldType {
			foreach (FieldRecord field in fields.Values) {
				if (field.CurrentLink is T) {
					return true;
				}
			}
			return false;
		}
		internal FieldRecord GetFieldOfType<T>() where T : FieldType {
			foreach (FieldRecord field in fields.Values) {
				if (field.CurrentLink is T) {
					return field;
				}
			}
			throw new ApplicationException(ResourceStrings.dgw(58663) + typeof(T).Name + ResourceStrings.dgw(58637) + Id.ToString());
		}
		/// <summary>
		/// A field qualifies if any of its flag bits overlaps flags. The list is built from
		/// GetFields(true), so it keeps that sorted order without sorting again; flagged fields are
		/// filtered out here instead, except includeFieldId.
		/// </summary>
		internal IReadOnlyList<IdentifiedName> GetFieldsByFlags(AccessFlags flags, Guid includeFieldId) {
			List<IdentifiedName> list = new List<IdentifiedName>();
			foreach (FieldRecord field in GetFields(true)) {
				if (((field.CurrentLink.FieldFlags & flags) != 0 && !field.CurrentFlag) || field.ItemId == includeFieldId) {
					list.Add(new IdentifiedName(field.ItemId, field.DisplayName));
				}
			}
			return list;
		}
		internal IReadOnlyList<IdentifiedName> GetPlainFields(Guid includeFieldId) {
			List<IdentifiedName> list = new List<IdentifiedName>();
			foreach (FieldRecord field in GetFields(true)) {
				// A plain field is one whose FieldFlags has no bits set.
				if ((field.CurrentLink.FieldFlags == 0 && !field.CurrentFlag) || field.ItemId == includeFieldId) {
					list.Add(new IdentifiedName(field.ItemId, field.DisplayName));
				}
			}
			return list;
		}
		internal IReadOnlyList<IdentifiedName> GetFieldsOfType(Type type, Guid includeFieldId) {
			List<IdentifiedName> list = new List<IdentifiedName>();
			foreach (FieldRecord field in GetFields(true)) {
				// Unlike HasFieldOfType, this needs an exact runtime type match, so subclasses of
				// type are left out.
				if ((field.CurrentLink.GetType() == type && !field.CurrentFlag) || field.ItemId == includeFieldId) {
					list.Add(new IdentifiedName(field.ItemId, field.DisplayName));
				}
			}
			return list;
		}
		public int ItemCount {
			get {
				return items.Count;
			}
		}
		public IEnumerable<RecordEntry> Items {
			get {
				return items.Values;
			}
		}
		public bool HasItem(Guid itemId) {
			return items.ContainsKey(itemId);
		}
		public RecordEntry GetItem(Guid itemId) {
			if (!items.ContainsKey(itemId)) {
				throw new ApplicationException(ResourceStrings.dgw(58672) + itemId.ToString() + ResourceStrings.dgw(58637) + Id.ToString());
			}
			return items[itemId];
		}
		public string Name {
			get {
				// With no name updates, a fixed resource text is returned instead of null.
				if (names.Count == 0) {
					return ResourceStrings.dgw(60482);
				}
				return names.Last().Value;
			}
		}
		public string DisplayName {
			get {
				string name = Name;
				// When the session counts more than one record with this name, the record id is
				// added between two resource texts, so records with the same name display
				// differently.
				if (database.CountByName(name) > 1) {
					name = name + ResourceStrings.dgw(60488) + id.ToString() + ResourceStrings.dgw(36198);
				}
				return name;
			}
		}
		public bool Enabled {
			get {
				if (enabledValues.Count == 0) {
					return false;
				}
				return enabledValues.Last().Value;
			}
		}
		/// <summary>
		/// Counts fields whose current value equals name exactly, with case counted; returns zero
		/// when none match.
		/// </summary>
		internal uint CountByName(string name) {
			uint count = 0;
			foreach (Guid fieldId in fields.Keys) {
				if (name == fields[fieldId].CurrentValue) {
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// The text is upper-cased and trimmed, and each entry's converted edit value is normalised
		/// the same way before comparing. The except entry is skipped by reference, and flagged
		/// entries are ignored. Example: for text " abc ", entries whose values read "ABC" and "Abc
		/// " both count, giving 2.
		/// </summary>
		internal uint CountDuplicates(FieldRecord field, RecordEntry except, string text) {
			text = text.ToUpper().Trim();
			uint count = 0;
			foreach (RecordEntry entry in Items) {
				if (!ReferenceEquals(entry, except) && !entry.Flag && field.ConvertToEdit(entry.Values[field.ItemId].EditValueLatest).ToUpper().Trim() == text) {
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// The session's store. When it is null, the internal paths skip their writes and the
		/// public methods that change state throw.
		/// </summary>
		internal IRepositorySession Engine {
			get {
				return database.Store;
			}
		}
	}

	/// <summary>
	/// Identifies one update in a history and orders it by UTC timestamp first, then by id to break
	/// ties, so two updates at the same instant still sort the same way every time.
	/// </summary>
	struct UpdateKey : IComparable<UpdateKey> {
		Guid id;
		DateTime timestamp;
		internal UpdateKey(Guid updateId, DateTime updateTimeUTC) {
			// Only UTC times are accepted, so all timestamps compare on one clock; Local or
			// Unspecified kinds throw.
			if (updateTimeUTC.Kind != DateTimeKind.Utc) {
				throw new ApplicationException(ResourceStrings.dgw(58682));
			}
			if (updateId == Guid.Empty) {
				throw new ApplicationException(ResourceStrings.dgw(58735));
			}
			id = updateId;
			timestamp = updateTimeUTC;
		}
		/// <summary>
		/// Matches on id only, so an update with a known id but a different time still counts as
		/// present.
		/// </summary>
		internal static bool ContainsId(Guid updateId, IEnumerable<UpdateKey> keys) {
			foreach (UpdateKey key in keys) {
				if (key.Id == updateId) {
					return true;
				}
			}
			return false;
		}
		public Guid Id {
			get {
				return id;
			}
		}
		public DateTime Timestamp {
			get {
				return timestamp;
			}
		}
		public int CompareTo(UpdateKey other) {
			if (Timestamp == other.Timestamp) {
				return Id.CompareTo(other.Id);
			}
			return Timestamp.CompareTo(other.Timestamp);
		}
	}

	/// <summary>
	/// Per-entry field values keyed by field id; only SetValue adds to the map.
	/// </summary>
	sealed class FieldValues {
		readonly RecordEntry record;
		internal FieldValues(RecordEntry r) {
			record = r;
		}
		readonly Dictionary<Guid, Value> values = new Dictionary<Guid, Value>();
		/// <summary>
		/// A field with a text link gives a new FormattedValue on every read and ignores any stored
		/// history. Otherwise the stored HistoryValue is returned, or the shared EmptyValue when
		/// the field was never set.
		/// </summary>
		public Value this[Guid fieldId] {
			get {
				FieldRecord field = record.Table.GetField(fieldId);
				if (field.HasTextLink) {
					return new FormattedValue(record, field.TextLink);
				}
				if (values.Keys.Contains(fieldId)) {
					return values[fieldId];
				}
				return EmptyValue.Instance;
			}
		}
		/// <summary>
		/// The HistoryValue is created on the first write for a field. The cast below holds because
		/// this method is the only place values are added. The field's current type is notified
		/// after every call, even when the update id was already present and nothing was added.
		/// </summary>
		internal void SetValue(Guid calledByFieldId, FieldRecord field, Guid updateId, DateTime updateTimeUTC, string s) {
			if (!values.Keys.Contains(field.ItemId)) {
				values.Add(field.ItemId, new HistoryValue(field));
			}
			((HistoryValue)values[field.ItemId]).AddUpdate(calledByFieldId, updateId, updateTimeUTC, s);
			field.CurrentLink.OnValueChanged();
		}
	}
}
