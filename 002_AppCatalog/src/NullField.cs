/*
 * A field with no definition: any text resolves to itself and every value counts as valid, while
 * reading Definition throws NotSupportedException.
 */
using System;
using System.Text;
using CymeNex.DataEntry;

namespace App.Catalog
{
    internal class NullField : FieldBase
    {
        public override FieldRecord Definition
        {
            get
            {
                throw new System.NotSupportedException(ResourceStrings.GetString(53551));
            }
        }

        public override string ResolveText(string text) {
            return text;
        }

        public override bool IsValid() {
            return true;
        }
    }
}
