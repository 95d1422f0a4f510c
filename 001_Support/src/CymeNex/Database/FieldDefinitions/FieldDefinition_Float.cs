using System;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition class for floating point numbers (System.Double).
    /// </summary>
    public class FieldDefinition_Float : FieldDefinition_FloatNonAdditive
    {
        internal static readonly Guid FieldDefinitionTypeId7 = new Guid("BF8589B9-C6CA-4F78-B53D-6337C977DCB1");
        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId7; }
        }

        #region *** Constructors ***
        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Float class.
        /// </summary>
        public FieldDefinition_Float() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Initializes a new instance of the FieldDefinition_Float class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinition_Float(FieldDefinitionOptions options) : base(options) { }
        #endregion
        internal FieldDefinition_Float(System.Collections.Generic.IEnumerable<IdPair> parameters) : base(parameters) { }

        #region *** Implementation of FieldDefinition ***
        /// <summary>
        /// Gets the description of this FieldDefinition kind.
        /// </summary>
        public override string Description
        {
            get { return "Number with Decimals"; }
        }
        
        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get { return "Enter a floating point number (decimal number is fine)."; }
        }
        #endregion

        internal override bool IsAdditive
        {
            get { return true; }
        }

        /// <summary>
        /// Adds the two stored numbers when both read as valid; a blank side yields the other, and
        /// if either side is invalid only the valid side is kept (the right side when neither is
        /// valid).
        /// </summary>
        internal override string NormalizeValue(string left, string right)
        {
            var leftValue = ParseDouble(left, out bool dstrueLeft);
            var rightValue = ParseDouble(right, out bool dstrueRight);
            if (dstrueLeft)
            {
                if (dstrueRight)
                {
                    if (!leftValue.HasValue)
                    {
                        return FormatDouble(rightValue);
                    }
                    if (!rightValue.HasValue)
                    {
                        return FormatDouble(leftValue);
                    }
                    return FormatDouble(leftValue.Value + rightValue.Value);
                }
                return FormatDouble(leftValue);
            }
            return FormatDouble(rightValue);
        }
    }
}
