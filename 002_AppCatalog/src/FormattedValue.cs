using CymeNex.Database;
using System;
using System.Collections.Generic;

namespace App.Catalog
{
    /// <summary>
    /// A value that is computed from the record instead of being stored. It has no update history.
    /// </summary>
    internal class FormattedValue : Value
    {

        private RecordEntry value;

        private CalculatedFieldBase shapeValue;

        /// <summary>
        /// Tạo mới.
        /// </summary>
        public FormattedValue(RecordEntry value, CalculatedFieldBase shapeValue)
        {
            this.value = value;
            this.shapeValue = shapeValue;
        }

        /// <summary>
        /// Giá trị hiện thời.
        /// </summary>
        public override string DisplayValueLatest
        {
            get { return shapeValue.GetDisplayText(StoredValueLatest); }
        }

        /// <summary>
        /// Giá trị hiện thời.
        /// </summary>
        public override string EditValueLatest
        {
            get { return shapeValue.GetText(StoredValueLatest); }
        }

        /// <summary>
        /// Giá trị hiện thời của key.
        /// </summary>
        public override object SortValueLatest
        {
            get { return shapeValue.GetObjectValue(StoredValueLatest); }
        }

        /// <summary>
        /// Nguồn gốc.
        /// </summary>
        internal override string GetStoredValueLatest(uint callDepth)
        {
            // A computed value can refer to other computed values. The call depth is passed along
            // through this chain.
            try
            {
                return shapeValue.RenderValue(value, callDepth);
            }
            catch (System.OverflowException)
            {
                // An overflow while rendering is turned into fixed text instead of being thrown.
                return "Value hoarding, too many stacked history.";
            }
            
        }

        /// <summary>
        /// Nguồn gốc.
        /// </summary>
        internal override string GetStoredValue(UpdateKey update)
        {
            // A computed value has nothing stored for a given update.
            return "";
        }

        /// <summary>
        /// Vì giá trị là tĩnh nên các điểm ghi nhận cập nhật bị bỏ trống.
        /// </summary>
        public override IEnumerable<UpdateKey> Updates
        {
            get { return updates; }
        }
        /// <summary>
        /// One shared empty list. It must stay empty, because every instance returns it.
        /// </summary>
        private static List<UpdateKey> updates = new List<UpdateKey>();

        public override int CompareTo(Value other)
        {
            // Compared by the calculated type's rules, using the values rendered now.
            return shapeValue.TryCompare(StoredValueLatest, other.StoredValueLatest);
        }

        /// <summary>
        /// Trả về cập nhật sớm nhất.
        /// </summary>
        internal override UpdateKey? EarliestUpdate
        {
            // Null, so created and modified dates skip computed fields.
            get { return null; }
        }

        /// <summary>
        /// Trả về cập nhật mới nhất.
        /// </summary>
        internal override UpdateKey? LatestUpdate
        {
            get { return null; }
        }

    }
}
