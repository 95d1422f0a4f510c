/*
 * Defines a calculated currency field equal to currency field A multiplied by floating-point field
 * B. The shared currency-pair base supplies the operand fields and parameter ids from the
 * overrides here. B's stored text is turned into a double by a private float definition, and the
 * product is formatted by A's own definition.
 */
using System;
using System.Collections.Generic;

using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public class FieldDefinitionCalculated_CurrencyMultiplyByFloat
        : CurrencyPairCalculatedBase<double>
    {
        internal static readonly Guid CurrencyMultiplyTypeId = new Guid("ED12A8EB-6ACE-424f-90EC-22C88A5F6780");
        internal static readonly Guid CurrencyFieldAParameterId = new Guid("5c3eae59-205a-41f7-844b-d353aca92d8b");
        internal static readonly Guid FieldBParameterId = new Guid("ab1676ea-87db-4b08-aef7-4caa59a03951");

        public override Guid FieldDefinitionTypeId
        {
            get { return CurrencyMultiplyTypeId; }
        }

        protected override string CurrencyFieldA_Name
        {
            get { return "Currency Field A"; }
        }

        protected override string FieldB_Name
        {
            get { return "Currency Field B"; }
        }

        protected override Guid ParameterId_CurrencyFieldA
        {
            get { return CurrencyFieldAParameterId; }
        }

        protected override Guid ParameterId_FieldB
        {
            get { return FieldBParameterId; }
        }

        /// <summary>
        /// A private float definition, used here only to parse B's stored text into a double.
        /// </summary>
        FieldDefinition_Float floatFieldDefinition = new FieldDefinition_Float();

        public FieldDefinitionCalculated_CurrencyMultiplyByFloat(Field currencyFieldA, Field currencyFieldB)
            : base(currencyFieldA, currencyFieldB)
        {
        }

        internal FieldDefinitionCalculated_CurrencyMultiplyByFloat(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
            : base(parentDatabase, parameters, create)
        {
        }

        protected override Nullable<double> ConvertStoredValueToFieldBType(string storedValue, out bool isValid)
        {
            return floatFieldDefinition.ParseDouble(storedValue, out isValid);
        }

        /// <summary>
        /// If either operand is missing, the result is blank. Otherwise B is cast to decimal before
        /// multiplying: A = 12.50 and B = 2.0 give 25.00, which A's FormatDecimal then formats. The
        /// cast throws OverflowException when B is NaN, infinite or outside the decimal range, and
        /// the multiplication throws it when the product exceeds the decimal range.
        /// </summary>
        protected override string CalculateStoredValue(Nullable<decimal> valueA, Nullable<double> valueB)
        {
            if ((valueA.HasValue == false) || (valueB.HasValue == false))
            {
                return "";
            }

            return CurrencyFieldA.FieldDefinition.FormatDecimal(valueA.Value * (decimal)valueB.Value );
        }

        internal override AccessFlags FieldBFlags
        {
            get { return AccessFlags.FloatA; }
        }

        protected override string FieldBTypeName
        {
            get { return "Float"; }
        }

        public override string Description
        {
            get { return "Currency * Float"; }
        }

        public override string Guide
        {
            get { return "Multiplies one currency field by another (floating point) field."; }
        }

        /// <summary>
        /// The field is additive when it is its own field A, or when A is additive. B is not
        /// checked.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // Testing for self first returns at once when A is this field, instead of asking
                // this same definition's IsAdditive again and recursing without end.
                if (CurrencyFieldA.FieldDefinition == this)
                {
                    return true;
                }

                return CurrencyFieldA.FieldDefinition.IsAdditive;
            }
        }
    }
}
