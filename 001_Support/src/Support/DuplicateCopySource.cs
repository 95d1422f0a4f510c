using System;

namespace Support
{
    /// <summary>
    /// Supplies the values of form fields that are marked to be copied into a duplicate entry.
    /// </summary>
    internal class DuplicateCopySource : FormFieldReader
    {
        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public DuplicateCopySource(Guid ownerId)
            : base(ownerId)
        {
        }

        /// <summary>
        /// Returns false so a duplicate copy is not reported as copying into an accessory entry.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override bool IsApplicable(CymeNex.Design.Form.FormField field)
        {
            // Only fields with CopiedIntoDuplicate set take the value of the row being duplicated.
            return field.CopiedIntoDuplicate;
        }
    }
}
