/*
 * For each record, renders the timestamp that IRecordMeta.GetCreated returns for one chosen field,
 * or for Guid.Empty when no field is chosen, formatted as a date. The chosen field is optional and
 * stored as a single role-id/field-id pair. That pair is read back by the DataSession constructor
 * and offered through GetLinkedItems. All parsing, comparing, searching and formatting go through
 * a private DateFieldDefinition. The field reports itself as hidden and DateTime-typed.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	internal class PassThroughField : CalculatedFieldBase
	{
		private FieldRecord fReferencedField;

		public override System.Guid TypeId { get { return PassThroughTypeId; } }

		private DateFieldDefinition Parser = new DateFieldDefinition();

		/// <summary>
		/// Leaves the field unset, so RenderValue asks GetCreated for Guid.Empty.
		/// </summary>
		internal PassThroughField()
		{
		}

		internal PassThroughField(FieldRecord ReferencedField)
		{
			fReferencedField = ReferencedField;
		}

		internal PassThroughField(DataSession db, IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
		{
			// Unlike the other calculated fields, no consistency check follows loading, so the
			// field may stay unset. An unknown role throws an ApplicationException with
			// FallbackText.
			foreach (GuidPair rec in undecoded_list)
			{
				if (rec.First == PassThroughReferenceFieldId)
				{
					fReferencedField = db.FindDefinition(rec.Second);
				}
				else
				{
					throw new System.ApplicationException(FallbackText);
				}
			}
		}

		public FieldRecord ReferencedField
		{
			get { return fReferencedField; }
		}

		internal override System.Collections.Generic.IReadOnlyList<GuidPair> Pairs
		{
			get
			{
				System.Collections.Generic.List<GuidPair> L = new System.Collections.Generic.List<GuidPair>(1);
				if (fReferencedField != null)
				{
					L.Add(new GuidPair(PassThroughReferenceFieldId, fReferencedField.ItemId));
				}
				return L;
			}
		}

		public override System.Collections.Generic.IReadOnlyList<FieldOptionDescriptor> Arguments
		{
			get
			{
				// Yields one descriptor, with Guid.Empty when no field is chosen.
				return new System.Collections.Generic.List<FieldOptionDescriptor>(1)
				{
					new FieldOptionDescriptor(ResourceStrings.Get(1926), PassThroughReferenceFieldId, fReferencedField == null ? System.Guid.Empty : fReferencedField.ItemId)
				};
			}
		}

		public override System.Collections.Generic.IReadOnlyList<IdentifiedName> GetLinkedItems(Record db, IEnumerable<FieldOptionDescriptor> QueryRecords, System.Guid FieldTypeID, System.Guid UseqPage)
		{
			if (FieldTypeID == PassThroughReferenceFieldId)
			{
				// Candidates come from Record.GetLinkCandidates through the base class shortcut.
				return GetByIdRequired(db, UseqPage);
			}
			throw new System.ApplicationException(ResourceStrings.Get(58595));
		}

		public override string TypeName { get { return ResourceStrings.Get(1920); } }
		public override string TypeDescription { get { return ResourceStrings.Get(1956); } }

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
			// The loop counter is not used. Example: with no field chosen, the result is
			// GetCreated(Guid.Empty) formatted by the date parser.
			if (fReferencedField == null)
			{
				return Parser.FormatTimestamp(p.GetCreated(System.Guid.Empty));
			}
			return Parser.FormatTimestamp(p.GetCreated(fReferencedField.ItemId));
		}

		internal override int Compare2(string u, string v, uint FieldLoopCount)
		{
			return Parser.Compare2(u, v, FieldLoopCount);
		}

		internal override bool ComputeFlag(uint FieldLoopCount)
		{
			// Always true, whether or not a field is chosen.
			return true;
		}

		internal override bool TryFormat(object value, out string LikeString, out string CorrespondingUILikeString, uint FieldLoopCount)
		{
			return Parser.TryFormat(value, out LikeString, out CorrespondingUILikeString, FieldLoopCount);
		}

		internal override string ParseText(string s, out bool HasContents, uint FieldLoopCount)
		{
			return Parser.ParseText(s, out HasContents, FieldLoopCount);
		}

		internal override object GetRawValue(string s, uint FieldLoopCount)
		{
			return Parser.GetRawValue(s, FieldLoopCount);
		}

		internal override IBindableView ConvertValue(IQueryBuilder Database, string PageName, string FieldName, uint FieldLoopCount)
		{
			return Parser.ConvertTo(Database, PageName, FieldName);
		}

		/// <summary>
		/// Reporting DateTime lets this field pass a DateTime-bit check, such as the one
		/// DateOffsetField applies to its date operand.
		/// </summary>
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
		internal static readonly System.Guid PassThroughTypeId = new System.Guid(ResourceStrings.Get(363));
		internal static readonly System.Guid PassThroughReferenceFieldId = new System.Guid(ResourceStrings.Get(150));
	}
}
