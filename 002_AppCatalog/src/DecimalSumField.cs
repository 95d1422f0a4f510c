using System.Collections.Generic;

namespace App.Catalog
{
	/// <summary>
	/// Decimal sum of two operand fields. An operand that is missing still lets the other one
	/// through.
	/// </summary>
	internal class DecimalSumField : ComputedPairField<decimal>
	{
		public override System.Guid TypeId { get { return DecimalSumTypeId; } }
		protected override string FirstLabel { get { return ResourceStrings.Get(883); } }
		protected override string SecondLabel { get { return ResourceStrings.Get(642); } }
		protected override System.Guid FirstRoleId { get { return DecimalSumFirstOperandId; } }
		protected override System.Guid SecondRoleId { get { return DecimalSumSecondOperandId; } }
		protected override decimal? ParseValue(string s, out bool HasContents)
		{
			return CashParser.ParseDecimal(s, out HasContents);
		}
		internal override AccessFlags RequiredFlags
		{
			get
			{
				return AccessFlags.Decimal;
			}
		}
		protected override string SuffixText { get { return ResourceStrings.Get(657); } }
		public override string TypeName { get { return ResourceStrings.Get(664); } }
		public override string TypeDescription { get { return ResourceStrings.Get(702); } }

		private CashFieldType CashParser = new CashFieldType();

		public DecimalSumField(FieldRecord FirstField, FieldRecord SecondField)
			: base(FirstField, SecondField)
		{
		}

		internal DecimalSumField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
			: base(db, undecoded_list, SkipReferenceRecords)
		{
		}

		/// <summary>
		/// When only the first operand is empty, the second is formatted unchanged through its own
		/// field's formatter. When both are empty the result is empty text, so a
		/// blank row stays blank rather than showing 0.
		/// </summary>
		protected override string Evaluate(decimal? v1, decimal? v2)
		{
			if (v1 == null && v2 == null)
			{
				return "";
			}
			else if (v1 == null)
			{
				return Second.CurrentLink.FormatDecimal(v2);
			}
			else if (v2 == null)
			{
				return First.CurrentLink.FormatDecimal(v1);
			}
			else
			{
				// Both present: for 2.50 and 1.25 the field shows the formatted 3.75. Decimal
				// addition overflow is not caught here.
				return First.CurrentLink.FormatDecimal(v1.Value + v2.Value);
			}
		}

		/// <summary>
		/// Returns true when this field is one of its own operands. Otherwise it is countable only
		/// if both operand fields are countable.
		/// </summary>
		internal override bool IsCountable
		{
			get
			{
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

		internal static readonly System.Guid DecimalSumTypeId = new System.Guid(ResourceStrings.Get(7661));
		internal static readonly System.Guid DecimalSumFirstOperandId = new System.Guid(ResourceStrings.Get(7432));
		internal static readonly System.Guid DecimalSumSecondOperandId = new System.Guid(ResourceStrings.Get(7475));
	}
}
