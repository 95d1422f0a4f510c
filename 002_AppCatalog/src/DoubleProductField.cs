/*
 * For each record, multiplies two number fields' values and formats the product with the first
 * operand's formatter. Operand storage, parsing and picking come from DoublePairField.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	internal class DoubleProductField : DoublePairField
	{
		public override System.Guid TypeId { get { return DoubleProductTypeId; } }
		protected override string FirstLabel { get { return ResourceStrings.Get(2509); } }
		protected override string SecondLabel { get { return ResourceStrings.Get(2527); } }
		protected override System.Guid FirstRoleId { get { return DoubleProductFirstOperandId; } }
		protected override System.Guid SecondRoleId { get { return DoubleProductSecondOperandId; } }
		public override string TypeName { get { return ResourceStrings.Get(2963); } }
		public override string TypeDescription { get { return ResourceStrings.Get(2999); } }

		public DoubleProductField(FieldRecord FirstField, FieldRecord SecondField)
			: base(FirstField, SecondField)
		{
		}

		internal DoubleProductField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
			: base(db, undecoded_list, SkipReferenceRecords)
		{
		}

		protected override string Evaluate(double? v1, double? v2)
		{
			// A single empty operand empties the result, rather than being counted as some default
			// value.
			if (v1 == null || v2 == null)
			{
				return "";
			}
			else
			{
				// Example: 3 and 2.5 give 7.5 before formatting.
				return First.CurrentLink.FormatDouble(v1.Value * v2.Value);
			}
		}

		/// <summary>
		/// Only the first operand's formatter is used, so only its countability matters.
		/// </summary>
		internal override bool IsCountable
		{
			get
			{
				// Returning here avoids reading IsCountable through itself, which would recurse
				// without end.
				if (this == First.CurrentLink)
				{
					return true;
				}
				return First.CurrentLink.IsCountable;
			}
		}

		/// <summary>
		/// These ids are parsed from resource text at type initialization.
		/// </summary>
		internal static readonly System.Guid DoubleProductTypeId = new System.Guid(ResourceStrings.Get(2572));
		internal static readonly System.Guid DoubleProductFirstOperandId = new System.Guid(ResourceStrings.Get(2615));
		internal static readonly System.Guid DoubleProductSecondOperandId = new System.Guid(ResourceStrings.Get(2642));
	}
}
