/*
 * Describes a field's default value as either fixed stored text or another field whose latest
 * stored value is copied. Each constructor sets exactly one of the two. Null or empty text and a
 * null field are rejected. GetFieldCaption and ResolveDefaultValue branch on whichever is set. The
 * static helpers build the field choices and editor controls used to configure a default.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CymeNex.Database;
using CymeNex.DataEntry;

namespace Support
{
    public class DefaultValueSource : IFieldCaptionProvider
    {
        private const string _DefaultValue = "Default Value must be specified.";

        private string _DefaultText;
        private CymeNex.Database.Field _DefaultField;

        public DefaultValueSource(string defaultValue)
        {
            if (defaultValue == null)
            {
                throw new ReportDisabledException(StringTable.GetString(48927));
            }
            else if (defaultValue == "")
            {
                throw new ReportDisabledException(StringTable.GetString(48927));
            }

            _DefaultText = defaultValue;
        }

        public DefaultValueSource(CymeNex.Database.Field referenceFromField)
        {
            if (referenceFromField == null)
            {
                throw new ReportDisabledException(StringTable.GetString(48958));
            }

            _DefaultField = referenceFromField;
        }

        public string DefaultText
        {
            get { return _DefaultText; }
        }

        public CymeNex.Database.Field DefaultField
        {
            get { return _DefaultField; }
        }

        /// <summary>
        /// For fixed text, the stored value is formatted with the defining field's default format.
        /// Otherwise the caption names the source field.
        /// </summary>
        public string GetFieldCaption(Field fieldPartOfDefinition)
        {
            if (_DefaultText != null)
            {
                return StringTable.GetString(49089) + fieldPartOfDefinition.FormatStoredValue(_DefaultText);
            }
            else
            {
                return StringTable.GetString(49143) + _DefaultField.Name;
            }
        }

        /// <summary>
        /// Takes the parent table's identifier list for the field being updated and drops the field
        /// passed as table, so a field isn't offered as its own default source.
        /// </summary>
        public static IReadOnlyList<IdentifierListItem> GetReferenceChoices(Field table, Field existingFieldBeingUpdated = null)
        {
            Guid existingFieldBeingUpdated_Id = Guid.Empty;
            if (existingFieldBeingUpdated != null)
            {
                existingFieldBeingUpdated_Id = existingFieldBeingUpdated.Id;
            }

            IReadOnlyList<IdentifierListItem> input = table.ParentTable.GetIdentifierList(existingFieldBeingUpdated_Id, false);

            List<IdentifierListItem> output = new List<IdentifierListItem>();
            foreach (IdentifierListItem fieldIdentifier in input)
            {
                Field field = table.ParentTable.GetTableField(fieldIdentifier.Id);

                // exclude the field with this field definition
                if (fieldIdentifier.Id != table.Id)
                {
                    output.Add(new IdentifierListItem(fieldIdentifier.Id, fieldIdentifier.Name));
                }
            }

            return output;
        }

        /// <summary>
        /// Editors exist only for stored fields, so a calculated field throws. The second argument
        /// to CreateControlSafely is null.
        /// </summary>
        public static IDataEntryControl BuildFieldControl(CymeNex.Database.Field field, IControlContainer container, string valueCurrent)
        {
            if (field.IsCalculated)
            {
                throw new NotSupportedException(StringTable.GetString(49122));
            }
            return field.StoredDefinition.CreateControlSafely(container, null, valueCurrent);
        }

        /// <summary>
        /// Fixed text is returned without touching the snapshot. A field reference first increments
        /// and checks numberOfCalls by ref, and the incremented count is passed to the lookup, so
        /// nested default lookups carry the growing depth.
        /// </summary>
        internal string ResolveDefaultValue(IValueHistory dataSnapshot, uint numberOfCalls)
        {
            if (DefaultText != null)
            {
                return DefaultText;
            }
            else
            {
                CymeNex.Database.FieldDefinitions.FieldDefinition.IncrementAndCheckCallDepth(ref numberOfCalls);

                return dataSnapshot.GetStoredValueLatest(_DefaultField.Id, numberOfCalls);
            }
        }
    }
}
