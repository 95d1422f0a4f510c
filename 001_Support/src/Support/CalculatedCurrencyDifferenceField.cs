/*
 * Computes a calculated currency value as the first operand (the currency field A) minus the
 * second (field B). The class supplies CurrencyPairCalculatedBase<decimal> with the pieces it
 * leaves open: the two parameter ids and display names, how field B's stored text is parsed, and
 * how the two decimals are combined into a stored string. Either operand may be missing, and the
 * result then falls back to the other operand or to an empty string. Additivity is passed up from
 * the two operands.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using CymeNex.Database.FieldDefinitions.Calculated;

namespace Support
{

    internal class CalculatedCurrencyDifferenceField : CurrencyPairCalculatedBase<decimal>
    {

        #region "Field Definition Instance Properties"

        public override Guid FieldDefinitionTypeId
        {
            get
            {
                return DifferenceTypeId;
            }
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Builds the definition directly from the two operand fields, in the order A then B.
        /// </summary>
        public CalculatedCurrencyDifferenceField(Field CurrencyFieldA, Field FieldB) : base(CurrencyFieldA, FieldB)
        {
        }

        /// <summary>
        /// Rebuilds the definition from persisted parameter pairs; matching the pairs and the
        /// DontCheckParameters switch are handled by the base constructor.
        /// </summary>
        internal CalculatedCurrencyDifferenceField(DatabaseContext Controller, IEnumerable<IdPair> Parameters, bool DontCheckParameters = false) : base(Controller, Parameters, DontCheckParameters)
        {
        }

        #endregion

        #region "Field Properties"

        protected override string CurrencyFieldA_Name
        {
            get { return properties_Field_Name; }
        }

        protected override string FieldB_Name
        {
            get { return "Source Field"; }
        }

        protected override Guid ParameterId_CurrencyFieldA
        {
            get { return FirstFieldParameterId; }
        }

        protected override Guid ParameterId_FieldB
        {
            get { return SecondFieldParameterId; }
        }

        public override string Description
        {
            get { return "subtracts the source field from the supplied field e.g. supplied field 5, source field 2 = 3"; }
        }

        public override string Guide
        {
            get { return "starts at the value of 'source field' and subtracts the value in the supplied field"; }
        }

        /// <summary>
        /// Parses field B's stored text with this class's own currency definition instance, not
        /// with field B's definition, so the text is read as a currency decimal whatever field B
        /// is.
        /// </summary>
        protected override Nullable<decimal> ConvertStoredValueToFieldBType(string storedValue, out bool isValid)
        {
            return _CurrencyFieldDefinition.ParseDecimal(storedValue, out isValid);
        }

        /// <summary>
        /// Example: A = 5 and B = 2 give "3", formatted by A's definition. A missing and B = 2 give
        /// -2, formatted by B's definition. B missing gives A unchanged. Both missing give an empty
        /// string.
        /// </summary>
        protected override string CalculateStoredValue(decimal? valueA, decimal? valueB)
        {
            if (valueA.HasValue == false && valueB.HasValue == false)
            {
                return "";
            }
            else if (valueA.HasValue == false)
            {
                // valueB is known to have a value here, because the both-missing case returned
                // above.
                return FieldB.FieldDefinition.FormatDecimal(-valueB);
            }
            else if (valueB.HasValue == false)
            {
                return CurrencyFieldA.FieldDefinition.FormatDecimal(valueA);
            }
            else
            {
                return CurrencyFieldA.FieldDefinition.FormatDecimal(valueA.Value - valueB.Value);
            }
        }

        /// <summary>
        /// Reports currency as the kind of value field B carries; FieldBTypeName gives the matching
        /// text.
        /// </summary>
        internal override AccessFlags FieldBFlags
        {
            get
            {
                return AccessFlags.Currency;
            }
        }

        protected override string FieldBTypeName
        {
            get { return "currency"; }
        }

        /// <summary>
        /// Example: if A is additive and B is not, the result is false.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // A column that is its own operand is additive, which also keeps the check below
                // from recursing into this same property.
                if (FieldB.FieldDefinition == this)
                {
                    return true;
                }
                if (CurrencyFieldA.FieldDefinition == this)
                {
                    return true;
                }
                // Additive only when both operands are.
                return FieldB.FieldDefinition.IsAdditive && CurrencyFieldA.FieldDefinition.IsAdditive;
            }
        }

        #endregion

        /// <summary>
        /// Persisted identifiers for this definition type and for its two operand parameters.
        /// Changing one would stop stored definitions from matching these overrides.
        /// </summary>
        internal static readonly Guid DifferenceTypeId = new Guid("C9CBEABA-6718-4639-8EAB-4D067F637332");

        internal static readonly Guid FirstFieldParameterId = new Guid("158D59EF-0709-4133-8D1C-F842293A1F64");
        internal static readonly Guid SecondFieldParameterId = new Guid("0F1EA127-BBA9-4ECF-8406-313353B7795F");

        /// <summary>
        /// A private currency definition used only to parse field B's stored text. It is not
        /// attached to any table field.
        /// </summary>
        private FieldDefinition_Currency _CurrencyFieldDefinition = new FieldDefinition_Currency();

    }

}
