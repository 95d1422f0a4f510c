/*
 * Adds a number of hours from one field to a date from another field and renders the result as a
 * timestamp; a negative count moves the date back. The operands are stored as role-id/field-id
 * pairs. GetLinkedItems offers only fields carrying the DateTime or Double bit, which are the bits
 * RenderValue checks. Parsing, comparing, querying and formatting of the result go through a
 * private DateFieldDefinition. Because FieldFlags reports DateTime, this field passes the date
 * check when another DateOffsetField uses it as its date operand.
 */
using System.Collections.Generic;
namespace App.Catalog
{
	internal class DateOffsetField : CalculatedFieldBase
	{
		private FieldRecord fReferenceField;
		private FieldRecord fAddField;

		public override System.Guid TypeId { get { return DateOffsetTypeId; } }
		public override string TypeName { get { return ResourceStrings.Get(7518); } }
		public override string TypeDescription { get { return ResourceStrings.Get(7549); } }

		internal override System.Collections.Generic.IReadOnlyList<GuidPair> Pairs
		{
			get
			{
				System.Collections.Generic.List<GuidPair> L = new System.Collections.Generic.List<GuidPair>(1);
				if (fReferenceField != null)
				{
					L.Add(new GuidPair(DateOperandId, fReferenceField.ItemId));
				}
				if (fAddField != null)
				{
					L.Add(new GuidPair(HoursOperandId, fAddField.ItemId));
				}
				return L;
			}
		}

		public override System.Collections.Generic.IReadOnlyList<FieldOptionDescriptor> Arguments
		{
			get
			{
				return new System.Collections.Generic.List<FieldOptionDescriptor>(1)
				{
					new FieldOptionDescriptor(ResourceStrings.Get(7373), DateOperandId, fReferenceField == null ? System.Guid.Empty : fReferenceField.ItemId),
					new FieldOptionDescriptor(ResourceStrings.Get(7389), HoursOperandId, fAddField == null ? System.Guid.Empty : fAddField.ItemId)
				};
			}
		}

		/// <summary>
		/// Shared parser and formatter for every date this field renders or reads back.
		/// </summary>
		private DateFieldDefinition Parser = new DateFieldDefinition();

		public DateOffsetField(FieldRecord FirstDateField, FieldRecord AddSubtractField)
		{
			fReferenceField = FirstDateField;
			fAddField = AddSubtractField;
			ThrowExceptionIfInconsistent();
		}

		internal DateOffsetField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
		{
			// A repeated role overwrites the earlier one. Any other role id throws an
			// ApplicationException with FallbackText.
			foreach (var rec in undecoded_list)
			{
				if (rec.First == DateOperandId)
				{
					fReferenceField = db.FindDefinition(rec.Second);
				}
				else if (rec.First == HoursOperandId)
				{
					fAddField = db.FindDefinition(rec.Second);
				}
				else
				{
					throw new System.ApplicationException(FallbackText);
				}

			}
			if (!SkipReferenceRecords)
			{
				ThrowExceptionIfInconsistent();
			}
		}

