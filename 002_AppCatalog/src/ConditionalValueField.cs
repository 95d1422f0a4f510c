/*
 * For each record, chooses one of two stored list-item ids depending on whether a flag field is
 * true, and renders that id through ListReferenceField's formatter. The condition field and the
 * list-reference value field are kept as FieldRecords, and the yes and no choices as optional
 * Guids. Pairs and the DataSession constructor save and restore all four by role id. Parsing,
 * comparing, sorting, querying and formatting are handed to the value field's current definition,
 * so the result behaves like that list field.
 */
using System.Linq;
using System.Collections.Generic;

namespace App.Catalog
{
	internal class ConditionalValueField : CalculatedFieldBase
	{
		private const string kConditionalField = "Conditional Field";
		private const string kReferenceField = "Reference Field";
		private const string kValueWhenYes = "Value When Yes";
		private const string kValueWhenNo = "Value When No";

		private FieldRecord fReferenceField;
		private FieldRecord fValueField;
		/// <summary>
		/// Optional: null means no item was chosen for that branch. ThrowExceptionIfInconsistent
		/// does not require either one.
		/// </summary>
		private System.Guid? fValueWhenYes;
		private System.Guid? fValueWhenNo;

		public override System.Guid TypeId { get { return ConditionalTypeId; } }
		public override string TypeName { get { return ResourceStrings.Get(6885); } }
		public override string TypeDescription { get { return ResourceStrings.Get(6675); } }

		/// <summary>
		/// Only the parts that are set are written. The DataSession constructor matches on role id,
		/// so their order does not matter when reading back.
		/// </summary>
		internal override System.Collections.Generic.IReadOnlyList<GuidPair> Pairs
		{
			get
			{
				System.Collections.Generic.List<GuidPair> L = new System.Collections.Generic.List<GuidPair>(1);
				if (fReferenceField != null)
				{
					L.Add(new GuidPair(ConditionFieldId, fReferenceField.ItemId));
				}
				if (fValueField != null)
				{
					L.Add(new GuidPair(ReferenceSourceFieldId, fValueField.ItemId));
				}
				if (fValueWhenYes != null)
				{
					L.Add(new GuidPair(ValueWhenYesOptionId, fValueWhenYes.Value));
				}
				if (fValueWhenNo != null)
				{
					L.Add(new GuidPair(ValueWhenNoOptionId, fValueWhenNo.Value));
				}
				return L;
			}
		}

		/// <summary>
		/// Always yields four descriptors, with Guid.Empty for each unset part.
		/// </summary>
		public override System.Collections.Generic.IReadOnlyList<FieldOptionDescriptor> Arguments
		{
			get
			{
				return new System.Collections.Generic.List<FieldOptionDescriptor>(1)
				{
					new FieldOptionDescriptor(ResourceStrings.Get(5331), ConditionFieldId, fReferenceField == null ? System.Guid.Empty : fReferenceField.ItemId),
					new FieldOptionDescriptor(ResourceStrings.Get(7063), ReferenceSourceFieldId, fValueField == null ? System.Guid.Empty : fValueField.ItemId),
					new FieldOptionDescriptor(ResourceStrings.Get(5345), ValueWhenYesOptionId, fValueWhenYes == null ? System.Guid.Empty : fValueWhenYes.Value),
					new FieldOptionDescriptor(ResourceStrings.Get(5362), ValueWhenNoOptionId, fValueWhenNo == null ? System.Guid.Empty : fValueWhenNo.Value)
				};
			}
		}

		public ConditionalValueField(FieldRecord From_bi2ConditionalField, FieldRecord From_ii2ValueField, System.Guid? pYesValueList, System.Guid? pNoValueList)
		{
			fReferenceField = From_bi2ConditionalField;
			fValueField = From_ii2ValueField;
			fValueWhenYes = pYesValueList;
			fValueWhenNo = pNoValueList;
			ThrowExceptionIfInconsistent();
		}

