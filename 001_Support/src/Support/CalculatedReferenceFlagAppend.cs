/*
 * Defines a calculated text field that shows the formatted value of a reference field. When a
 * boolean flag field in the same row is true, it appends the flag field's original name between
 * two string-table texts. Both fields are set directly or resolved from IdPair parameters. The two
 * parameterised constructors chain to the parameterless one, which creates the private text
 * definition. The result is handled as plain text: formatting passes it through, parsing
 * upper-cases it and comparison ignores case, while control creation and storage conversion go to
 * the text definition.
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
	internal class CalculatedReferenceFlagAppend : FieldDefinitionCalculated
	{
		internal static readonly Guid ReferenceFlagAppendTypeId = new Guid(StringTable.GetString(33628));

		internal static readonly Guid ReferenceParameterId = new Guid(StringTable.GetString(33639));
		internal static readonly Guid FlagParameterId = new Guid(StringTable.GetString(33538));

		private const string ReferenceFieldLabel = "Reference Field";
		private const string FlagFieldLabel = "Flag Field to Append";

		/// <summary>
		/// Created in the parameterless constructor, which both other constructors chain to, so it
		/// is set after any construction.
		/// </summary>
		private readonly FieldDefinition_Text textDefinition;
		private Field referenceField;
		private Field flagField;
		public override Guid FieldDefinitionTypeId => ReferenceFlagAppendTypeId;
		public override string Description => StringTable.GetString(34440);
		public override string Guide => StringTable.GetString(34646);

		internal override IReadOnlyList<IdPair> ParameterIdPairs
		{
			get
			{
				List<IdPair> list = new List<IdPair>(1);
				if (referenceField != null)
				{
					list.Add(new IdPair(ReferenceParameterId, referenceField.Id));
				}
				if (flagField != null)
				{
					list.Add(new IdPair(FlagParameterId, flagField.Id));
				}
				return list;
			}
		}

		public override IReadOnlyList<FieldDefinitionProperty> FieldDefinitionProperties
		{
			get
			{
				return new List<FieldDefinitionProperty>(1)
				{
					new FieldDefinitionProperty(StringTable.GetString(33407), ReferenceParameterId, referenceField == null ? Guid.Empty : referenceField.Id),
					new FieldDefinitionProperty(StringTable.GetString(33391), FlagParameterId, flagField == null ? Guid.Empty : flagField.Id)
				};
			}
		}

		/// <summary>
		/// Leaves both source fields null and runs no validation.
		/// </summary>
		public CalculatedReferenceFlagAppend()
		{
			textDefinition = new FieldDefinition_Text();
		}

		public CalculatedReferenceFlagAppend(Field ReferenceField, Field FlagField)
			: this()
		{
			referenceField = ReferenceField;
			flagField = FlagField;
			CheckParameters();
		}

		/// <summary>
		/// Unknown parameter ids throw ApplicationException, and a repeated id overwrites the
		/// earlier field. Validation runs only when skipValidation is false.
		/// </summary>
		internal CalculatedReferenceFlagAppend(DatabaseContext database, IEnumerable<IdPair> parameters, bool skipValidation = false) 
			: this()
		{
			foreach(IdPair pair in parameters)
			{
				if(pair.FirstId==ReferenceParameterId)
				{
					referenceField=database.FindField(pair.SecondId);
				}
				else if(pair.FirstId==FlagParameterId)
				{
					flagField=database.FindField(pair.SecondId);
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

		private void CheckParameters()
		{
			if(referenceField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(33306));
			}
			if(flagField == null)
			{
				throw new ReportDisabledException(StringTable.GetString(33319));
			}
		}

		public Field ReferenceField => referenceField;
		public Field FlagField => flagField;
		public override TextAlignment FieldTextAlignment => TextAlignment.Left;

		internal override string CalculateStoredValue(IValueHistory row, uint callDepth)
		{
			FieldDefinition.IncrementAndCheckCallDepth(ref callDepth);
			// The exact-type test rejects subclasses of FieldDefinition_Reference, and the flag
			// field must carry the Boolean flag. Either failure returns a message text as the
			// stored value.
			if (referenceField.FieldDefinition.GetType() != typeof(FieldDefinition_Reference))
			{
				return StringTable.GetString(33487) + referenceField.Name + StringTable.GetString(33507);
			}
			if ((flagField.FieldDefinition.ValueAlignment & AccessFlags.Boolean) == 0)
			{
				return StringTable.GetString(33433) + flagField.Name + StringTable.GetString(33464);
			}
			string referenceValue = row.GetStoredValueLatest(referenceField.Id, callDepth);
			// The stored reference value is formatted by the reference field's own definition
			// before the flag text is appended.
			string referenceText = referenceField.FieldDefinition.FormatWithPrefix(referenceValue, callDepth);
			string flagValue = row.GetStoredValueLatest(flagField.Id, callDepth);
			string flagText;
			// The flag text uses NameOriginal rather than Name and is wrapped between entries
			// 33631 and 13872. A value that IsTrue rejects appends nothing.
			if (flagField.FieldDefinition.IsTrue(flagValue))
			{
				flagText = StringTable.GetString(33631) + flagField.NameOriginal + StringTable.GetString(13872);
			}
			else
			{
				flagText = "";
			}
			// Trim removes leading and trailing whitespace of the joined text, so a blank
			// reference with a false flag gives an empty string.
			return (referenceText + flagText).Trim();
		}

		public override IReadOnlyList<IdentifierListItem> GetParameterValueList(Table table, IEnumerable<FieldDefinitionProperty> properties, Guid parameterId, Guid currentParameterValue)
		{
			if (parameterId == ReferenceParameterId)
			{
				return GetIdentifiersForType(table, typeof(FieldDefinition_Reference), currentParameterValue);
			}
			if (parameterId == FlagParameterId)
			{
				return GetIdentifiersByDataType(table, AccessFlags.Boolean, currentParameterValue);
			}
			throw new ApplicationException(StringTable.GetString(45526));
		}

		/// <summary>
		/// Stored values are already formatted text, so they are returned unchanged and always
		/// succeed.
		/// </summary>
		internal override string FormatValue(string value, out bool success, uint callDepth)
		{
			success = true;
			return value;
		}

		/// <summary>
		/// An empty string parses to null; any other value becomes its upper-case form under the
		/// current culture.
		/// </summary>
		internal override object ParseObject(string value, uint callDepth)
		{
			if (value == "")
			{
				return null;
			}
			return value.ToUpper();
		}

		internal override int CompareValues(string first, string second, uint callDepth)
		{
			// Case-insensitive comparison under the current culture, so "abc" and "ABC" compare as
			// equal (0).
			return string.Compare(first, second, true);
		}

		internal override bool SupportsSearch(uint callDepth)
		{
			return true;
		}

		internal override IDataEntryControl CreateControl(IControlContainer container, string firstValue, string secondValue, uint callDepth)
		{
			return textDefinition.CreateControlSafely(container, firstValue, secondValue);
		}

		internal override bool TryConvertToStorage(object value, out string storedValue, out string errorMessage, uint callDepth)
		{
			return textDefinition.TryConvertToStorage(value, out storedValue, out errorMessage, callDepth);
		}
	}
}
