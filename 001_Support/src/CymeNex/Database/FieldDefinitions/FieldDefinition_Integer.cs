namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A 32-bit integer number.
    /// </summary>
    public class FieldDefinition_Integer : FieldDefinition_IntegerNonAdditive
    {
        /// <summary>
        /// Persisted type id; changing it stops existing databases from recognising fields of this
        /// type.
        /// </summary>
        internal static readonly System.Guid IntegerTypeId = new System.Guid("{70c4ee70-3c4c-4ea1-9ae9-e5fab0fbc042}");

        /// <summary>
        /// Type id value for <see cref="FieldDefinition_Integer"/>.
        /// </summary>
        public override System.Guid FieldDefinitionTypeId { get { return IntegerTypeId; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FieldDefinition_Integer() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="options">The options to use for this <see cref="FieldDefinition"/>.</param>
        public FieldDefinition_Integer(FieldDefinitionOptions options) : base(options) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="constructionParameters">The construction parameters to construct from.</param>
        internal FieldDefinition_Integer(System.Collections.Generic.IEnumerable<Support.IdPair> constructionParameters) : base(constructionParameters) { }

        /// <summary>
        /// A description of this field type.
        /// </summary>
        public override string Description
        {
            get { return "a 32-bit integer number"; }
        }

        /// <summary>
        /// A guide on how to use values for this field type.
        /// </summary>
        public override string Guide
        {
            get { return "Whole numbers of any size."; }
        }
        
        /// <summary>
        /// Overrides the inherited value to report this field type as additive.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Merges two stored values by adding them: a side that is blank or fails to parse is
        /// ignored, so "2" and "3" give "5", "2" and "" give "2", and "x" and "4" give "4".
        /// </summary>
        internal override string NormalizeValue(string storedValue1, string storedValue2)
        {
            bool xIsValid;
            int? xValue;
            xValue = this.ParseInteger(storedValue1, out xIsValid);
            bool yIsValid;
            int? yValue;
            yValue = this.ParseInteger(storedValue2, out yIsValid);

            // If neither value parses, yValue is null here and the result is blank.
            if (xIsValid)
            {
                if (yIsValid)
                {
                    if (!xValue.HasValue)
                    {
                        return this.FormatInteger(yValue);
                    }

                    if (!yValue.HasValue)
                    {
                        return this.FormatInteger(xValue);
                    }

                    // The sum is unchecked int arithmetic, so two values whose total passes
                    // int.MaxValue wrap round to a negative number instead of throwing.
                    return this.FormatInteger(xValue.Value + yValue.Value);
                }
                else
                {
                    return this.FormatInteger(xValue);
                }
            }
            else
            {
                return this.FormatInteger(yValue);
            }
        }
    }
}