		internal ConditionalValueField(DataSession db, System.Collections.Generic.IEnumerable<GuidPair> undecoded_list, bool SkipReferenceRecords = false)
		{
			// A later pair with the same role overwrites an earlier one, and an unknown role stops
			// loading with an ApplicationException. The yes and no ids are stored as given, with
			// no lookup.
			foreach (var rec in undecoded_list)
			{
				if (rec.First == ConditionFieldId)
				{
					fReferenceField = db.FindDefinition(rec.Second);
				}
				else if (rec.First == ReferenceSourceFieldId)
				{
					fValueField = db.FindDefinition(rec.Second);
				}
				else if (rec.First == ValueWhenYesOptionId)
				{
					fValueWhenYes = rec.Second;
				}
				else if (rec.First == ValueWhenNoOptionId)
				{
					fValueWhenNo = rec.Second;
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

		/// <summary>
		/// Only the two field operands are required. The message comes from whichever one is found
		/// missing first.
		/// </summary>
		private void ThrowExceptionIfInconsistent()
		{
			if (fReferenceField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(5124));
			}
			if (fValueField == null)
			{
				throw new UnlicensedException(ResourceStrings.Get(7090));
			}
		}

		public FieldRecord ConditionField
		{
			get { return fReferenceField; }
		}

		public FieldRecord ReferenceField
		{
			get { return fValueField; }
		}

		public System.Guid? ValueWhenYesId
		{
			get { return fValueWhenYes; }
		}

		public System.Guid? ValueWhenNoId
		{
			get { return fValueWhenNo; }
		}

		public override SortDirection ValueFormat
		{
			get { return SortDirection.None; }
		}

		#region MutableValue Implementation
		/// <summary>
		/// The condition must carry AccessFlags.Flag and the value field must be exactly
		/// ListReferenceField. Otherwise an inline message naming the failing field is returned.
		/// Example: a true condition returns fValueWhenYes through FormatOptionalGuid, and a false
		/// one returns fValueWhenNo the same way.
		/// </summary>
		internal override string RenderValue(IRecordMeta p, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			if ((fReferenceField.CurrentLink.FieldFlags & AccessFlags.Flag) == 0)
			{
				return ResourceStrings.Get(5167) + fReferenceField.DisplayName + ResourceStrings.Get(5185);
			}
			if (fValueField.CurrentLink.GetType() != typeof(ListReferenceField))
			{
				return ResourceStrings.Get(6919) + fValueField.DisplayName + ResourceStrings.Get(6939);
			}
			string ActualConditionalValue = p.GetTextAt(fReferenceField.ItemId, FieldLoopCount);
			if (fReferenceField.CurrentLink.IsTrueValue(ActualConditionalValue))
			{
				return ListReferenceField.FormatOptionalGuid(fValueWhenYes);
			}
			return ListReferenceField.FormatOptionalGuid(fValueWhenNo);
		}

		public override System.Collections.Generic.IReadOnlyList<IdentifiedName> GetLinkedItems(Record db, IEnumerable<FieldOptionDescriptor> QueryRecords, System.Guid FieldTypeID, System.Guid UseqPage)
		{
			if (FieldTypeID == ConditionFieldId)
			{
				return GetByKind(db, AccessFlags.Flag, UseqPage);
			}
			if (FieldTypeID == ReferenceSourceFieldId)
			{
				return GetByClrType(db, typeof(ListReferenceField), UseqPage);
			}
			// The yes and no choices come from the value field's own list. The result is an empty
			// list when the value field is unset, when its definition is not a ListReferenceField
			// (the as cast also accepts subclasses), or when it has no Table.
			if (FieldTypeID == ValueWhenYesOptionId || FieldTypeID == ValueWhenNoOptionId)
			{
				if (fValueField == null)
				{
					return new System.Collections.Generic.List<IdentifiedName>();
				}
				ListReferenceField OutField = fValueField.CurrentLink as ListReferenceField;
				if (OutField == null)
				{
					return new System.Collections.Generic.List<IdentifiedName>();
				}
				if (OutField.Table == null)
				{
					return new System.Collections.Generic.List<IdentifiedName>();
				}
				// Guid.Empty as UseqPage means empty filter text. Any other id is formatted and
				// passed to GetListItems as the filter.
				string LikeString = UseqPage == System.Guid.Empty ? "" : ListReferenceField.FormatGuid(UseqPage);
				System.Collections.Generic.IReadOnlyList<CymeNex.Database.ValueListItem> LikeValues = OutField.GetListItems(LikeString);
				System.Collections.Generic.List<IdentifiedName> Values = new System.Collections.Generic.List<IdentifiedName>(LikeValues.Count);
				for (int j = 0; j < LikeValues.Count; j++)
				{
					bool IsValid;
					// Stored values that fail to parse are skipped. A valid empty value becomes an
					// entry with Guid.Empty and empty text, so "none" can be picked.
					System.Guid? ID = OutField.TryParseGuid(LikeValues[j].StoredValue, out IsValid);
					if (IsValid)
					{
						if (ID == null)
						{
							Values.Add(new IdentifiedName(System.Guid.Empty, ""));
						}
						else
						{
							Values.Add(new IdentifiedName(ID.Value, LikeValues[j].DisplayValue));
						}
					}
				}
				return Values;
			}
			throw new System.ApplicationException(ResourceStrings.Get(58595));
		}

		internal override string ParseText(string s, out bool HasContents, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			// Text starting with the resource marker is kept as it is and counted as content.
			// Other text is parsed the way the value field would parse it.
			if (s.StartsWith(ResourceStrings.Get(5210)))
			{
				HasContents = true;
				return s;
			}
			return fValueField.CurrentLink.ParseText(s, out HasContents, FieldLoopCount);
		}

		internal override object GetRawValue(string s, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			// The same marker yields null instead of reaching the value field's parser.
			if (s.StartsWith(ResourceStrings.Get(5210)))
			{
				return null;
			}
			return fValueField.CurrentLink.GetRawValue(s, FieldLoopCount);
		}

		internal override int Compare2(string u, string v, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			return fValueField.CurrentLink.Compare2(u, v, FieldLoopCount);
		}

		internal override bool IsSortable(uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			// Returns false when no value field is set, instead of dereferencing a null reference.
			return fValueField != null && fValueField.CurrentLink.IsSortable(FieldLoopCount);
		}

		internal override bool ComputeFlag(uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			return fValueField != null && fValueField.CurrentLink.ComputeFlag(FieldLoopCount);
		}

		internal override IBindableView ConvertValue(IQueryBuilder Database, string PageName, string FieldName, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			// Queries use the value field's definition, so searches on this field behave like
			// searches on that list field.
			return fValueField.CurrentLink.ConvertValue(Database, PageName, FieldName, FieldLoopCount);
		}

		internal override bool TryFormat(object value, out string StoredLikeValueDoubleQuoted, out string CorrespondingUILikeString, uint FieldLoopCount)
		{
			FieldType.CheckDepth(ref FieldLoopCount);
			return fValueField.CurrentLink.TryFormat(value, out StoredLikeValueDoubleQuoted, out CorrespondingUILikeString, FieldLoopCount);
		}
		#endregion

		/// <summary>
		/// Each id is parsed from resource text at type initialization.
		/// </summary>
		internal static readonly System.Guid ConditionalTypeId = new System.Guid(ResourceStrings.Get(5217));
		internal static readonly System.Guid ConditionFieldId = new System.Guid(ResourceStrings.Get(6028));
		internal static readonly System.Guid ReferenceSourceFieldId = new System.Guid(ResourceStrings.Get(6071));
		internal static readonly System.Guid ValueWhenYesOptionId = new System.Guid(ResourceStrings.Get(6098));
		internal static readonly System.Guid ValueWhenNoOptionId = new System.Guid(ResourceStrings.Get(6141));
	}
}
