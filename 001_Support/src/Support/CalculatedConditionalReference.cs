/*
 * Defines a calculated field that picks one of two row ids of a referenced table, depending on a
 * boolean condition field in the same row. Its state is a condition field, a reference field and
 * optional yes and no row ids, which are set directly or resolved from IdPair parameters. The
 * reference field acts as a template. The yes and no value lists come from its referenced table,
 * and formatting, parsing, comparing, search, defaults, controls and storage conversion are
 * forwarded to its definition. CalculateStoredValue checks the kinds of both fields on each call
 * and returns a message text instead of a value when either is wrong.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;
using CymeNex.DataEntry;

namespace Support
{
	internal class CalculatedConditionalReference : FieldDefinitionCalculated
	{
		internal static readonly Guid ConditionalReferenceTypeId = new Guid(StringTable.GetString(33193));

		internal static readonly Guid ConditionParameterId = new Guid(StringTable.GetString(65140));
		internal static readonly Guid ReferenceParameterId = new Guid(StringTable.GetString(65055));
		internal static readonly Guid ValueWhenYesParameterId = new Guid(StringTable.GetString(65082));
		internal static readonly Guid ValueWhenNoParameterId = new Guid(StringTable.GetString(65221));

		private const string ConditionalFieldLabel = "Conditional Field";
		private const string ReferenceFieldLabel = "Reference Field";
		private const string ValueWhenYesLabel = "Value When Yes";
		private const string ValueWhenNoLabel = "Value When No";

		private Field conditionField;
		private Field referenceField;
		/// <summary>
		/// Row ids chosen for the yes and no branches; null means no row was chosen, and such a
		/// value is persisted by leaving its pair out.
		/// </summary>
		private Guid? valueWhenYes;
		private Guid? valueWhenNo;
		public override Guid FieldDefinitionTypeId => ConditionalReferenceTypeId;
		public override string Description => StringTable.GetString(33581);
		public override string Guide => StringTable.GetString(33787);

		/// <summary>
		/// Pairs are added only for the parts that are set, so a partly configured field passes
		/// through the parameter constructor with the missing parts left unset.
		/// </summary>
		internal override IReadOnlyList<IdPair> ParameterIdPairs
		{
			get
			{
				List<IdPair> list = new List<IdPair>(1);
				if (conditionField != null)
				{
					list.Add(new IdPair(ConditionParameterId, conditionField.Id));
				}
				if (referenceField != null)
				{
					list.Add(new IdPair(ReferenceParameterId, referenceField.Id));
				}
				if (valueWhenYes.HasValue)
				{
					list.Add(new IdPair(ValueWhenYesParameterId, valueWhenYes.Value));
				}
				if (valueWhenNo.HasValue)
				{
					list.Add(new IdPair(ValueWhenNoParameterId, valueWhenNo.Value));
				}
				return list;
			}
		}

		/// <summary>
		/// All four properties are always listed; unset fields and null row ids are shown as
		/// Guid.Empty.
		/// </summary>
		public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
		{
			get
			{
				return new List<FieldDefinitionProperty>(1)
				{
					new FieldDefinitionProperty(StringTable.GetString(33083), ConditionParameterId, conditionField == null ? Guid.Empty : conditionField.Id),
					new FieldDefinitionProperty(StringTable.GetString(33407), ReferenceParameterId, referenceField == null ? Guid.Empty : referenceField.Id),
					new FieldDefinitionProperty(StringTable.GetString(33065), ValueWhenYesParameterId, !valueWhenYes.HasValue ? Guid.Empty : valueWhenYes.Value),
					new FieldDefinitionProperty(StringTable.GetString(33242), ValueWhenNoParameterId, !valueWhenNo.HasValue ? Guid.Empty : valueWhenNo.Value)
				};
			}
		}

		public CalculatedConditionalReference(Field ConditionalField, Field ReferenceField, Guid? referenceYes, Guid? referenceNo)
		{
			conditionField = ConditionalField;
			referenceField = ReferenceField;
			valueWhenYes = referenceYes;
			valueWhenNo = referenceNo;
			CheckParameters();
		}

		/// <summary>
		/// Pairs may arrive in any order; each known id fills its slot, and a later duplicate
		/// overwrites an earlier one. The yes and no values are stored as raw row ids with no
		/// lookup, so nothing checks them against the referenced table here.
		/// </summary>
		internal CalculatedConditionalReference(DatabaseContext database, IEnumerable<IdPair> parameters, bool skipValidation = false)
		{
			foreach(IdPair pair in parameters)
			{
				if(pair.FirstId==ConditionParameterId)
				{
					conditionField=database.FindField(pair.SecondId);
				}
				else if(pair.FirstId==ReferenceParameterId)
				{
					referenceField=database.FindField(pair.SecondId);
				}
				else if(pair.FirstId==ValueWhenYesParameterId)
				{
					valueWhenYes = new Guid?(pair.SecondId);
				}
				else if(pair.FirstId==ValueWhenNoParameterId)
				{
					valueWhenNo = new Guid?(pair.SecondId);
				}
				else
				{
					throw new ApplicationException(UnrecognisedConstructionParameterMessage);
				}
			}
			if(!skipValidation)
			{
				CheckParameters();
			}
		}

		/// <summary>
		/// Only the two fields are required; the yes and no row ids may stay null.
		/// </summary>
		private void CheckParameters()
		{
			if(conditionField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(33228));
			}
			if(referenceField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(33306));
			}
		}

		public Field ConditionField => conditionField;
		public Field ReferenceField => referenceField;
		public Guid? ValueWhenYes => valueWhenYes;
		public Guid? ValueWhenNo => valueWhenNo;
		public override TextAlignment FieldTextAlignment => TextAlignment.Left;

		/// <summary>
		/// A condition value that IsTrue rejects, blank included, selects the no branch.
		/// </summary>
		internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			// The type checks run on every calculation, not only at construction. A condition
			// field without the Boolean flag therefore yields a message text as the stored value
			// instead of throwing, and so does a reference field with another definition type.
			if ((conditionField.FieldDefinition.ValueAlignment & AccessFlags.Boolean) == 0)
			{
				return StringTable.GetString(33175) + conditionField.Name + StringTable.GetString(33161);
			}
			// GetType equality demands exactly FieldDefinition_Reference, so a subclass of it
			// fails this test.
			if (referenceField.FieldDefinition.GetType() != typeof(FieldDefinition_Reference))
			{
				return StringTable.GetString(33487) + referenceField.Name + StringTable.GetString(33507);
			}
			// The condition field's own definition decides truth. The chosen nullable row id is
			// turned into the stored form used by reference fields, so the reference field's
			// definition can format it.
			return FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(conditionField.FieldDefinition.IsTrue(row.GetStoredValueLatest(conditionField.Id, callDepth)) ? valueWhenYes : valueWhenNo);
		}

		public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
		{
			if (parameterId == ConditionParameterId)
			{
				return GetIdentifiersByDataType(table, AccessFlags.Boolean, currentParameterValue);
			}
			if (parameterId == ReferenceParameterId)
			{
				return GetIdentifiersForType(table, typeof(FieldDefinition_Reference), currentParameterValue);
			}
			// Both branch choices list the rows of the reference field's referenced table. An
			// empty list is returned while the reference field is unset, is not a reference
			// definition, or has no referenced table.
			if (parameterId == ValueWhenYesParameterId || parameterId == ValueWhenNoParameterId)
			{
				if (referenceField == null)
				{
					return new List<IdentifierListItem>();
				}
				FieldDefinition_Reference fieldDefinitionReference = referenceField.FieldDefinition as FieldDefinition_Reference;
				if (fieldDefinitionReference == null)
				{
					return new List<IdentifierListItem>();
				}
				if (fieldDefinitionReference.ReferencedTable == null)
				{
					return new List<IdentifierListItem>();
				}
				// The current choice is converted to its stored form and passed to
				// GetValueListItems; when nothing is chosen, an empty string is passed.
				string excludedRowStoredValue = currentParameterValue == Guid.Empty ? "" : FieldDefinition_Reference.ReferencedTableRowIdToStoredValue(currentParameterValue);
				IReadOnlyList<ValueListItem> valueListItems = fieldDefinitionReference.GetValueListItems(excludedRowStoredValue);
				List<IdentifierListItem> list = new List<IdentifierListItem>(valueListItems.Count);
				for (int index = 0; index < valueListItems.Count; index++)
				{
					bool found;
					// Items whose stored value does not map back to a row are skipped. An item
					// that maps to no row id becomes an entry with Guid.Empty and empty text.
					Guid? rowId = fieldDefinitionReference.StoredValueToReferencedTableRowId(valueListItems[index].StoredValue, out found);
					if (found)
					{
						if (!rowId.HasValue)
						{
							list.Add(new IdentifierListItem(Guid.Empty, ""));
						}
						else
						{
							list.Add(new IdentifierListItem(rowId.Value, valueListItems[index].DisplayValue));
						}
					}
				}
				return list;
			}
			throw new ApplicationException(StringTable.GetString(45526));
		}

		internal override string FormatValue(string value, out bool success, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			// Stored values that begin with string-table prefix 33186 skip the reference
			// formatting and are returned unchanged with success set; all others go to the
			// reference field's definition.
			if (value.StartsWith(StringTable.GetString(33186)))
			{
				success = true;
				return value;
			}
			return referenceField.FieldDefinition.FormatValue(value, out success, callDepth);
		}

		internal override object ParseObject(string value, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			// The same prefix parses to null instead of being handed to the reference definition.
			if (value.StartsWith(StringTable.GetString(33186)))
			{
				return null;
			}
			return referenceField.FieldDefinition.ParseObject(value, callDepth);
		}

		internal override int CompareValues(string first, string second, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return referenceField.FieldDefinition.CompareValues(first, second, callDepth);
		}

		/// <summary>
		/// Search, like defaults below, is supported only when a reference field is set and its
		/// definition supports it.
		/// </summary>
		internal override bool SupportsSearch(uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return referenceField!=null && referenceField.FieldDefinition.SupportsSearch(callDepth);
		}

		internal override bool SupportsDefaults(uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return referenceField!=null && referenceField.FieldDefinition.SupportsDefaults(callDepth);
		}

		internal override IDataEntryControl CreateControl(IControlContainer container, string firstValue, string secondValue, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return referenceField.FieldDefinition.CreateControl(container, firstValue, secondValue, callDepth);
		}

		internal override bool TryConvertToStorage(object value, out string storedValue, out string errorMessage, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			return referenceField.FieldDefinition.TryConvertToStorage(value, out storedValue, out errorMessage, callDepth);
		}
	}
}