		private void ThrowExceptionIfInconsistent()
		{
			if (fReferenceField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(7401));
			}
			if (fAddField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(7190));
			}
		}

		public FieldRecord FirstField
		{
			get { return fReferenceField; }
		}

		public FieldRecord SecondField
		{
			get { return fAddField; }
		}

		/// <summary>
		/// This is the ordering value the base's CreateSqlExpression passes when it builds a column
		/// for this field.
		/// </summary>
		public override SortDirection ValueFormat
		{
			get { return SortDirection.Descending; }
		}

		internal override string RenderValue(IRecordMeta p, uint FieldLoopCount)
		{
			// The counter is passed by ref, so the reads and parses below get the value CheckDepth
			// leaves.
			FieldType.CheckDepth(ref FieldLoopCount);
			// If an operand's definition lacks the needed bit, an inline message naming that
			// operand replaces the value.
			if ((fReferenceField.CurrentLink.FieldFlags & AccessFlags.DateTime) == 0)
			{
				return ResourceStrings.Get(7231) + fReferenceField.DisplayName + ResourceStrings.Get(7251);
			}
			if ((fAddField.CurrentLink.FieldFlags & AccessFlags.Double) == 0)
			{
				return ResourceStrings.Get(7273) + fAddField.DisplayName + ResourceStrings.Get(8073);
			}
			string datevalue = p.GetTextAt(fReferenceField.ItemId, FieldLoopCount);
			bool dateHasContents;
			System.Nullable<System.DateTime> date = fReferenceField.CurrentLink.ParseTimestamp(datevalue, out dateHasContents);
			string hoursvalue = p.GetTextAt(fAddField.ItemId, FieldLoopCount);
			bool hoursHasContents;
			System.Nullable<double> hours = fAddField.CurrentLink.ParseDouble(hoursvalue, out hoursHasContents);
			// No date gives empty text, and a date with no hours is shown unchanged. Example:
			// 10:00 plus 1.5 gives 11:30, and plus -24 gives the same time one day earlier.
			if (date == null)
			{
				return "";
			}
			if (hours == null)
			{
				return Parser.FormatTimestamp(date);
			}
			System.DateTime result;
			// AddHours throws ArgumentOutOfRangeException when the result falls outside DateTime's
			// range. That exception is rethrown as an OverflowException with the original kept as
			// the inner exception.
			try
			{
				result = date.Value.AddHours(hours.Value);
			}
			catch (System.ArgumentOutOfRangeException ex)
			{
				throw new System.OverflowException(ResourceStrings.Get(8099), ex);
			}
			return Parser.FormatTimestamp(result);
		}

		public override System.Collections.Generic.IReadOnlyList<IdentifiedName> GetLinkedItems(Record db, IEnumerable<FieldOptionDescriptor> QueryRecords, System.Guid FieldTypeID, System.Guid UseqPage)
		{
			if (FieldTypeID == DateOperandId)
			{
				return GetByKind(db, AccessFlags.DateTime, UseqPage);
			}
			if (FieldTypeID == HoursOperandId)
			{
				return GetByKind(db, AccessFlags.Double, UseqPage);
			}
			throw new System.ApplicationException(ResourceStrings.Get(58595));
		}

		internal override string ParseText(string s, out bool HasContents, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			// Content is always reported, whatever the input. The text itself is normalised by the
			// date parser's GetTextAt.
			HasContents = true;
			return Parser.GetTextAt(s, FieldLoopCount);
		}

		internal override object GetRawValue(string s, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			return Parser.GetRawValue(s, FieldLoopCount);
		}

		internal override int Compare2(string u, string v, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			return Parser.Compare2(u, v, FieldLoopCount);
		}

		internal override bool ComputeFlag(uint FieldLoopCount)
		{
			return true;
		}

		internal override IBindableView ConvertValue(IQueryBuilder Database, string PageName, string FieldName, uint FieldLoopCount)
		{
			return Parser.ConvertTo(Database, PageName, FieldName);
		}

		internal override bool TryFormat(object value, out string LikeString, out string CorrespondingUILikeString, uint FieldLoopCount)
		{
			return Parser.TryFormat(value, out LikeString, out CorrespondingUILikeString, FieldLoopCount);
		}

		internal override AccessFlags FieldFlags
		{
			get { return AccessFlags.DateTime; }
		}

		internal override System.Nullable<System.DateTime> ParseTimestamp(string UISearchValue, out bool HasContents)
		{
			return Parser.ParseTimestamp(UISearchValue, out HasContents);
		}

		internal override string FormatTimestamp(System.Nullable<System.DateTime> value)
		{
			return Parser.FormatTimestamp(value);
		}

		/// <summary>
		/// These ids are parsed from resource text at type initialization.
		/// </summary>
		internal static readonly System.Guid DateOffsetTypeId = new System.Guid(ResourceStrings.Get(8159));
		internal static readonly System.Guid DateOperandId = new System.Guid(ResourceStrings.Get(8186));
		internal static readonly System.Guid HoursOperandId = new System.Guid(ResourceStrings.Get(7973));
	}
}
