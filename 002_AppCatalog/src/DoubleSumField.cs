/*
 * For each record, adds two number fields' values and formats the total with an operand's own
 * field formatter. Operand storage, parsing and picking come from DoublePairField. This class
 * supplies its labels, role ids, arithmetic and countability.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	internal class DoubleSumField : DoublePairField
	{
		public override System.Guid TypeId { get { return DoubleSumTypeId; } }
		protected override string FirstLabel { get { return ResourceStrings.Get(2509); } }
		protected override string SecondLabel { get { return ResourceStrings.Get(2527); } }
		protected override System.Guid FirstRoleId { get { return DoubleSumFirstOperandId; } }
		protected override System.Guid SecondRoleId { get { return DoubleSumSecondOperandId; } }
		public override string TypeName { get { return ResourceStrings.Get(2529); } }
		public override string TypeDescription { get { return ResourceStrings.Get(2554); } }

		public DoubleSumField(FieldRecord FirstField, FieldRecord SecondField)
			: base(FirstField, SecondField)
		{
		}

		internal DoubleSumField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
			: base(db, undecoded_list, SkipReferenceRecords)
		{
		}

		/// <summary>
		/// One empty operand yields the other operand's value, through that operand's formatter.
		/// Both empty yields empty text.
		/// </summary>
		protected override string Evaluate(double? v1, double? v2)
		{
			if (v1 == null && v2 == null)
			{
				return "";
			}
			else if (v1 == null)
			{
				// Example: an empty first operand and 2 for the second yield 2, formatted by the
				// second field so that field's display style is kept.
				return Second.CurrentLink.FormatDouble(v2);
			}
			else if (v2 == null)
			{
				return First.CurrentLink.FormatDouble(v1);
			}
			else
			{
				// Example: 1.5 and 2 give 3.5, formatted by the first operand's field.
				return First.CurrentLink.FormatDouble(v1.Value + v2.Value);
			}
		}

		/// <summary>
		/// Countable when it is one of its own operands, else only when both operands are countable.
		/// </summary>
		internal override bool IsCountable
		{
			get
			{
				// This self check must come first. Without it, a field that is its own operand
				// would call this same getter again without end.
				if (this == First.CurrentLink)
				{
					return true;
				}
				else if (this == Second.CurrentLink)
				{
					return true;
				}
				return First.CurrentLink.IsCountable && Second.CurrentLink.IsCountable;
			}
		}

		/// <summary>
		/// These ids are parsed from resource text at type initialization.
		/// </summary>
		internal static readonly System.Guid DoubleSumTypeId = new System.Guid(ResourceStrings.Get(2082));
		internal static readonly System.Guid DoubleSumFirstOperandId = new System.Guid(ResourceStrings.Get(2125));
		internal static readonly System.Guid DoubleSumSecondOperandId = new System.Guid(ResourceStrings.Get(2152));
	}
}
