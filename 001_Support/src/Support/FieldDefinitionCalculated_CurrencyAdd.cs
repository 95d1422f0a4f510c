/*
 * Defines a calculated currency field equal to currency field A plus currency field B. The
 * currency-pair base supplies the operands from the parameter ids declared here. B's stored text
 * is parsed to decimal by a private currency definition, and the sum is formatted by A's or B's
 * definition depending on which values are present.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    internal class FieldDefinitionCalculated_CurrencyAdd
        : CurrencyPairCalculatedBase<decimal>
    {
        internal static readonly Guid CurrencyAddTypeId = new Guid("2156122F-98B7-4144-B603-F6821A5DB048");
        internal static readonly Guid CurrencyFieldAParameterId = new Guid("af8ee466-9e3e-496e-a944-cb13d1fecaa4");
        internal static readonly Guid FieldBParameterId = new Guid("5831ab07-61b6-412f-9bde-4f720f4a7d1f");

        public override Guid FieldDefinitionTypeId
        {
            get { return CurrencyAddTypeId; }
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
        /// A private currency definition, used here only to parse B's stored text.
        /// </summary>
        FieldDefinition_Currency currency = new FieldDefinition_Currency();

        public FieldDefinitionCalculated_CurrencyAdd(Field currencyFieldA, Field currencyFieldB)
            : base(currencyFieldA, currencyFieldB)
        {
        }

        internal FieldDefinitionCalculated_CurrencyAdd(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
            : base(parentDatabase, parameters, create)
        {
        }

        protected override Nullable<decimal> ConvertStoredValueToFieldBType(string storedValue, out bool isValid)
        {
            // ParseDecimal's validity flag is passed back unchanged.
            return currency.ParseDecimal(storedValue, out isValid);
        }

        /// <summary>
        /// A missing operand is left out rather than treated as an error. Both missing gives blank,
        /// and one missing passes the other through, formatted by its own field's definition. With
        /// both present, 10.25 + 4.75 gives 15.00, formatted by A's definition. A sum beyond the
        /// decimal range throws OverflowException.
        /// </summary>
        protected override string CalculateStoredValue(Nullable<decimal> valueA, Nullable<decimal> valueB)
        {
            if ((valueA.HasValue == false) && (valueB.HasValue == false))
            {
                return "";
            }
            else if (valueA.HasValue == false)
            {
                return FieldB.FieldDefinition.FormatDecimal(valueB);
            }
            else if (valueB.HasValue == false)
            {
                return CurrencyFieldA.FieldDefinition.FormatDecimal(valueA);
            }
            else
            {
                return CurrencyFieldA.FieldDefinition.FormatDecimal(valueA.Value + valueB.Value);
            }
        }

        internal override AccessFlags FieldBFlags
        {
            get { return AccessFlags.CurrencyA; }
        }

        protected override string FieldBTypeName
        {
            get { return "Currency"; }
        }

        public override string Description
        {
            get { return "Currency + Currency"; }
        }

        public override string Guide
        {
            get { return "Adds the contents of one currency field to another."; }
        }

        /// <summary>
        /// The field is additive when it refers to itself through A or B, or when both operands
        /// are additive.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // The self checks come first, so a field named as its own operand answers without
                // calling its own IsAdditive again and recursing without end.
                if (CurrencyFieldA.FieldDefinition == this)
                {
                    return true;
                }

                if (FieldB.FieldDefinition == this)
                {
                    return true;
                }

                // Both operands must be additive, in contrast with the currency multiply, which
                // checks only A.
                return (CurrencyFieldA.FieldDefinition.IsAdditive &&
                         FieldB.FieldDefinition.IsAdditive);
            }
        }
    }
}
