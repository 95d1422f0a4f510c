using System;
using System.Collections.Generic;

namespace App.Catalog
    {
    /// <summary>
    /// Provides a calculated field definition whose value is the product of a decimal and a number.
    /// </summary>
    internal class DoubleField : ComputedPairField<double>
    {
        //  ID
        public override Guid TypeId { get { return DoubleFieldId; } }
        internal static readonly Guid DoubleFieldId = new Guid(ResourceStrings.dgw(3676));
        internal static readonly Guid FirstFieldId = new Guid(ResourceStrings.dgw(2439));
        internal static readonly Guid SecondFieldId = new Guid(ResourceStrings.dgw(2466));

        /// <summary>
        /// Parsing is delegated to this instance, so the accepted number formats are the ones that
        /// type defines.
        /// </summary>
        private DecimalTotalFieldDefinition _decimalType = new DecimalTotalFieldDefinition();

        /// <summary>
        /// Gets the label of the first option.
        /// </summary>
        protected override string FirstLabel { get { return ResourceStrings.dgw(3279); } }

        /// <summary>
        /// Gets the label of the second option.
        /// </summary>
        protected override string SecondLabel { get { return ResourceStrings.dgw(3280); } }

        protected override Guid FirstRoleId { get { return FirstFieldId; } }

        protected override Guid SecondRoleId { get { return SecondFieldId; } }

        protected
        override
        double? ParseValue(string attempted_value, out bool AttemptedValueDecimalsErroneous)
        {
            return _decimalType.ParseDouble(attempted_value, out AttemptedValueDecimalsErroneous);
        }

        internal override AccessFlags RequiredFlags { get { return AccessFlags.Numeric; } }

        protected override string SuffixText { get { return ResourceStrings.dgw(3307); } }

        /// <summary>
        /// Gets the type name of this field definition type.
        /// </summary>
        public override string TypeName { get { return ResourceStrings.dgw(3317); } }

        /// <summary>
        /// Gets a description of this field definition type.
        /// </summary>
        public override string TypeDescription { get { return ResourceStrings.dgw(3101); } }

        /// <summary>
        /// Initializes a new instance of the DoubleField class.
        /// </summary>
        /// <param name="first">The first field definition of the product.</param>
        /// <param name="second">The second field definition of the product.</param>
        public DoubleField(FieldRecord first, FieldRecord second)
            :
            base(first, second)
            {
            //  .
            }

        /// <summary>
        /// Initializes a new instance of this type from the given options.
        /// </summary>
        /// <param name="ds">The data session which provides access to the option field definitions of this type.</param>
        /// <param name="raw_options">The options for this type.</param>
        internal DoubleField(DataSession ds, IEnumerable<GuidPair> raw_options, bool do_not_verify = false)
            :
            base(ds, raw_options, do_not_verify)
            {
            //  .
            }

        /// <summary>
        /// Returns the formatted product of the two values.
        /// </summary>
        protected
        override
        string Evaluate(decimal? price, double? number)
            {
            // A missing operand gives an empty result rather than zero.
            if (price.HasValue == false || number.HasValue == false)
                return "";

            // The double is converted to decimal before multiplying. This cast throws
            // OverflowException for NaN, infinities or magnitudes beyond the decimal range.
            // Example: price 2.50 times number 3 gives 7.50, formatted by the first field's type.
            return First.CurrentLink.FormatDecimal(price.Value * (decimal)number.Value);
            }

        internal
        override
        bool IsCountable
            {
            get
                {
                // This guards against the first field linking back to this instance. Without it
                // the recursion would never end, so that case counts as countable.
                if (ReferenceEquals(First.CurrentLink, this))
                    return true;

                return First.CurrentLink.IsCountable;
                }
            }
        }
    }
