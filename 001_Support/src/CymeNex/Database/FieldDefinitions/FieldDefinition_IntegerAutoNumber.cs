namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A 32-bit integer number that automatically creates the next number when a new data row is added.
    /// </summary>
    public class FieldDefinition_IntegerAutoNumber : FieldDefinition_IntegerNonAdditive
    {
        /// <summary>
        /// Persisted type id for auto-number fields; it must differ from the other integer ids.
        /// </summary>
        internal static readonly System.Guid AutoNumberTypeId = new System.Guid("{1f55ff7b-12d2-409f-b24d-89f24c6e2b70}");
        
        /// <summary>
        /// Type id value for <see cref="FieldDefinition_IntegerAutoNumber"/>.
        /// </summary>
        public override System.Guid FieldDefinitionTypeId { get { return AutoNumberTypeId; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FieldDefinition_IntegerAutoNumber() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="options">The options to use for this <see cref="FieldDefinition"/>.</param>
        public FieldDefinition_IntegerAutoNumber(FieldDefinitionOptions options) : base(options) { }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="constructionParameters">The construction parameters to construct from.</param>
        internal FieldDefinition_IntegerAutoNumber(System.Collections.Generic.IEnumerable<Support.IdPair> constructionParameters) : base(constructionParameters) { }

        /// <summary>
        /// A description of this field type.
        /// </summary>
        public override string Description
        {
            get { return "an automatic whole number that cannot be added to by concatenation"; }
        }
        
        /// <summary>
        /// A description of this field type as it would be used during import, or an empty string
        /// if the field type is not supported for import or does not need a description.
        /// </summary>
        public override string DescriptionForImport { get { return NotSupportedForImport; } }

        /// <summary>
        /// A guide on how to use values for this field type.
        /// </summary>
        public override string Guide
        {
            get { return "Values are set to the next highest number when a new table row is added."; }
        }
        
        /// <summary>
        /// Returns one more than the largest parseable value among non-deleted rows, for example 7
        /// when the highest is 6, or "1" when there are none.
        /// </summary>
        internal override string TestValue(Field field)
        {
            int? maxValue = null;
            
            foreach (Row tableRow in field.ParentTable.TableRows)
            {
                if (!tableRow.IsDeleted)
                {
                    // Deleted rows are skipped, so the number of a deleted row at the top can be
                    // handed out again.
                    string storedValue = tableRow.Values[field.Id].StoredValueLatest;
                    
                    int xValue;
                    if (TryParseStoredValue(storedValue, out xValue))
                    {
                        if (maxValue.HasValue)
                        {
                            if (xValue > maxValue)
                            {
                                maxValue = xValue;
                            }
                        }
                        else
                        {
                            maxValue = xValue;
                        }
                    }
                }
            }
            
            if (!maxValue.HasValue)
            {
                return "1";
            }
            else
            {
                // When the maximum is int.MaxValue the unchecked addition wraps to int.MinValue.
                return FieldDefinition_IntegerNonAdditive.IntegerToStoredValue((int)maxValue + 1);
            }
        }

        internal override bool IsStoredAsText
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Auto-numbered values are never typed in, so any attempt to parse entered text throws.
        /// </summary>
        internal override bool TryParseValue(string text, out string validDisplayValueOut, out string displayValueErrorMessageOut, bool isForImport)
        {
            throw new System.ApplicationException(NotSupportedForImport);
        }
    }
}
