/*
 * For each record, subtracts the second number field's value from the first and formats the result
 * with an operand field's own formatter. Parsing, operand storage and picking come from
 * DoublePairField. This class supplies only labels, role ids, the arithmetic and countability.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	internal class DoubleDifferenceField : DoublePairField
	{
		public override System.Guid TypeId { get { return DoubleDifferenceTypeId; } }
		protected override string FirstLabel { get { return ResourceStrings.Get(2685); } }
		protected override string SecondLabel { get { return ResourceStrings.Get(1409); } }
		protected override System.Guid FirstRoleId { get { return DoubleDifferenceFirstOperandId; } }
		protected override System.Guid SecondRoleId { get { return DoubleDifferenceSecondOperandId; } }
		public override string TypeName { get { return ResourceStrings.Get(1433); } }
		public override string TypeDescription { get { return ResourceStrings.Get(1469); } }

		public DoubleDifferenceField(FieldRecord FirstField, FieldRecord SecondField)
			: base(FirstField, SecondField)
		{
		}

		internal DoubleDifferenceField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
			: base(db, undecoded_list, SkipReferenceRecords)
		{
		}

		protected override string Evaluate(double? v1, double? v2)
		{
			// When both operands are empty the result is empty text, so a blank row stays blank.
			if (v1 == null && v2 == null)
			{
				return "";
			}
			else if (v1 == null)
			{
				// An empty first operand is treated as zero. The result is then -v2, given to the
				// second operand's formatter. For example, an empty first and 4 for the second gives -4
				// before formatting.
				return Second.CurrentLink.FormatDouble(-v2);
			}
			else if (v2 == null)
			{
				// An empty second operand counts as zero, so v1 is shown unchanged.
				return First.CurrentLink.FormatDouble(v1);
			}
			else
			{
				// Example: 10 and 4 give 6, formatted by the first operand's field.
				return First.CurrentLink.FormatDouble(v1.Value - v2.Value);
			}
		}

		internal override bool IsCountable
		{
			get
			{
				// A field that is its own operand returns true here. Otherwise reading IsCountable
				// through that operand would call this same getter again without end.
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

		internal static readonly System.Guid DoubleDifferenceTypeId = new System.Guid(ResourceStrings.Get(1045));
		internal static readonly System.Guid DoubleDifferenceFirstOperandId = new System.Guid(ResourceStrings.Get(1072));
		internal static readonly System.Guid DoubleDifferenceSecondOperandId = new System.Guid(ResourceStrings.Get(1115));
	}
}
