/*
 * Abstract base for calculated fields. Subclasses produce each record's value as text through
 * RenderValue. The base makes the field read-only, rejects direct search parsing, and offers thin
 * wrappers over Record's field-listing queries for building operand pickers.
 */
using System.Collections.Generic;
namespace App.Catalog
{
	internal abstract class CalculatedFieldBase : FieldType
	{
		protected const string CalculatedPrefix = "[Calculated] ";
		protected const string UtilityPrefix = "[Calculated] Utility: ";
		protected const string ErrorPrefix = "*ERROR: ";
		internal const string OverflowMessage = "*OVERFLOW";
		internal const string CircularReferenceMessage = "*CIRCULAR REFERENCE";

		/// <summary>
		/// Implementations receive the record's metadata and the loop counter that they pass on to
		/// nested field evaluation.
		/// </summary>
		internal abstract string RenderValue(IRecordMeta p, uint FieldLoopCount);

		public override string TypeDisplayName
		{
			get { return TrueText; }
		}

		#region DatabaseFunctionShortcuts
		internal System.Collections.Generic.IReadOnlyList<IdentifiedName> GetByKind(Record Database, AccessFlags Flags, System.Guid IID)
		{
			return Database.GetFieldsByFlags(Flags, IID);
		}
		internal System.Collections.Generic.IReadOnlyList<IdentifiedName> GetByReference(Record Database, System.Guid IID)
		{
			return Database.GetPlainFields(IID);
		}
		internal System.Collections.Generic.IReadOnlyList<IdentifiedName> GetByClrType(Record Database, System.Type FieldType, System.Guid IID)
		{
			return Database.GetFieldsOfType(FieldType, IID);
		}
		/// <summary>
		/// Passes false as BuildFieldList's second argument; GetByIdRequired uses GetLinkCandidates
		/// instead.
		/// </summary>
		internal System.Collections.Generic.IReadOnlyList<IdentifiedName> GetByIdOptional(Record Database, System.Guid IID)
		{
			return Database.BuildFieldList(IID, false);
		}
		internal System.Collections.Generic.IReadOnlyList<IdentifiedName> GetByIdRequired(Record Database, System.Guid IID)
		{
			return Database.GetLinkCandidates(IID);
		}
		#endregion

		#region DatabaseProxyImplementations
		/// <summary>
		/// Describes the column with this field's own ValueFormat, IsMultiValue and IsCalculated
		/// values.
		/// </summary>
		internal virtual IBindableView CreateSqlExpression(IQueryBuilder Database, string FieldName)
		{
			return Database.Create(FieldName, ValueFormat, IsMultiValue, IsCalculated);
		}
		#endregion

		internal override bool IsEditable
		{
			get { return false; }
		}

		/// <summary>
		/// Every call throws, so calculated values cannot be parsed from search input through this
		/// path.
		/// </summary>
		internal override bool TryParseValue(string s, out string OutFindString_if_true, out string OutLikeString_if_true, bool SearchForAllWords)
		{
			throw new System.ApplicationException(ResourceStrings.Get(844));
		}

		protected CalculatedFieldBase()
		{
		}
	}
}
