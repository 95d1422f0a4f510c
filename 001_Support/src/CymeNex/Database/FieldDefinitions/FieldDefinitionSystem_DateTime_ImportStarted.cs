using System;
using System.Collections.Generic;
using Support;

namespace CymeNex.Database.FieldDefinitions
{
    /// <summary>
    /// A FieldDefinition for the System.DateTime data type.
    /// </summary>
    public class FieldDefinitionSystem_DateTime_ImportStarted : FieldDefinition_DateTime
    {
        #region *** Constructors ***

        /// <summary>
        /// A distinct type id keeps it apart from ordinary date-time fields even though storage and
        /// display are inherited.
        /// </summary>
        internal static readonly Guid FieldDefinitionTypeId3 = new Guid("59e5d7ef-aaa1-47de-bf97-85e171d03c4c");
        public override Guid FieldDefinitionTypeId
        {
            get { return FieldDefinitionTypeId3; }
        }


        /// <summary>
        /// Initializes a new instance of the FieldDefinitionSystem_DateTime_ImportStarted class.
        /// </summary>
        public FieldDefinitionSystem_DateTime_ImportStarted() : this(FieldDefinitionOptions.None) { }

        /// <summary>
        /// Initializes a new instance of the FieldDefinitionSystem_DateTime_ImportStarted class with the specified options.
        /// </summary>
        /// <param name="options">The FieldDefinitionOptions to specify for this FieldDefinition.</param>
        public FieldDefinitionSystem_DateTime_ImportStarted(FieldDefinitionOptions options) : base(options) { }
        #endregion
        internal FieldDefinitionSystem_DateTime_ImportStarted(IEnumerable<IdPair> parameters) : base(parameters) { }

        #region *** Implementation of FieldDefinition ***
        /// <summary>
        /// Gets the string used to describe this kind of FieldDefinition
        /// </summary>
        public override string Description
        {
            get { return "Date of Import"; }
        }
        
        internal override bool HasNoEditor
        {
            get { return true; }
        }
        
        /// <summary>
        /// Gets the guidance text to help the user know what to enter for this Field.
        /// </summary>
        public override string Guide
        {
            get
            {
                return
                    "This is a system field and can not be edited by the user. Data is recorded in this field when importing data from a file.";
            }
        }

        /// <summary>
        /// Unlike its base type, this field reports that it is not stored as text.
        /// </summary>
        internal override bool IsStoredAsText
        {
            get { return false; }
        }

        /// <summary>
        /// Always throws, so import code must skip system fields before calling this.
        /// </summary>
        internal override bool TryParseValue(string originalValue, out string transformedValue, out string messageOut, bool serverSide)
        {
            throw new ApplicationException(SystemFieldsDoNotSupportImport);
        }

        #endregion
    }
}
