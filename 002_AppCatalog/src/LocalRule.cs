/*
 * A value rule marked non-global that applies to every entry whose IsHidden is true.
 */
using System;

namespace App.Catalog
{
    internal class LocalRule : ValueRule
    {
        public LocalRule(Guid columnId)
            : base(columnId)
        {
        }

        public override bool IsGlobal
        {
            get
            {
                return false;
            }
        }

        public override bool Applies(FieldEntry entry)
        {
            return entry.IsHidden;
        }
    }
}
