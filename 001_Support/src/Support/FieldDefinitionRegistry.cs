/*
 * Maps each field type id to a factory that builds the matching FieldDefinition from a database
 * context, parameter id pairs and a createDefault flag. The map is filled once, in the private
 * constructor of the lazily created single instance. That constructor also builds each kind once
 * with no context and no pairs, to collect its id and description for ListItems. CreateDefault,
 * CreateFromProperties and CreateInternal all look up the factory through GetFactory and differ
 * only in the arguments they pass.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace Support
{
	internal class FieldDefinitionRegistry
	{
		static FieldDefinitionRegistry instance;
		/// <summary>
		/// Keyed by type id. Dictionary.Add throws on a repeated key, so every registered id must
		/// be distinct or construction fails.
		/// </summary>
		Dictionary<Guid, FieldDefinitionFactory> factories;
		List<IdentifierListItem> listItems;

		public static FieldDefinitionRegistry Instance { get { if (instance == null) { instance = new FieldDefinitionRegistry(); } return instance; } }

		FieldDefinitionRegistry()
		{
			factories = new Dictionary<Guid, FieldDefinitionFactory>();
			// Some factories, such as this one and the row id one, ignore the context and pairs
			// they are given.
			factories.Add(FieldDefinition_CheckBox.CheckBoxTypeId, (context, pairs, createDefault) => { return new FieldDefinition_CheckBox(); });
			factories.Add(FieldDefinition_Currency.FieldDefinitionTypeId4, (context, pairs, createDefault) => { return new FieldDefinition_Currency(pairs); });
			factories.Add(FieldDefinition_Date.FieldDefinitionTypeId5, (context, pairs, createDefault) => { return new FieldDefinition_Date(pairs); });
			factories.Add(FieldDefinition_DateTime.FieldDefinitionTypeId2, (context, pairs, createDefault) => { return new FieldDefinition_DateTime(pairs); });
			factories.Add(FieldDefinition_Float.FieldDefinitionTypeId7, (context, pairs, createDefault) => { return new FieldDefinition_Float(pairs); });
			factories.Add(FieldDefinition_FloatNonAdditive.FieldDefinitionTypeId6, (context, pairs, createDefault) => { return new FieldDefinition_FloatNonAdditive(pairs); });
			factories.Add(FieldDefinition_Integer.IntegerTypeId, (context, pairs, createDefault) => { return new FieldDefinition_Integer(pairs); });
			factories.Add(FieldDefinition_IntegerNonAdditive.NonAdditiveIntegerTypeId, (context, pairs, createDefault) => { return new FieldDefinition_IntegerNonAdditive(pairs); });
			factories.Add(FieldDefinition_IntegerAutoNumber.AutoNumberTypeId, (context, pairs, createDefault) => { return new FieldDefinition_IntegerAutoNumber(pairs); });
			factories.Add(FieldDefinition_Memo.MemoTypeId, (context, pairs, createDefault) => { return new FieldDefinition_Memo(pairs); });
			factories.Add(FieldDefinition_Reference.ReferenceTypeId, (context, pairs, createDefault) => { return new FieldDefinition_Reference(context, pairs, createDefault); });
			factories.Add(FieldDefinition_Text.TextTypeId, (context, pairs, createDefault) => { return new FieldDefinition_Text(pairs); });
			factories.Add(FieldDefinitionCalculated_CurrencyAdd.CurrencyAddTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_CurrencyAdd(context, pairs, createDefault); });
			factories.Add(CalculatedCurrencyDifferenceField.DifferenceTypeId, (context, pairs, createDefault) => { return new CalculatedCurrencyDifferenceField(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_CurrencyMultiplyByFloat.CurrencyMultiplyTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_CurrencyMultiplyByFloat(context, pairs, createDefault); });
			factories.Add(YearOfDateCalculated.YearTypeId, (context, pairs, createDefault) => { return new YearOfDateCalculated(context, pairs, createDefault); });
			factories.Add(CalculatedDateAddHours.CalculatedDateAddHoursTypeId, (context, pairs, createDefault) => { return new CalculatedDateAddHours(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_FloatAdd.FloatAddTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_FloatAdd(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_FloatSubtract.FloatSubtractTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_FloatSubtract(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_FloatMultiply.FloatMultiplyTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_FloatMultiply(context, pairs, createDefault); });
			factories.Add(CalculatedBlankIndicator.BlankIndicatorTypeId, (context, pairs, createDefault) => { return new CalculatedBlankIndicator(context, pairs, createDefault); });
			factories.Add(CalculatedNotBlankIndicator.NotBlankIndicatorTypeId, (context, pairs, createDefault) => { return new CalculatedNotBlankIndicator(context, pairs, createDefault); });
			factories.Add(CalculatedReferenceField.TypeIdentifier, (context, pairs, createDefault) => { return new CalculatedReferenceField(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_RowId.RowIdTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_RowId(); });
			factories.Add(FieldDefinitionCalculated_EarliestUpdateDate.EarliestUpdateTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_EarliestUpdateDate(context, pairs, createDefault); });
			factories.Add(CalculatedDateTimeField.DateTypeId, (context, pairs, createDefault) => { return new CalculatedDateTimeField(context, pairs, createDefault); });
			factories.Add(FieldDefinitionCalculated_SumChildren.SumChildrenTypeId, (context, pairs, createDefault) => { return new FieldDefinitionCalculated_SumChildren(context, pairs, createDefault); });
			factories.Add(CalculatedReferenceFlagAppend.ReferenceFlagAppendTypeId, (context, pairs, createDefault) => { return new CalculatedReferenceFlagAppend(context, pairs, createDefault); });
			factories.Add(CalculatedConditionalReference.ConditionalReferenceTypeId, (context, pairs, createDefault) => { return new CalculatedConditionalReference(context, pairs, createDefault); });
			factories.Add(CalculatedTemplateField.TemplateTypeId, (context, pairs, createDefault) => { return new CalculatedTemplateField(context, pairs, createDefault); });
			factories.Add(FieldDefinitionSystem_DateTime_ImportStarted.FieldDefinitionTypeId3, (context, pairs, createDefault) => { return new FieldDefinitionSystem_DateTime_ImportStarted(pairs); });

			// Every factory runs here with a null context, an empty pair array and createDefault
			// true, so each constructor must accept those arguments. A throw at this point would
			// stop the registry instance from being created.
			IdPair[] noPairs = new IdPair[] { }; listItems = new List<IdentifierListItem>();
			// Entries follow the dictionary's enumeration order, and each one pairs a kind's type
			// id with its Description.
			foreach (var fieldDefinition in factories) { var fd = fieldDefinition.Value(null, noPairs, true); listItems.Add(new IdentifierListItem(fd.FieldDefinitionTypeId, fd.Description)); }
		}

		public IReadOnlyList<IdentifierListItem> ListItems { get { return listItems; } }
		/// <summary>
		/// Returns a fresh definition with no context and no pairs, built the same way as in the
		/// constructor's listing pass.
		/// </summary>
		public FieldDefinition CreateDefault(Guid typeId) { return GetFactory(typeId)(null, new List<IdPair>(), true); }

		/// <summary>
		/// Properties whose ParameterValueId is Guid.Empty are left out of the pairs. For example,
		/// three properties with one empty value id give the factory two pairs, in the order the
		/// properties were enumerated.
		/// </summary>
		public FieldDefinition CreateFromProperties(DatabaseContext context, Guid typeId, IEnumerable<FieldDefinitionProperty> properties, bool createDefault = false)
		{
			var factory = GetFactory(typeId); var pairs = new List<IdPair>();
			foreach (var property in properties) { if (property.ParameterValueId != Guid.Empty) { pairs.Add(new IdPair(property.ParameterId, property.ParameterValueId)); } }
			return factory(context, pairs, createDefault);
		}

		/// <summary>
		/// No createDefault argument is passed, so the delegate's default of false applies.
		/// </summary>
		internal FieldDefinition CreateInternal(DatabaseContext context, Guid typeId, IEnumerable<IdPair> pairs) { return GetFactory(typeId)(context, pairs); }

		/// <summary>
		/// An unknown id throws an ApplicationException whose message ends with the id's text; it
		/// never returns null.
		/// </summary>
		private FieldDefinitionFactory GetFactory(Guid typeId) { if (!factories.ContainsKey(typeId)) { throw new ApplicationException(StringTable.GetString(44621) + typeId.ToString()); } return factories[typeId]; }

		/// <summary>
		/// createDefault is optional on the delegate, which is what lets CreateInternal call a
		/// factory with only two arguments.
		/// </summary>
		private delegate FieldDefinition FieldDefinitionFactory(DatabaseContext context, IEnumerable<IdPair> pairs, bool createDefault = false);
	}
}
