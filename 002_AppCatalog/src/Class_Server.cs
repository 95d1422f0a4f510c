/*
 * Defines the abstract FieldType base for field kinds, plus GuidPair for comparing the pairs a
 * type exposes. Subclasses implement parsing, formatting, comparison and conversion of stored
 * strings. Each of these takes a followReferenceDepth that CheckDepth raises and caps, so
 * reference chains cannot recurse without end. The non-virtual wrappers start that depth at zero
 * and turn the resulting EmptyReportException into a neutral result. The virtual parse and format
 * members default to unsupported results that concrete types may override.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Catalog {
	/// <summary>
	/// A pair of ids compared by value through SameAs. Equals is not overridden, so collections
	/// still compare pairs by reference.
	/// </summary>
	class GuidPair {
		Guid first;
		Guid second;
		public GuidPair(Guid firstId, Guid secondId) {
			First = firstId;
			Second = secondId;
		}
		public Guid First {
			get {
				return first;
			}
			private set {
				first = value;
			}
		}
		public Guid Second {
			get {
				return second;
			}
			private set {
				second = value;
			}
		}
		/// <summary>
		/// other must not be null. Both ids must match by position, so (a, b) differs from (b, a).
		/// </summary>
		public bool SameAs(GuidPair other) {
			if (First != other.First) {
				return false;
			}
			if (Second != other.Second) {
				return false;
			}
			return true;
		}
	}
	abstract class FieldType {
		const string invalid = ("*Invalid: ");
		protected const string SystemPrefix = "[System] ";
		/// <summary>
		/// Shared across all field types and created on first use by Culture.
		/// </summary>
		static System.Globalization.CultureInfo ci;
		protected const string UnsupportedText = "*** TYPE NOT SUPPORTED";
		public abstract Guid TypeId { get; }
		public abstract string TypeName { get; }
		public abstract string TypeDisplayName { get; }
		public abstract string TypeDescription { get; }
		public abstract SortDirection ValueFormat { get; }
		internal abstract object GetRawValue(string storeValue, uint followReferenceDepth);
		internal abstract string ParseText(string storeValue, out bool valid, uint followReferenceDepth);
		internal abstract int Compare2(string s1, string s2, uint followReferenceDepth);
		internal abstract IBindableView ConvertValue(IQueryBuilder dbDef, string storedValue, string editValue, uint followReferenceDepth);
		internal abstract bool TryFormat(object o, out string storeString, out string displayValAfterConvert, uint followReferenceDepth);
		internal abstract bool IsEditable { get; }
		internal abstract bool TryParseValue(string s, out string storeString, out string displayValue, bool strict);
		/// <summary>
		/// Called once per reference hop. Starting from 0, the hundredth hop leaves depth at 100
		/// and passes; the next raises it to 101 and throws EmptyReportException, which the
		/// depth-zero wrappers catch.
		/// </summary>
		public static void CheckDepth(ref uint depth) {
			depth++;
			if (depth > 100) {
				throw new EmptyReportException();
			}
		}
		#region NEW METHODS
		/// <summary>
		/// Null means the type has no pairs, which IsSameAs treats as different from an empty list.
		/// </summary>
		internal virtual IReadOnlyList<GuidPair> Pairs {
			get {
				return null;
			}
		}
		public virtual IReadOnlyList<FieldOptionDescriptor> Arguments {
			get {
				return new List<FieldOptionDescriptor>();
			}
		}
		/// <summary>
		/// Example: if this type has null Pairs and other has an empty list, the counts are null
		/// and 0, so the types differ even with equal TypeId. Pairs are compared by index, so order
		/// matters; other must not be null.
		/// </summary>
		public bool IsSameAs(FieldType other) {
			if (TypeId != other.TypeId) {
				return false;
			}
			int? rfpThis = null;
			if (Pairs != null) {
				rfpThis = Pairs.Count;
			}
			int? rfpOther = null;
			if (other.Pairs != null) {
				rfpOther = other.Pairs.Count;
			}
			if (rfpThis != rfpOther) {
				return false;
			}
			if (rfpThis != null) {
				for (int i = 0; i < rfpThis; i++) {
					if (!Pairs[i].SameAs(other.Pairs[i])) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// True for CalculatedFieldBase and any subclass of it.
		/// </summary>
		internal bool IsReference {
			get {
				return this is CalculatedFieldBase;
			}
		}
		internal virtual bool IsHidden {
			get {
				return false;
			}
		}
		#endregion // NEW METHODS
		#region META TYPE
		public virtual bool IsMultiValue {
			get {
				return false;
			}
		}
		public virtual bool IsCalculated {
			get {
				return false;
			}
		}
		#endregion // META TYPE
		#region FEATURES
		/// <summary>
		/// The base version throws; only types that override it support linked items.
		/// </summary>
		public virtual IReadOnlyList<IdentifiedName> GetLinkedItems(Record record, IEnumerable<FieldOptionDescriptor> propsIn, Guid initCallerFieldId, Guid recordId) {
			throw new ApplicationException("This field type doesn't have any features - and shouldn't be tested for it.");
		}
		#endregion // FEATURES
		#region CONVERT TO
		internal string GetDisplayText(string s) {
			return GetDisplayTextAt(s, 0);
		}
		/// <summary>
		/// An invalid parse keeps the parsed text but adds a resource marker in front of it.
		/// </summary>
		internal string GetDisplayTextAt(string storeValue, uint followReferenceDepth) {
			bool valid;
			string edit = ParseText(storeValue, out valid, followReferenceDepth);
			if (valid) {
				return edit;
			}
			return ResourceStrings.dgw(58565) + edit;
		}
		internal object GetObjectValue(string s) {
			return GetRawValue(s, 0);
		}
		internal string GetText(string s) {
			bool validity;
			return ParseText(s, out validity, 0);
		}
		internal string GetTextAt(string storeValue, uint followReferenceDepth) {
			bool validity;
			return ParseText(storeValue, out validity, followReferenceDepth);
		}
		/// <summary>
		/// A depth overflow during comparison is reported as equal (0) instead of being thrown.
		/// </summary>
		internal int TryCompare(string s1, string s2) {
			try {
				return Compare2(s1, s2, 0);
			}
			catch (EmptyReportException) {
				return 0;
			}
		}
		/// <summary>
		/// On depth overflow, the value is converted again as a ShortTextField, starting fresh at
		/// depth 0.
		/// </summary>
		internal IBindableView ConvertTo(IQueryBuilder dbDef, string storedValue, string editValue) {
			try {
				return ConvertValue(dbDef, storedValue, editValue, 0);
			}
			catch (EmptyReportException) {
				return new ShortTextField().ConvertTo(dbDef, storedValue, editValue);
			}
		}
		internal bool TryFormatValue(object o, out string storeString, out string displayValAfterConvert) {
			return TryFormat(o, out storeString, out displayValAfterConvert, 0);
		}
		internal virtual bool IsCountable {
			get {
				return false;
			}
		}
		internal virtual string Combine(string propVals, string toAdd) {
			return "";
		}
		#endregion // CONVERT TO
		#region CoreFeatureSet
		/// <summary>
		/// Builds one sv-SE culture on first use and shares it with all instances and subclasses.
		/// </summary>
		protected static System.Globalization.CultureInfo Culture {
			get {
				if (ci == null) {
					ci = new System.Globalization.CultureInfo("sv-SE");
				}
				return ci;
			}
		}
		/// <summary>
		/// A depth overflow maps to false here, as it does in HasTrueValue.
		/// </summary>
		internal bool IsNullable() {
			try {
				return AsEditValueCultureInvariantInternal(0);
			}
			catch (EmptyReportException) {
				return false;
			}
		}
		internal bool HasTrueValue() {
			try {
				return ComputeFlag(0);
			}
			catch (EmptyReportException) {
				return false;
			}
		}
		internal virtual bool ComputeFlag(uint followReferenceDepth) {
			return false;
		}
		internal virtual bool AsEditValueCultureInvariantInternal(uint followReferenceDepth) {
			return false;
		}
		internal virtual AccessFlags FieldFlags {
			get {
				return AccessFlags.None;
			}
		}
		internal virtual bool AsStringValueValidation(string s) {
			return false;
		}
		/// <summary>
		/// The defaults below report failure: parsers return null with valid false and formatters
		/// return UnsupportedText, unless a subclass overrides them.
		/// </summary>
		internal virtual string FormatBool(bool bogus) {
			return UnsupportedText;
		}
		internal virtual int? ParseInt(string s, out bool valid) {
			valid = false;
			return null;
		}
		internal virtual string FormatInt(int? i) {
			return UnsupportedText;
		}
		internal virtual double? ParseDouble(string s, out bool valid) {
			valid = false;
			return null;
		}
		internal virtual string FormatDouble(double? f) {
			return UnsupportedText;
		}
		internal virtual decimal? AsCurrValue(string s, out bool valid) {
			valid = false;
			return null;
		}
		internal virtual string FormatDecimal(decimal? co) {
			return UnsupportedText;
		}
		internal virtual DateTime? ParseDate(string s, out bool valid) {
			valid = false;
			return null;
		}
		internal virtual string FormatDate(DateTime? d) {
			return UnsupportedText;
		}
		internal virtual DateTime? AsTimeValue(string s, out bool valid) {
			valid = false;
			return null;
		}
		internal virtual string FormatTimestamp(DateTime? dt) {
			return UnsupportedText;
		}
		#endregion CoreFeatureSet
		internal virtual void OnValueChanged() { }
		/// <summary>
		/// These resource texts are looked up once per instance at construction, not once per
		/// class.
		/// </summary>
		protected readonly string FallbackText = ResourceStrings.dgw(58595);
		protected readonly string NullText = ResourceStrings.dgw(58395);
		protected readonly string TrueText = ResourceStrings.dgw(58410);
		protected readonly string FalseText = ResourceStrings.dgw(58433);
		protected readonly string EmptyText = ResourceStrings.dgw(58463);
	}
}
