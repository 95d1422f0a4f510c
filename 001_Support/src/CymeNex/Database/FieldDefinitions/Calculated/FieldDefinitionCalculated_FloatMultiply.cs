/*
 * Defines a calculated floating-point field equal to the product of two float fields, A and B. The
 * float base class supplies the operands, using the parameter ids read from the string table here.
 * This class only multiplies and chooses which definition formats the result.
 */
using System;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions.Calculated.Base;
using Support;

namespace CymeNex.Database.FieldDefinitions.Calculated
{
    public class FieldDefinitionCalculated_FloatMultiply
        : FieldDefinitionCalculated_BASE_Float
    {
        internal static readonly Guid FloatMultiplyTypeId = new Guid("9EE7EDCD-0C09-4635-A3C5-1A016A726CAF");
        /// <summary>
        /// Both parameter ids are parsed from string-table entries when the type is first used, so
        /// an entry that is not a valid Guid makes type initialisation fail.
        /// </summary>
        internal static readonly Guid FloatFieldAParameterId = new Guid(StringTable.GetString(37791));
        internal static readonly Guid FloatFieldBParameterId = new Guid(StringTable.GetString(37818));

        public override Guid FieldDefinitionTypeId
        {
            get { return FloatMultiplyTypeId; }
        }

        protected override string FloatFieldA_Name
        {
            get { return "Float Field A"; }
        }

        protected override string FloatFieldB_Name
        {
            get { return "Float Field B"; }
        }

        protected override Guid ParameterId_FloatFieldA
        {
            get { return FloatFieldAParameterId; }
        }

        protected override Guid ParameterId_FloatFieldB
        {
            get { return FloatFieldBParameterId; }
        }

        public FieldDefinitionCalculated_FloatMultiply(Field floatFieldA, Field floatFieldB)
            : base(floatFieldA, floatFieldB)
        {
        }

        internal FieldDefinitionCalculated_FloatMultiply(
            DatabaseContext parentDatabase, IEnumerable<IdPair> parameters, bool create = false)
            : base(parentDatabase, parameters, create)
        {
        }

        /// <summary>
        /// Unlike the add and subtract types, one missing operand is enough to blank the result.
        /// With both present, A = 1.5 and B = 4 give 6, formatted by A's definition. Double
        /// multiplication does not throw, so an out-of-range product reaches FormatDouble as
        /// infinity.
        /// </summary>
        protected override string CalculateStoredValue(Nullable<double> valueA, Nullable<double> valueB)
        {
            if ((valueA.HasValue == false) || (valueB.HasValue == false))
            {
                return "";
            }

            return FloatFieldA.FieldDefinition.FormatDouble(valueA.Value * valueB.Value);
        }

        public override string Description
        {
            get { return "Float * Float"; }
        }

        public override string Guide
        {
            get { return "Multiplies one floating point field by another."; }
        }

        /// <summary>
        /// Only A is checked for being additive, as with the currency multiply.
        /// </summary>
        internal override bool IsAdditive
        {
            get
            {
                // Returning on self first stops a field that names itself as A from calling its
                // own IsAdditive in an endless loop.
                if (FloatFieldA.FieldDefinition == this)
                {
                    return true;
                }

                return FloatFieldA.FieldDefinition.IsAdditive;
            }
        }
    }
}
