using System;

namespace Support
{
    /// <summary>
    /// Supplies the values of form fields that are marked to be copied into an accessory entry.
    /// </summary>
    internal class AccessoryCopySource : FormFieldReader
    {
        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public AccessoryCopySource(Guid ownerId)
            : base(ownerId)
        {
        }

        /// <summary>
        /// IsReadOnly true marks this source as copying into an accessory entry;
        /// RowEntryForm.IsCopyingToAccessory reads exactly this flag.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public override bool IsApplicable(CymeNex.Design.Form.FormField field)
        {
            // Only fields whose CopiedIntoAccessory flag is set take a copied value; all others
            // fall through to presets and defaults.
            return field.CopiedIntoAccessory;
        }
    }
}
