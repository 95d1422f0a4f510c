/*
 * Defines the option flags that every stored field definition shares, and a name/id record used to
 * show those options as editable properties. Options start from the constructor and can be
 * switched on by parameter id/value id pairs. AddOptionParameters writes the set flags back out as
 * Yes pairs. CollectOptionProperties lists the chosen options with their current Yes or No value.
 * ValidateValue first asks the derived class to convert the value, then, for unique fields, asks
 * the parent table to count duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CymeNex.DataEntry;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// Pairs a display name with an option parameter id and the value id currently chosen for it;
    /// only the value id can be changed after construction.
    /// </summary>
    public class FieldDefinitionProperty
    {
        public FieldDefinitionProperty(string name, Guid parameterId, Guid parameterValueId)
        {
            ParameterId = parameterId;
            ParameterValueId = parameterValueId;
            Name = name;
        }

        public Guid ParameterId { get; private set; }
        public Guid ParameterValueId { get; set; }
        public string Name { get; private set; }

    }

    public abstract class FieldDefinitionStored : FieldDefinition
    {
        /// <summary>
        /// The four option parameter ids below each take either the Yes or the No value id; this
        /// pairing is how the option flags are stored.
        /// </summary>
        internal static readonly Guid MandatoryId = new Guid("aa210a92-92f3-4f81-8633-d47fee8a62f2");
        internal static readonly Guid UniqueId = new Guid("567597de-3966-42f9-9e35-97992b9338e8");
        internal static readonly Guid HyperlinkId = new Guid("f50a9abc-d812-4020-9133-e36ce741c0c4");
        internal static readonly Guid PreviousValuesDropDownId = new Guid("ecf55f18-0dda-4bab-8ab5-e026bb51bdf0");

        internal static readonly Guid YesValueId = new Guid("44172416-ee82-4223-bef5-0515d00ef7c4");
        internal static readonly Guid NoValueId = new Guid("4e1ea9e0-4c41-4bc9-9cf1-ad27b2ff2e5b");

        private FieldDefinitionOptions _options;

        internal abstract string TestValue(Field field);
        internal abstract string GenerateRandomValue(Random random, int iff);

        /// <summary>
        /// Returns true only when parameterId is one of the four option ids, which tells the caller
        /// the pair was consumed; it returns false for any other id so the caller can handle it as
        /// a type-specific parameter.
        /// </summary>
        protected bool ApplyFieldDefinitionOptionInParameter(Guid parameterId, Guid parameterValueId)
        {
            if (parameterId == MandatoryId)
            {
                ApplyFieldDefinitionOption(FieldDefinitionOptions.Mandatory, parameterValueId);
                return true;
            }
            if (parameterId == UniqueId)
            {
                ApplyFieldDefinitionOption(FieldDefinitionOptions.Unique, parameterValueId);
                return true;
            }
            if (parameterId == HyperlinkId)
            {
                ApplyFieldDefinitionOption(FieldDefinitionOptions.Hyperlink, parameterValueId);
                return true;
            }
            if (parameterId == PreviousValuesDropDownId)
            {
                ApplyFieldDefinitionOption(FieldDefinitionOptions.PreviousValuesDropDown, parameterValueId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yes ORs the flag in and No leaves Options as it was, so this method never clears a flag.
        /// Any other value id throws. For example, Options None plus (UniqueId, YesValueId) gives
        /// Unique.
        /// </summary>
        protected void ApplyFieldDefinitionOption(FieldDefinitionOptions option, Guid parameterValueId)
        {
            if (parameterValueId == YesValueId)
            {
                Options |= option;
            }
            else if (parameterValueId != NoValueId)
            {
                throw new ApplicationException("Unexpected valueid for option " + option);
            }
        }

        /// <summary>
        /// Emits a pair only for each set flag, always with YesValueId. Feeding these pairs back
        /// through ApplyFieldDefinitionOptionInParameter on a definition whose options start at
        /// None sets the same flags again.
        /// </summary>
        internal void AddOptionParameters(IList<IdPair> parameters)
        {
            if (IsMandatory)
            {
                parameters.Add(new IdPair(MandatoryId, YesValueId));
            }
            if (IsUnique)
            {
                parameters.Add(new IdPair(UniqueId, YesValueId));
            }
            if (IsHyperlink)
            {
                parameters.Add(new IdPair(HyperlinkId, YesValueId));
            }
            if (IsPreviousValuesDropDown)
            {
                parameters.Add(new IdPair(PreviousValuesDropDownId, YesValueId));
            }
        }

        /// <summary>
        /// The options argument chooses which entries to list, in the fixed order Mandatory,
        /// Unique, Hyperlink, drop-down. Each entry carries the current state as the Yes or No
        /// value id.
        /// </summary>
        internal void CollectOptionProperties(IList<FieldDefinitionProperty> iList, FieldDefinitionOptions options)
        {
            if ((options & FieldDefinitionOptions.Mandatory) != 0)
                iList.Add(new FieldDefinitionProperty("Mandatory?", MandatoryId, IsMandatory ? YesValueId : NoValueId));
            if ((options & FieldDefinitionOptions.Unique) != 0)
                iList.Add(new FieldDefinitionProperty("Unique?", UniqueId, IsUnique ? YesValueId : NoValueId));
            if ((options & FieldDefinitionOptions.Hyperlink) != 0)
                iList.Add(new FieldDefinitionProperty("Use as hyperlink?", HyperlinkId, IsHyperlink ? YesValueId : NoValueId));
            if ((options & FieldDefinitionOptions.PreviousValuesDropDown) != 0)
                iList.Add(new FieldDefinitionProperty("Drop-down of previous values?", PreviousValuesDropDownId, IsPreviousValuesDropDown ? YesValueId : NoValueId));
        }

        /// <summary>
        /// Builds a new two-item list on every get, with Yes first.
        /// </summary>
        protected IReadOnlyList<IdentifierListItem> ParameterValueList_YesNo
        {
            get
            {
                return new List<IdentifierListItem>
                {
                    new IdentifierListItem(YesValueId,"Yes"),
                    new IdentifierListItem(NoValueId,"No")
                };
            }
        }

        internal FieldDefinitionStored(FieldDefinitionOptions options)
        {
            Options = options;
        }

        /// <summary>
        /// The setter is private, so only the constructor and ApplyFieldDefinitionOption change the
        /// flags.
        /// </summary>
        internal FieldDefinitionOptions Options
        {
            get { return _options; }
            private set { _options = value; }
        }

        internal bool IsMandatory
        {
            get { return (Options & FieldDefinitionOptions.Mandatory) != 0; }
        }
        internal bool IsUnique
        {
            get { return (Options & FieldDefinitionOptions.Unique) != 0; }
        }
        internal bool IsHyperlink
        {
            get { return (Options & FieldDefinitionOptions.Hyperlink) != 0; }
        }
        internal bool IsPreviousValuesDropDown
        {
            get { return (Options & FieldDefinitionOptions.PreviousValuesDropDown) != 0; }
        }

        internal bool Validate(Field field, Row row, object value)
        {
            string ignoredReport;
            return ValidateValue(field, row, value, out ignoredReport);
        }

        /// <summary>
        /// A failed conversion returns its own report unchanged. The duplicate check runs only for
        /// unique fields and uses the converted value, not the raw input.
        /// </summary>
        internal bool ValidateValue(Field field, Row row, object value, out string report)
        {
            string target;
            if (!TryConvertToStorageSafely(value, out target, out report))
            {
                return false;
            }

            if (IsUnique)
            {
                bool ignoreRow = false;
                // A null row is not skipped: only a row marked deleted bypasses the duplicate
                // count.
                if (row != null)
                {
                    if (row.IsDeleted)
                    {
                        ignoreRow = true;
                    }
                }
                if (!ignoreRow)
                {
                    string ToFind = FormatChecked(target);
                    if (field.ParentTable.CountDuplicateValues(field, row, ToFind) > 0)
                    {
                        report = "Another row in the database has this field containing the same value '" + ToFind.Trim() + "'. This field requires a unique value.";
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
