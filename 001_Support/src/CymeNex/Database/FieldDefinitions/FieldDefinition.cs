/*
 * Defines the base type for field value kinds. Each kind stores its values as strings and supplies
 * parsing, formatting, comparison, conversion to storage and editor creation for them. Recursive
 * members take a callDepth, and IncrementAndCheckCallDepth adds one to it and throws
 * ReportUnavailableException once it exceeds 100. Wrapper methods start the depth at 0, and some
 * of them catch that exception and return a fallback instead. The typed parse and format hooks
 * default to failing results, so a kind overrides only the conversions it supports.
 */
using Support;
using CymeNex.DataEntry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;

namespace CymeNex.Database.FieldDefinitions
{
	/// <summary>
	/// Subclasses are identified by FieldDefinitionTypeId. Two instances describe the same
	/// definition only when IsSameDefinition also finds identical parameter pairs.
	/// </summary>
	public abstract class FieldDefinition
	{
		const string InvalidPrefix = "*Invalid: ";

		protected const string DescriptionPrefixSystem = "[System] ";
		/// <summary>
		/// Built on first use by StorageCulture and then shared by every definition for the rest of
		/// the process.
		/// </summary>
		static CultureInfo storageCulture;
		protected const string TypeNotSupported = "*** TYPE NOT SUPPORTED";

		public abstract Guid FieldDefinitionTypeId { get; }
		public abstract string Description { get; }
		public abstract string DescriptionForImport { get; }
		public abstract string Guide { get; }
		public abstract TextAlignment FieldTextAlignment { get; }
		internal abstract object ParseObject(string storedValue, uint callDepth);
		internal abstract string FormatValue(string storedValue, out bool isValid, uint callDepth);
		internal abstract int CompareValues(string storedValue1, string storedValue2, uint callDepth);
		internal abstract IDataEntryControl CreateControl(IControlContainer container, string storedValue, string defaultValue, uint callDepth);
		internal abstract bool TryConvertToStorage(object value, out string storedValue, out string error, uint callDepth);
		internal abstract bool IsStoredAsText { get; }
		internal abstract bool TryParseValue(string text, out string storedValue, out string error, bool flag);
		/// <summary>
		/// The depth is passed by reference, so the caller's variable carries the increment onward.
		/// A depth starting at 0 is still 100 after 100 calls and throws on the 101st, which
		/// CompareSafely, CreateControlSafely, CanSearch and IsDefaultable turn into a fallback.
		/// </summary>
		public static void IncrementAndCheckCallDepth(ref uint callDepth) { callDepth++; if (callDepth > 100) { throw new ReportUnavailableException(); } }

		/// <summary>
		/// Null means the kind has no parameters. IsSameDefinition treats null and an empty list as
		/// different counts, so they never match.
		/// </summary>
		internal virtual IReadOnlyList<IdPair> ParameterIdPairs { get { return null; } }

		public virtual IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties { get { return new List<FieldDefinitionProperty>(); } }

		public bool IsSameDefinition(FieldDefinition other)
		{
			if (FieldDefinitionTypeId != other.FieldDefinitionTypeId) { return false; }
			int? count = null; if (ParameterIdPairs != null) { count = ParameterIdPairs.Count; }
			int? otherCount = null; if (other.ParameterIdPairs != null) { otherCount = other.ParameterIdPairs.Count; }

			if (count != otherCount) { return false; }
			// Pairs are compared by position, so the same pairs in another order do not match. For
			// example, with two pairs on each side and the second pairs differing only in
			// SecondId, the loop returns false on its second pass.
			if (count != null) { for (var i = 0; i < (int)count; i++) { if (!ParameterIdPairs[i].MatchesIds(other.ParameterIdPairs[i])) { return false; } } }
			return true;
		}

		/// <summary>
		/// Decided by runtime type, so any subclass of FieldDefinitionCalculated counts as
		/// calculated.
		/// </summary>
		internal bool IsCalculated { get { return (this is Calculated.FieldDefinitionCalculated); } }
		internal virtual bool HasNoEditor { get { return false; } }

		public virtual bool FieldFillsRemainingSpace { get { return false; } }
		public virtual bool FieldIsHyperlink { get { return false; } }

		/// <summary>
		/// The base version throws on every call, so only kinds that override this can offer
		/// parameter choices.
		/// </summary>
		public virtual IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
		{
			throw new ApplicationException(InternalErrorMessage);
		}

