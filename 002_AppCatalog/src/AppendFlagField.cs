/*
 * Builds a display text for each record from two other fields: the display text of a
 * list-reference field, followed by a fixed piece holding the flag field's current value when that
 * record's flag is true. The two operand fields are stored as role-id/field-id pairs. Pairs writes
 * them and the DataSession constructor reads them back. Arguments and GetLinkedItems feed the
 * field picker, offering for each role only fields that RenderValue accepts. Search, query and
 * format work goes to a private ShortTextField, so the result is handled as plain text.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	internal class AppendFlagField : CalculatedFieldBase
	{
		private const string kReferenceField = "Reference Field";
		private const string kAppendField = "Flag Field to Append";
		/// <summary>
		/// Helper used by ConvertValue and TryFormat. It is created by the parameterless
		/// constructor, which both other constructors chain to.
		/// </summary>
		private ShortTextField Parser;

		private FieldRecord fReferenceField;
		private FieldRecord fAddField;

		public override System.Guid TypeId { get { return AppendFlagTypeId; } }
		public override string TypeName { get { return ResourceStrings.Get(8000); } }
		public override string TypeDescription { get { return ResourceStrings.Get(8046); } }

		/// <summary>
		/// Only operands that are set are written, reference role first. The DataSession
		/// constructor matches on role id, so the order is not needed when reading.
		/// </summary>
		internal override System.Collections.Generic.IReadOnlyList<GuidPair> Pairs
		{
			get
			{
				System.Collections.Generic.List<GuidPair> L = new System.Collections.Generic.List<GuidPair>(1);
				if (fReferenceField != null)
				{
					L.Add(new GuidPair(AppendReferenceFieldId, fReferenceField.ItemId));
				}
				if (fAddField != null)
				{
					L.Add(new GuidPair(AppendFlagFieldId, fAddField.ItemId));
				}
				return L;
			}
		}

		/// <summary>
		/// Always yields two descriptors, one per role, with Guid.Empty standing for an unset
		/// operand.
		/// </summary>
		public override System.Collections.Generic.IReadOnlyList<FieldOptionDescriptor> Arguments
		{
			get
			{
				return new System.Collections.Generic.List<FieldOptionDescriptor>(1)
				{
					new FieldOptionDescriptor(ResourceStrings.Get(7063), AppendReferenceFieldId, fReferenceField == null ? System.Guid.Empty : fReferenceField.ItemId),
					new FieldOptionDescriptor(ResourceStrings.Get(7079), AppendFlagFieldId, fAddField == null ? System.Guid.Empty : fAddField.ItemId)
				};
			}
		}

		public AppendFlagField()
		{
			Parser = new ShortTextField();
		}

		public AppendFlagField(FieldRecord ProxyField, FieldRecord AppendedField)
			: this()
		{
			fReferenceField = ProxyField;
			fAddField = AppendedField;
			ThrowExceptionIfInconsistent();
		}

		internal AppendFlagField(DataSession db, System.Collections.Generic.IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
			: this()
		{
			// A repeated role overwrites the earlier one. Any other role id stops loading with an
			// ApplicationException carrying FallbackText.
			foreach (var rec in undecoded_list)
			{
				if (rec.First == AppendReferenceFieldId)
				{
					fReferenceField = db.FindDefinition(rec.Second);
				}
				else if (rec.First == AppendFlagFieldId)
				{
					fAddField = db.FindDefinition(rec.Second);
				}
				else
				{
					throw new System.ApplicationException(FallbackText);
				}
			}
			// SkipReferenceRecords lets loading finish with operands still unresolved. RenderValue
			// needs both of them to be set.
			if (!SkipReferenceRecords)
			{
				ThrowExceptionIfInconsistent();
			}
		}

		private void ThrowExceptionIfInconsistent()
		{
			if (fReferenceField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(7090));
			}
			if (fAddField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(7135));
			}
		}

		public FieldRecord ReferenceField
		{
			get { return fReferenceField; }
		}

		public FieldRecord FlagField
		{
			get { return fAddField; }
		}

		public override SortDirection ValueFormat
		{
			get { return SortDirection.None; }
		}

		#region MutableValue Implementation
		/// <summary>
		/// Each operand's current definition is checked first. The reference field must be exactly
		/// ListReferenceField, since the GetType test rejects subclasses. The flag field must carry
		/// AccessFlags.Flag. If either check fails, an inline message naming that field is returned
		/// instead of a value.
		/// </summary>
		internal override string RenderValue(IRecordMeta p, uint FieldLoopCount)
		{
			// The counter is passed by ref, so the nested GetTextAt and display lookups receive
			// whatever value CheckDepth leaves.
			FieldType.CheckDepth(ref FieldLoopCount);
			if (fReferenceField.CurrentLink.GetType() != typeof(ListReferenceField))
			{
				return ResourceStrings.Get(6919) + fReferenceField.DisplayName + ResourceStrings.Get(6939);
			}
			if ((fAddField.CurrentLink.FieldFlags & AccessFlags.Flag) == 0)
			{
				return ResourceStrings.Get(6961) + fAddField.DisplayName + ResourceStrings.Get(6992);
			}
			string appended;
			string refvalue = p.GetTextAt(fReferenceField.ItemId, FieldLoopCount);
			string refdisplay = fReferenceField.CurrentLink.GetDisplayTextAt(refvalue, FieldLoopCount);
			string appendvalue = p.GetTextAt(fAddField.ItemId, FieldLoopCount);
			// Example: the reference displays as "Red" and the flag is false, so the result is
			// "Red". If the flag is true, the fixed prefix, the flag field's CurrentValue and the
			// suffix are appended. Trim removes whitespace left at either end, such as when the
			// reference text is empty.
			if (fAddField.CurrentLink.IsTrueValue(appendvalue))
			{
				appended = ResourceStrings.Get(7031) + fAddField.CurrentValue + ResourceStrings.Get(38790);
			}
			else
			{
				appended = "";
			}
			return (refdisplay + appended).Trim();
		}

		/// <summary>
		/// The candidate lists match RenderValue's checks: exact ListReferenceField type for the
		/// reference role, and the Flag bit for the flag role.
		/// </summary>
		public override System.Collections.Generic.IReadOnlyList<IdentifiedName> GetLinkedItems(Record db, System.Collections.Generic.IEnumerable<FieldOptionDescriptor> QueryRecords, System.Guid FieldTypeID, System.Guid UseqPage)
		{
			if (FieldTypeID == AppendReferenceFieldId)
			{
				return GetByClrType(db, typeof(ListReferenceField), UseqPage);
			}
			if (FieldTypeID == AppendFlagFieldId)
			{
				return GetByKind(db, AccessFlags.Flag, UseqPage);
			}
			throw new System.ApplicationException(ResourceStrings.Get(58595));
		}

		internal override string ParseText(string s, out bool HasContents, uint FieldLoopCount)
		{
			HasContents = true;
			return s;
		}
		internal override object GetRawValue(string s, uint FieldLoopCount)
		{
			// Empty text maps to null. Other values are upper-cased with the current culture,
			// which fits the case-insensitive Compare2.
			if (s == "")
			{
				return null;
			}
			return s.ToUpper();
		}

		internal override int Compare2(string u, string v, uint FieldLoopCount)
		{
			return string.Compare(u, v, true);
		}

		internal override bool IsSortable(uint FieldLoopCount)
		{
			return true;
		}
		#endregion

		internal override IBindableView ConvertValue(IQueryBuilder Database, string PageName, string FieldName, uint FieldLoopCount)
		{
			return Parser.ConvertTo(Database, PageName, FieldName);
		}

		internal override bool TryFormat(object value, out string LikeString, out string CorrespondingUILikeString, uint FieldLoopCount)
		{
			return Parser.TryFormat(value, out LikeString, out CorrespondingUILikeString, FieldLoopCount);
		}

		/// <summary>
		/// These ids are parsed from resource text at type initialization. Text that is not in Guid
		/// format makes the type fail to initialize.
		/// </summary>
		internal static readonly System.Guid AppendFlagTypeId = new System.Guid(ResourceStrings.Get(7028));
		internal static readonly System.Guid AppendReferenceFieldId = new System.Guid(ResourceStrings.Get(6815));
		internal static readonly System.Guid AppendFlagFieldId = new System.Guid(ResourceStrings.Get(6842));
	}
}
