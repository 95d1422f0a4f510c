/*
 * Holds one option row for a field type: the option id, its chosen value id and a display label.
 * OptionedFieldType.AppendOptionDescriptors fills these. FieldTypeRegistry.CreateWithOptions turns
 * each one whose ValueId is not Guid.Empty into a GuidPair.
 */
namespace App.Catalog
{

    using System;

    internal class FieldOptionDescriptor
    {

        private Guid optionId;

        private Guid valueId;

        private string label;

        public FieldOptionDescriptor(string name, Guid dictionaryGuid, Guid valueGuid)
        {
            this.OptionId = dictionaryGuid;
            this.ValueId = valueGuid;
            this.Label = name;
        }

        public Guid OptionId
        {
            get
            {
                return this.optionId;
            }
            private set
            {
                this.optionId = value;
            }
        }

        /// <summary>
        /// The only publicly settable part; setting it to Guid.Empty makes CreateWithOptions leave
        /// this option out.
        /// </summary>
        public Guid ValueId
        {
            get
            {
                return this.valueId;
            }
            set
            {
                this.valueId = value;
            }
        }

        public string Label
        {
            get
            {
                return this.label;
            }
            private set
            {
                this.label = value;
            }
        }
    }
}