		internal string FormatDefault(string storedValue) { return FormatWithPrefix(storedValue, 0); }
		/// <summary>
		/// Invalid values keep their formatted text but gain a string-table prefix in front, while
		/// valid ones are returned as formatted. FormatChecked and FormatAtDepth, by contrast,
		/// discard the validity flag.
		/// </summary>
		internal string FormatWithPrefix(string storedValue, uint callDepth) { bool isValid; var text = FormatValue(storedValue, out isValid, callDepth); if (isValid) { return text; } return StringTable.GetString(45320) + text; }
		internal object ParseDefault(string storedValue) { return ParseObject(storedValue, 0); }
		internal string FormatChecked(string storedValue) { bool isValid; return FormatValue(storedValue, out isValid, 0); }
		internal string FormatAtDepth(string storedValue, uint callDepth) { bool isValid; return FormatValue(storedValue, out isValid, callDepth); }
		/// <summary>
		/// A comparison that exceeds the depth limit reports the two values as equal (0), so
		/// sorting continues instead of failing.
		/// </summary>
		internal int CompareSafely(string storedValue1, string storedValue2) { try { return CompareValues(storedValue1, storedValue2, 0); } catch (ReportUnavailableException) { return 0; } }
		/// <summary>
		/// On a depth overflow, this falls back to a plain text definition's editor for the same
		/// stored and default values.
		/// </summary>
		internal IDataEntryControl CreateControlSafely(IControlContainer container, string storedValue, string defaultValue) { try { return CreateControl(container, storedValue, defaultValue, 0); } catch (ReportUnavailableException) { return new FieldDefinition_Text().CreateControlSafely(container, storedValue, defaultValue); } }
		internal bool TryConvertToStorageSafely(object value, out string storedValue, out string error) { return TryConvertToStorage(value, out storedValue, out error, 0); }

		internal virtual bool IsAdditive { get { return false; } }
		/// <summary>
		/// The base returns an empty string whatever the two arguments are.
		/// </summary>
		internal virtual string NormalizeValue(string value, string previousValue) { return ""; }

		/// <summary>
		/// The culture name comes from the string table, and the instance is created once and
		/// cached in storageCulture.
		/// </summary>
		protected static CultureInfo StorageCulture { get { if (storageCulture == null) { storageCulture = new CultureInfo(StringTable.GetString(3052)); } return storageCulture; } }

		/// <summary>
		/// Given when a value or parameter reaches a type that cannot take it, as the default
		/// GetParameterValueList does.
		/// </summary>
		internal static readonly string InternalErrorMessage = StringTable.GetString(45414);
		protected readonly string UnrecognisedConstructionParameterMessage = StringTable.GetString(45526);
		protected readonly string CannotBeBlankMessage = StringTable.GetString(45550);
		protected readonly string NotSupportedForImport = StringTable.GetString(45469);
		protected readonly string MustNotBeBlankForImport = StringTable.GetString(45492);
		protected readonly string SystemFieldsDoNotSupportImport = StringTable.GetString(45474);

		protected FieldDefinition() { }

		/// <summary>
		/// A depth overflow is treated as "not supported" by both this query and IsDefaultable.
		/// </summary>
		internal bool CanSearch() { try { return SupportsSearch(0); } catch (ReportUnavailableException) { return false; } }
		internal bool IsDefaultable() { try { return SupportsDefaults(0); } catch (ReportUnavailableException) { return false; } }

		internal virtual bool SupportsSearch(uint callDepth) { return false; }
		internal virtual bool SupportsDefaults(uint callDepth) { return false; }
		internal virtual AccessFlags ValueAlignment { get { return AccessFlags.None; } }
		internal virtual bool IsTrue(string storedValue) { return false; }
		/// <summary>
		/// Each typed Format method here returns the same string-table text, and each Parse method
		/// sets isValid to false and returns null, until a kind overrides it.
		/// </summary>
		internal virtual string FormatBoolean(bool value) { return StringTable.GetString(45373); }
		internal virtual int? ParseInteger(string storedValue, out bool isValid) { isValid = false; return null; }
		internal virtual string FormatInteger(int? value) { return StringTable.GetString(45373); }
		internal virtual double? ParseDouble(string storedValue, out bool isValid) { isValid = false; return null; }
		internal virtual string FormatDouble(double? value) { return StringTable.GetString(45373); }
		internal virtual decimal? ParseDecimal(string storedValue, out bool isValid) { isValid = false; return null; }
		internal virtual string FormatDecimal(decimal? value) { return StringTable.GetString(45373); }
		internal virtual DateTime? ParseDateTime(string storedValue, out bool isValid) { isValid = false; return null; }
		internal virtual string FormatDateTime(DateTime? value) { return StringTable.GetString(45373); }
		internal virtual DateTime? ParseDate(string storedValue, out bool isValid) { isValid = false; return null; }
		internal virtual string FormatDate(DateTime? value) { return StringTable.GetString(45373); }
		internal virtual void NotifyValueAdded() { }
	}
}
