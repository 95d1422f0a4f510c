/*
 * Shows each record's Id as text, formatted with a format string read from resources, as a hidden
 * calculated field that takes no operand fields.
 */
namespace App.Catalog
{
	internal class RecordNumberField : CalculatedFieldBase
	{
		public override System.Guid TypeId { get { return ValueTypeId; } }
		public override string TypeName { get { return ResourceStrings.Get(177); } }
		public override string TypeDescription { get { return ResourceStrings.Get(210); } }

		internal override bool IsHidden
		{
			get { return true; }
		}

		public override SortDirection ValueFormat
		{
			get { return SortDirection.Descending; }
		}

		internal override string RenderValue(IRecordMeta p, uint FieldLoopCount)
		{
			// The format string is read from resources again on every call.
			return p.Id.ToString(ResourceStrings.Get(63065));
		}

		internal override int Compare2(string u, string v, uint FieldLoopCount)
		{
			return Parser.Compare2(u, v, FieldLoopCount);
		}

		internal override bool TryFormat(object value, out string LikeString, out string CorrespondingUILikeString, uint FieldLoopCount)
		{
			return Parser.TryFormatValue(value, out LikeString, out CorrespondingUILikeString);
		}

		/// <summary>
		/// Input is passed through unchanged and always counts as content. GetRawValue likewise
		/// returns the text itself.
		/// </summary>
		internal override string ParseText(string s, out bool HasContents, uint FieldLoopCount)
		{
			HasContents = true;
			return s;
		}

		internal override object GetRawValue(string s, uint FieldLoopCount)
		{
			return s;
		}

		internal override IBindableView ConvertValue(IQueryBuilder Database, string PageName, string FieldName, uint FieldLoopCount)
		{
			// Builds the column from GetText(FieldName) and this field's ValueFormat, with the
			// three remaining options all false.
			return Database.Query(PageName, GetText(FieldName), ValueFormat, false, false, false);
		}

		internal override bool IsSortable(uint FieldLoopCount)
		{
			return true;
		}

		/// <summary>
		/// Comparer and formatter used by Compare2 and TryFormat. Its initializer sets it when the
		/// object is built.
		/// </summary>
		private ShortTextField Parser = new ShortTextField();

		public RecordNumberField()
		{
		}

		internal static readonly System.Guid ValueTypeId = new System.Guid(ResourceStrings.Get(801));
	}
}
