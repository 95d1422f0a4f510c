/*
 * A value rule marked global that applies to every entry whose IsLocked is true.
 */
using System;

namespace App.Catalog
{
    internal class GlobalRule : ValueRule
    {
        public GlobalRule(Guid columnId)
            : base(columnId)
        {
        }

        public override bool IsGlobal
        {
            get
            {
                return true;
            }
        }

        public override bool Applies(FieldEntry entry)
        {
            return entry.IsLocked;
        }
    }
}
