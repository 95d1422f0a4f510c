/*
 * Abstract base for field types whose behaviour depends on four on/off options kept as
 * FieldDefinitionOptions flags. Option ids and the enabled and disabled value ids are Guids read
 * from resources. TryApplyOption and ApplyOption turn an (option, value) pair into a flag, and
 * AppendOptionPairs writes the set flags back as pairs. AppendOptionDescriptors lists the options
 * a caller makes available, each with its current value. TryValidate checks a value by formatting
 * it and, for unique fields, by counting matching entries.
 */
namespace App.Catalog
{
    using System;
    using System.Collections.Generic;
    using CymeNex.Database.FieldDefinitions;
    using CymeNex.Database;

    internal abstract class OptionedFieldType : FieldType
    {
        private FieldDefinitionOptions options;

        internal static readonly Guid MandatoryId = new Guid(ResourceStrings.Get(59226));
        internal static readonly Guid UniqueId = new Guid(ResourceStrings.Get(59013));
        internal static readonly Guid HyperlinkId = new Guid(ResourceStrings.Get(59040));
        internal static readonly Guid PreviousValuesDropDownId = new Guid(ResourceStrings.Get(59083));
        internal static readonly Guid EnabledId = new Guid(ResourceStrings.Get(59126));
        internal static readonly Guid DisabledId = new Guid(ResourceStrings.Get(58897));

        /// <summary>
        /// Returns true after handing any of the four known option ids to ApplyOption. For any
        /// other id it returns false and changes nothing.
        /// </summary>
        protected bool TryApplyOption(Guid individualOptionGuid, Guid optionValueGuid)
        {
            if (individualOptionGuid == MandatoryId)
            {
                this.ApplyOption(FieldDefinitionOptions.Mandatory, optionValueGuid);
                return true;
            }
            if (individualOptionGuid == UniqueId)
            {
                this.ApplyOption(FieldDefinitionOptions.Unique, optionValueGuid);
                return true;
            }
            if (individualOptionGuid == HyperlinkId)
            {
                this.ApplyOption(FieldDefinitionOptions.Hyperlink, optionValueGuid);
                return true;
            }
            if (individualOptionGuid == PreviousValuesDropDownId)
            {
                this.ApplyOption(FieldDefinitionOptions.PreviousValuesDropDown, optionValueGuid);
                return true;
            }
            return false;
        }

        /// <summary>
        /// EnabledId sets the flag. DisabledId leaves Options as it is, so a flag once set is not
        /// cleared here. Any other value throws ApplicationException naming the option. Applying
        /// Mandatory and then Unique, both enabled, gives Mandatory | Unique.
        /// </summary>
        protected void ApplyOption(FieldDefinitionOptions option, Guid valueId)
        {
            if (valueId == EnabledId)
            {
                this.Options |= option;
            }
            else if (valueId != DisabledId)
            {
                throw new ApplicationException(ResourceStrings.Get(59303) + option.ToString());
            }
        }

        /// <summary>
        /// Adds a pair only for a set flag, always with EnabledId, so a disabled option is recorded
        /// by its absence. Passing these pairs back through TryApplyOption on a type with no flags
        /// set restores the same flags.
        /// </summary>
        internal void AppendOptionPairs(IList<GuidPair> pairs)
        {
            if (this.IsMandatory)
            {
                pairs.Add(new GuidPair(MandatoryId, EnabledId));
            }
            if (this.IsUnique)
            {
                pairs.Add(new GuidPair(UniqueId, EnabledId));
            }
            if (this.IsHyperlink)
            {
                pairs.Add(new GuidPair(HyperlinkId, EnabledId));
            }
            if (this.HasPreviousValuesDropDown)
            {
                pairs.Add(new GuidPair(PreviousValuesDropDownId, EnabledId));
            }
        }

        /// <summary>
        /// Adds one descriptor per option in the available mask, in the order mandatory, unique,
        /// hyperlink, previous values. Each is valued EnabledId or DisabledId by its current flag.
        /// Options outside the mask are left out even when set.
        /// </summary>
        internal void AppendOptionDescriptors(IList<FieldOptionDescriptor> descriptors, FieldDefinitionOptions available)
        {
            if ((available & FieldDefinitionOptions.Mandatory) != FieldDefinitionOptions.None)
            {
                descriptors.Add(new FieldOptionDescriptor(ResourceStrings.Get(59372), MandatoryId, this.IsMandatory ? EnabledId : DisabledId));
            }
            if ((available & FieldDefinitionOptions.Unique) != FieldDefinitionOptions.None)
            {
                descriptors.Add(new FieldOptionDescriptor(ResourceStrings.Get(59378), UniqueId, this.IsUnique ? EnabledId : DisabledId));
            }
            if ((available & FieldDefinitionOptions.Hyperlink) != FieldDefinitionOptions.None)
            {
                descriptors.Add(new FieldOptionDescriptor(ResourceStrings.Get(59387), HyperlinkId, this.IsHyperlink ? EnabledId : DisabledId));
            }
            if ((available & FieldDefinitionOptions.PreviousValuesDropDown) != FieldDefinitionOptions.None)
            {
                descriptors.Add(new FieldOptionDescriptor(ResourceStrings.Get(59137), PreviousValuesDropDownId, this.HasPreviousValuesDropDown ? EnabledId : DisabledId));
            }
        }

        /// <summary>
        /// Builds a new two-entry list on each read, enabled first and then disabled, with names
        /// from resources.
        /// </summary>
        protected IReadOnlyList<IdentifiedName> OptionChoices
        {
            get
            {
                List<IdentifiedName> list = new List<IdentifiedName>();
                list.Add(new IdentifiedName(EnabledId, ResourceStrings.Get(56839)));
                list.Add(new IdentifiedName(DisabledId, ResourceStrings.Get(56835)));
                return list;
            }
        }

        /// <summary>
        /// Sets the starting flags; later changes come only through ApplyOption, which can add
        /// flags but not remove them.
        /// </summary>
        internal OptionedFieldType(FieldDefinitionOptions initialOptions)
        {
            this.Options = initialOptions;
        }

        internal FieldDefinitionOptions Options
        {
            get
            {
                return this.options;
            }
            private set
            {
                this.options = value;
            }
        }

        internal bool IsMandatory
        {
            get
            {
                return ((this.Options & FieldDefinitionOptions.Mandatory) != FieldDefinitionOptions.None);
            }
        }

        internal bool IsUnique
        {
            get
            {
                return ((this.Options & FieldDefinitionOptions.Unique) != FieldDefinitionOptions.None);
            }
        }

        internal bool IsHyperlink
        {
            get
            {
                return ((this.Options & FieldDefinitionOptions.Hyperlink) != FieldDefinitionOptions.None);
            }
        }

        internal bool HasPreviousValuesDropDown
        {
            get
            {
                return ((this.Options & FieldDefinitionOptions.PreviousValuesDropDown) != FieldDefinitionOptions.None);
            }
        }

        /// <summary>
        /// Runs the same check as TryValidate and discards the error text.
        /// </summary>
        internal bool IsValid(FieldRecord record, RecordEntry entry, object value)
        {
            string text1;
            return this.TryValidate(record, entry, value, out text1);
        }

        /// <summary>
        /// Fails first with the error from TryFormatValue. For unique fields it then counts matches
        /// of the formatted value's GetText form through record.Owner.CountMatches. The count is
        /// skipped when entry is non-null with Flag set. Any match gives an error built from two
        /// resource strings around the trimmed text.
        /// </summary>
        internal bool TryValidate(FieldRecord record, RecordEntry entry, object value, out string error)
        {
            string text1;
            if (!this.TryFormatValue(value, out text1, out error))
            {
                return false;
            }
            if (this.IsUnique)
            {
                bool flag1 = false;
                if ((entry != null) && entry.Flag)
                {
                    flag1 = true;
                }
                if (!flag1)
                {
                    string text2 = this.GetText(text1);
                    if (record.Owner.CountMatches(record, entry, text2) > 0)
                    {
                        error = ResourceStrings.Get(36327) + text2.Trim() + ResourceStrings.Get(59175);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each subclass supplies the starting text for a new record and text for generated
        /// samples.
        /// </summary>
        internal abstract string GetDefaultValue(FieldRecord record);
        internal abstract string GenerateSample(Random random, int index);
    }
}
